namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A service created by GameServices: Awake on every service, then Start on every service, and
    /// Destroy when the app quits.
    /// </summary>
    public interface IProvider
    {
        void Awake();
        void Start();
        void Destroy();
    }

    /// <summary>
    /// A service that needs another one before its Awake; GameServices hands it over.
    /// </summary>
    public interface IHasOPDependency<T>
    {
        void RegisterProvider(T provider);
    }
}
