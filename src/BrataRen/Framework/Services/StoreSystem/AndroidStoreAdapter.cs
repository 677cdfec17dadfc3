/*
 * Connects a Google in-app billing plugin to the IStore base class. Start sends an Init request
 * that records whether billing works and, if it does, fetches products. FetchProducts builds the
 * product list from SKUs that the config knows and replays purchases the store reports as owned.
 * PurchaseProductWithType buys an item and then, for consumables, consumes it. The request classes
 * hook the plugin's static events when they execute and unhook them in Destroy. Completion paths
 * report back through OnRequestComplete.
 */
using System;
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services;

namespace BrataRen.Framework.Services.StoreSystem
{	
	public class AndroidStoreAdapter : IStore
	{
		public AndroidStoreAdapter(Config config) : base(config) 
		{
		}

		public override event OnPurchaseProductHandler OnPurchaseProduct;

		public override void Start ()
		{
			Debug.Log ("Will make init request");
			MakeRequest (new Init(config.GOOGLE_STOREKEY, (bool isBillingSupported) => {
				Debug.Log("Init completed. Is billing supported: " + isBillingSupported);
				// canMakePurchase gates both FetchProducts and purchasing, so a device without
				// billing support never queries inventory.
				canMakePurchase = isBillingSupported;
				OnRequestComplete ();

				if (canMakePurchase) {
					Debug.Log("Will fetch products");
					FetchProducts(null);
				}
			}));
		}
		
		public override void Destroy ()
		{
			GoogleIAB.unbindService ();
		}

		public override void FetchProducts (Action<bool> callback)
		{
			// Both early returns report false without sending any request.
			if (!canMakePurchase) {
				Debug.Log("User cannot make purchase");
				if (callback != null) { callback(false); }
				return;
			}

			if (didFetchProducts) {
				Debug.Log("Already fetched products. Calling callback");
				if (callback != null) { callback(false); }
				return;
			}

			var successCallback = new Action<GoogleSkuInfo[]>(
				(GoogleSkuInfo[] products) => {
					Debug.Log("Query succesfull.");
					foreach (GoogleSkuInfo prod in products) {
						Debug.Log(prod);
					}
					// Only SKUs that the config recognises survive, each paired with its config
					// product, and the result is sorted with Product's own ordering. For example,
					// returned SKUs A, B and C with only A and C configured give two products.
					this.products = 
						products 
						.Where(sku => config.GetProductWithID(sku.productId) != null)
						.Select(sku => {return new Product(sku, (Product)config.GetProductWithID(sku.productId));})
						.ToArray<Product>();
					Array.Sort<Product>(this.products);
					OnRequestComplete ();
					if (callback != null) { callback(true); }
				});
			// Each owned purchase is finished through FinishTransaction, and a successful finish
			// raises OnPurchaseProduct with the matching config product.
			var restoreCallback = new Action<GooglePurchase[]>(
				(GooglePurchase[] purchases) => {
					foreach (var purchase in purchases){
						Debug.Log("Restored product: " + purchase.productId);
						if (config.GetProductWithID (purchase.productId) == null) { return; }
						
						Product restoredProduct = (Product)config.GetProductWithID (purchase.productId);
						FinishTransaction(restoredProduct, purchase, (bool success, bool isConsumable) => {
							if (success && isConsumable) { 
								Debug.Log("Restored product is consumable. Consume & track purchase");
								TrackPurchase(restoredProduct, purchase); }
							
							if (success){
							Debug.Log("Product restored successfully");
								if (OnPurchaseProduct != null) { 
								OnPurchaseProduct(restoredProduct); } }
						});
					}
				});
			var failureCallback = new Action(
				() => {
					Debug.Log("Fetch product failed");
					// The base queue is cleared before completion is signalled, and the caller
					// gets false.
					ClearQueue();
					OnRequestComplete ();
					if (callback != null) {callback (false); }
				});

			// While an inventory query is in flight, its callbacks are swapped for the new ones
			// instead of starting a second query. The earlier caller's callbacks are replaced, not
			// chained.
			if (_currentRequest is QueryInventory) {
				Debug.Log("Already fetching inventory. Attaching new callback");
				((QueryInventory)_currentRequest).completionCallback = successCallback;
				((QueryInventory)_currentRequest).restoreCallback = restoreCallback;
				((QueryInventory)_currentRequest).failureCallback = failureCallback;
			} else {
				Debug.Log("Making new fetch product request");
				MakeRequest(new QueryInventory(
				config.GetProductIDs(),
				successCallback,
				restoreCallback,
				failureCallback));
			}
		}

