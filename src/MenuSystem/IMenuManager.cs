namespace MenuSystem
{
    /// <summary>
    /// What a menu may ask of its manager.
    /// </summary>
    public interface IMenuManager
    {
        Menu rootMenu { get; }
        void Pop();
        Menu PresentMenu(MenuType type);
    }
}
