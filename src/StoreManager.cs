/*
 * Tracks bought items as flags stored in the database. Start reads the remove-ads flag and
 * subscribes to store purchases, and Destroy unsubscribes. A purchase of product type 0 goes to
 * OnBuyRemoveAds, which sets and stores the flag, turns off the ads setting and raises
 * OnStoreUpdate.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.StoreSystem;
using UnityEngine;

public class StoreManager : BrataRen.Framework.Services.IProvider {
  public event EventHandler OnStoreUpdate;
  public bool hasCoinDoubler {get; private set; }
  public bool hasRemoveAds {get; private set; }
  public bool hasStarterPack {get; private set; }
  const string COIN_DOUBLER_KEY = "has_coin_doubler";
  const string REMOVE_ADS_KEY = "has_remove_ads";
  const string STARTER_PACK_KEY = "has_starter_pack";

  public void OnBuyCoinDoubler () {
    // A repeat purchase returns early, so no second write happens and OnStoreUpdate is not raised
    // again.
    if (hasCoinDoubler)
      return;
    hasCoinDoubler = true;
    GameServices.GetDB().SetBool(COIN_DOUBLER_KEY, true, true);
    if (OnStoreUpdate != null)
      OnStoreUpdate(this, EventArgs.Empty);
  }

  public void OnBuyRemoveAds () {
    if (hasRemoveAds)
      return;
    hasRemoveAds = true;
    GameServices.GetDB().SetBool(REMOVE_ADS_KEY, true, true);
    GameServices.GetDB().SetBool(SettingsType.ADS_ENABLED, false);
    if (OnStoreUpdate != null)
      OnStoreUpdate(this, EventArgs.Empty);
  }

  private void HandleOnPurchaseProduct(Product product) {
    switch (product.type) {
      // Product type 0 is handled as remove-ads; every other type is ignored.
      case 0:
        Debug.Log("On purchase remove ads");
        OnBuyRemoveAds();
        break;
    }
  }

  public void Awake () {
  }

  public void Start () {
    hasRemoveAds = GameServices.GetDB().GetBool(REMOVE_ADS_KEY);
    GameServices.GetStore().OnPurchaseProduct += HandleOnPurchaseProduct;
  }

  public void Destroy () {
    GameServices.GetStore().OnPurchaseProduct -= HandleOnPurchaseProduct;
  }
}