		/// <summary>
		/// NOT possible on Android
		/// </summary>
		public override void RestorePurchases (Action<bool, Product[]> callback)
		{
			Debug.LogWarning ("[AndroidStoreAdapter] Warning: Restore purchases not available/necessary on Android. Ignoring.");
		}

		public override void PurchaseProductWithType (Int32 productType, Func<Product, bool> confirmCallback, Action<StoreError> failureCallback)
		{

			// The checks run in order: billing support, then fetched products, then whether the
			// product exists. Each failing check maps to its own StoreError and returns before any
			// request is made.
			if (!canMakePurchase) {
				Debug.Log("User cannot make purchase");
				if (failureCallback != null) { failureCallback(StoreError.STORE_ERROR);}
				return;
			}

			if (!didFetchProducts) {
				Debug.Log("Cannot make purchase before fetching");
				if (failureCallback != null) { failureCallback(StoreError.PRODUCTS_NOT_FETCHED);}
				return;
			}
			
			bool success = GetProductWithType(productType) != null;
			if (!success) {
				Debug.Log("Product is not in list");
				if (failureCallback != null) { failureCallback(StoreError.PRODUCT_NOT_AVAILABLE);}
				return ;
			}

			var product = (Product)GetProductWithType(productType);

			var purchaseRequest = new Purchase(product, 
			 			// Success Callback
						(GooglePurchase purchase) => {
							Debug.Log("Purchase success");
							Debug.Log("Finishing transaction");
							// The buyer is confirmed only once the transaction finishes, that is
							// after a successful consume for consumables, and TrackPurchase runs
							// after the confirmation.
							FinishTransaction(product, purchase, (bool txnSuccessful, bool _) => {
								if (txnSuccessful) {
									Debug.Log("Transaction success");
									confirmCallback(product);
									TrackPurchase(product, purchase);
								} else {
									Debug.Log("Transaction fail");
									if (failureCallback != null) { failureCallback(StoreError.STORE_ERROR);}								}
								OnRequestComplete();
							});
						}, 

			 			// Failure callback
						(StoreError error) => {
						
							// A consumable that the store reports as already owned is consumed
							// with no transaction and then granted, so an earlier unconsumed
							// purchase can still be delivered.
							if (error == StoreError.ALREADY_OWNED && 
							product.isConsumable)
							{
							Debug.Log("Consumable product is already owned. Trying to consume it");
							FinishTransaction(product, null, (bool txnSuccessful, bool _) => {
								if (txnSuccessful) {
									Debug.Log("Transaction success");
									confirmCallback(product);
								} else {
									Debug.Log("Transaction fail");
									if (failureCallback != null) { failureCallback(StoreError.STORE_ERROR); }
								}
								OnRequestComplete ();
							});
							} 
							else 
							{
								Debug.Log("Purchase failure");
								if (failureCallback != null) { failureCallback(error);}
								OnRequestComplete ();
							}
						});
			Debug.Log("Making the purchase: " + productType);
			MakeRequest(purchaseRequest);
		}

		private void FinishTransaction (Product product, GooglePurchase transaction, Action<bool, bool> callback) {
			// Non-consumables need no store round trip and finish at once.
			if (!product.isConsumable) { 
				Debug.Log("Item is non-consumable");
				if (callback != null) { callback(true, true); }
				return; }
			
			// Consume runs directly through Execute rather than through MakeRequest.
			var consumeProduct = new Consume(product.id, (bool success) => {
						Debug.Log("Consume is finished");
						if (callback != null) { callback(success, false); }
					});
			consumeProduct.Execute();
		}

		protected virtual void TrackPurchase (Product product, GooglePurchase transaction) {}
			
	}

	/// <summary>
	/// A one-shot consume request. Whichever outcome arrives first fires the callback, and the
	/// request then unhooks both static events, so it reacts only once.
	/// </summary>
	internal class Consume : IStoreRequest {
		private Action<bool> callback;
		private String productID;

		public Consume (String productID, Action<bool> consumeCallback)
		{
			this.productID = productID;
			this.callback = consumeCallback;
		}

		public void Execute ()
		{
			GoogleIABManager.consumePurchaseSucceededEvent += onConsume;
			GoogleIABManager.consumePurchaseFailedEvent += onConsumeFailed;
			GoogleIAB.consumeProduct(productID);
		}

		public void Destroy ()
		{
			GoogleIABManager.consumePurchaseSucceededEvent -= onConsume;
			GoogleIABManager.consumePurchaseFailedEvent -= onConsumeFailed;
		}

