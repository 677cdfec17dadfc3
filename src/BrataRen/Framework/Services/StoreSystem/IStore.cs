/*
 * Base class for store providers that runs store operations one at a time through a FIFO request
 * queue. Subclasses wrap each operation in a request and pass it to MakeRequest. When the request
 * finishes, they call OnRequestComplete, which destroys it and starts the next. At most one
 * request is current, and the fetching and purchasing flags are derived from its concrete type.
 * Product data counts as fetched once a subclass sets products to a non-null array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.UserService;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Verification;

namespace BrataRen.Framework.Services.StoreSystem
{
    public abstract class IStore : IProvider
    {
        //
        // Private Fields
        //
        protected IStoreRequest _currentRequest = null;
        protected Queue<IStoreRequest> _requestQueue = new Queue<IStoreRequest>();

        //
        // Abstract Methods/Properties
        //

        public IStore(Config config)
        {
            this.config = config;
        }

        protected Config config { get; private set; }

        public virtual Product[] products { get; protected set; }
        public virtual bool canMakePurchase { get; protected set; }

        public bool didFetchProducts { get { return products != null; } }
        public bool isFetchingProducts { get { return _currentRequest is QueryInventory; } }
        public bool isPurchasingProduct { get { return _currentRequest is Purchase; } }
        public bool isRestoringPurchases { get { return false; } }

        public virtual void Awake() { }
        public virtual void Start() { }

        public abstract event OnPurchaseProductHandler OnPurchaseProduct;

        public abstract void FetchProducts(Action<bool> callback);
        public abstract void RestorePurchases(Action<bool, Product[]> callback);
        public abstract void PurchaseProductWithType(int productType, Func<Product, bool> confirmCallback, Action<StoreError> failureCallback);

        public Product? GetProductWithType(int type)
        {
            // Before a fetch, products is null, so lookups return null instead of throwing.
            if (!didFetchProducts)
            {
                return null;
            }
            var productsOfType = products.Where(st => st.type == type);
            if (productsOfType.Count() == 0)
            {
                return null;
            }
            else
            {
                return productsOfType.First();
            }
        }

        public virtual void Destroy() { }
        //
        // Protected Methods
        //
        protected void MakeRequest(IStoreRequest request)
        {
            // The request starts at once only when none is current; otherwise it waits until
            // earlier ones finish through OnRequestComplete.
            _requestQueue.Enqueue(request);
            if(_currentRequest == null)
            {
                ExecutePendingRequest();
            }
        }

        protected void ExecutePendingRequest()
        {
            if(_requestQueue.Count != 0)
            {
                // _currentRequest is set before Execute, so a request that completes synchronously
                // can call OnRequestComplete and chain straight to the next one.
                _currentRequest = _requestQueue.Dequeue();
                _currentRequest.Execute();
            }
        }

        protected void OnRequestComplete()
        {
            // Call this once per executed request, and only while one is current, because there is
            // no null check; if it is skipped, every later request stays stuck in the queue.
            _currentRequest.Destroy();
            _currentRequest = null;
            ExecutePendingRequest();
        }

        protected void ClearQueue()
        {
            // Drops only waiting requests; the current one keeps running and must still be
            // completed.
            _requestQueue.Clear();
        }
    }
}
