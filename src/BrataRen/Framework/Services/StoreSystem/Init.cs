/*
 * Starts Google in-app billing and reports whether it is supported. Execute subscribes to the
 * billing manager's two events before calling init, so an event raised during init is still heard;
 * Destroy unsubscribes both. Complete clears the callback before invoking it, so the first event
 * decides the result and any later event is ignored.
 */
using System;
using Prime31;

namespace BrataRen.Framework.Services.StoreSystem
{
    /// <summary>
    /// Binds the billing service and reports, exactly once, whether billing is supported.
    /// </summary>
    internal class Init : IStoreRequest
    {
        private readonly string _publicKey;
        /// <summary>
        /// Complete sets this to null, and null marks the request as finished.
        /// </summary>
        private Action<bool> _onComplete;

        public Init(string publicKey, Action<bool> onComplete)
        {
            _publicKey = publicKey;
            _onComplete = onComplete;
        }

        public void Execute()
        {
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
            GoogleIAB.init(_publicKey);
        }

        public void Destroy()
        {
            GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
        }

        private void OnBillingSupported()
        {
            Complete(true);
        }

        private void OnBillingNotSupported(string error)
        {
            Complete(false);
        }

        private void Complete(bool isBillingSupported)
        {
            Action<bool> onComplete = _onComplete;
            _onComplete = null;
            if (onComplete != null)
            {
                onComplete(isBillingSupported);
            }
        }
    }
}