		private void onConsume (GooglePurchase purchase) {
			callback(true);
			Destroy();
		}
		
		private void onConsumeFailed (String error) {
			Debug.Log("Consume Request: Failed with error: " + error);
			callback(false);
			Destroy();
		
		}

	}
	
	/// <summary>
	/// Wraps a single product purchase and turns the plugin's failure response codes into
	/// StoreError values.
	/// </summary>
	internal class Purchase : IStoreRequest {
		private const int USER_CANCELLED_RESPONSE = -1005;
		private const int ITEM_ALREADY_OWNED_RESPONSE = 7;

		private Action<GooglePurchase> _successCallback;
		private Action<StoreError> _failureCallback;
		private Product _product;

		public Purchase (Product product, Action<GooglePurchase> successCallback, Action<StoreError> failureCallback)
		{
			_successCallback = successCallback;
			_failureCallback = failureCallback;
			_product = product;
		}

		public void Execute ()
		{
			GoogleIABManager.purchaseSucceededEvent += onSuccess;
			GoogleIABManager.purchaseFailedEvent += onFail;
			GoogleIAB.purchaseProduct(_product.id);

		}
		
		public void Destroy ()
		{
			GoogleIABManager.purchaseSucceededEvent -= onSuccess;
			GoogleIABManager.purchaseFailedEvent -= onFail;
		}

		private void onSuccess(GooglePurchase purchase){
			Debug.Log ("Purchase Request: Success: " + _product.id);
			if (_successCallback != null ) 
				_successCallback (purchase);
		}

		private void onFail(string error, int response)
		{
			Debug.Log ("Purchase Request: Failed: " + error + ", Response: " + response);
			// Without a failure callback nothing is reported. USER_CANCELLED_RESPONSE maps to
			// PURCHASE_CANCELLED, ITEM_ALREADY_OWNED_RESPONSE maps to ALREADY_OWNED, and every
			// other code maps to STORE_ERROR.
			if (_failureCallback != null) 
			if (response == USER_CANCELLED_RESPONSE) {
					_failureCallback(StoreError.PURCHASE_CANCELLED);
			} else if (response == ITEM_ALREADY_OWNED_RESPONSE) {
				_failureCallback(StoreError.ALREADY_OWNED);
			} else {
				_failureCallback(StoreError.STORE_ERROR);
			}
		}
	}
	
	/// <summary>
	/// The callbacks are public fields so that FetchProducts can replace them while the query is in
	/// flight.
	/// </summary>
	internal class QueryInventory : IStoreRequest {
		public Action failureCallback;
		public Action<GoogleSkuInfo[]> completionCallback;
		public Action<GooglePurchase[]> restoreCallback;
		private String[] _productIDs;

		public QueryInventory (String[] productIDs, Action<GoogleSkuInfo[]> completionCallback, Action<GooglePurchase[]> restoreCallback, Action failureCallback){
			this.completionCallback = completionCallback;
			this.restoreCallback = restoreCallback;
			this.failureCallback = failureCallback;
			_productIDs = productIDs;
		}

		public void Execute () 
		{
			GoogleIABManager.queryInventorySucceededEvent += OnQuerySuccess;
			GoogleIABManager.queryInventoryFailedEvent += OnQueryFail;
			GoogleIAB.queryInventory(_productIDs);
		}

		public void Destroy () 
		{
			GoogleIABManager.queryInventorySucceededEvent -= OnQuerySuccess;
			GoogleIABManager.queryInventoryFailedEvent -= OnQueryFail;
		}

		/// <summary>
		/// Only purchases in the Purchased state whose product ID matches a returned SKU are
		/// replayed. For example, purchases A and B with SKUs [A] give [A]. The restore callback
		/// runs before the completion callback, and only when the list is non-empty.
		/// </summary>
		private void OnQuerySuccess (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
			var fetchedPurchases = new List<GooglePurchase>();

			foreach (GooglePurchase purchase in purchases) {
				if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
					foreach (GoogleSkuInfo sku in skus) {
						if (purchase.productId == sku.productId) {
							fetchedPurchases.Add(purchase);
						}
					}
				}
			}

			if (fetchedPurchases.Count > 0 && restoreCallback != null){
				restoreCallback(fetchedPurchases.ToArray());
			}
			if (completionCallback != null) {
				completionCallback(skus.ToArray());
			}
		}

		private void OnQueryFail (string error) {
			Debug.Log ("Query Inventory Request : Store query failed with error: " + error);
			if (failureCallback != null) { failureCallback(); }
		}
	}
}
