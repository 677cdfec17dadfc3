namespace MenuSystem
{
    /// <summary>
    /// Key of each menu in the manager's table; stored in the menus' serialized data, so the order
    /// stays fixed.
    /// </summary>
    public enum MenuType
    {
        Main,
        InGame,
        Pause,
        Challenge,
        ChallengeInGame,
        SkinShop,
        ShareScreen,
        CustomPopup,
        NoVideoAvailable,
        Credits
    }
}
