/*
 * Initialize collects every item code other than "none" from the shop and package tables, hooks
 * its handlers into VelrovoGoogleIAB.Instance and starts it; a successful setup then asks for
 * prices. A purchase keeps its item id and three callbacks in fields until the store answers
 * through OnPurchaseFinished or OnError, so only one purchase can be pending at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins the shops to the store plug-in (VelrovoGoogleIAB): registers the shop and package item
/// codes, asks for their prices and reports each purchase as success, fail or cancel.
/// </summary>
public class VelrovoIABManager : MonoBehaviour
{
    private static VelrovoIABManager _instance;

    public static VelrovoIABManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("VelrovoIABManager");
                _instance = go.AddComponent<VelrovoIABManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    private Action successCallback;
    private Action failCallback;
    private Action cancelCallback;
    private string purchaseItemId;

    public void Initialize()
    {
        List<string> itemCodes = new List<string>();
        List<string> nonConsumeItemCodes = new List<string>();
        for (int i = 0; i < GameDataBase.GetInstance().shopDatase.Count; i++)
        {
            if (GameDataBase.GetInstance().shopDatase[i].itemId != "none")
                itemCodes.Add(GameDataBase.GetInstance().shopDatase[i].itemId);
        }
        for (int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++)
        {
            PackageData packageData = GameDataBase.GetInstance().packageDatase[i];
            if (packageData.itemId == "none")
                continue;
            itemCodes.Add(packageData.itemId);
            // Package codes flagged isNonConsume go into both lists, while shop codes never go
            // into the non-consumable list.
            if (packageData.isNonConsume)
                nonConsumeItemCodes.Add(packageData.itemId);
        }

        VelrovoGoogleIAB store = VelrovoGoogleIAB.Instance;
        store.OnSetupFinished = OnSetupFinished;
        store.OnPurchaseFinished = OnPurchaseFinished;
        store.OnError = OnError;
        // The game ID string has to be a whole number, or int.Parse throws a FormatException
        // before the store is started.
        store.Initialize(int.Parse(GameDataBase.GetInstance().velrovoGameID), true, false,
            string.Join(",", itemCodes), string.Join(",", nonConsumeItemCodes), false);
    }

    private void OnSetupFinished(int resultCode)
    {
        if (resultCode == VelrovoGoogleIAB.BILLING_RESPONSE_RESULT_OK)
            VelrovoGoogleIAB.Instance.RequestItemPrice();
    }

    public void CheckRecoveryPurchase()
    {
        VelrovoGoogleIAB.Instance.CheckRecoveryPurchase();
    }

    public void OnBuyItem(ShopData shopData, Action success, Action fail, Action cancel)
    {
        Purchase(shopData.itemId, success, fail, cancel);
    }

    public void OnBuyPackageItem(PackageData packageData, Action success, Action fail, Action cancel)
    {
        Purchase(packageData.itemId, success, fail, cancel);
    }

    private void Purchase(string itemId, Action success, Action fail, Action cancel)
    {
        // A new purchase overwrites these fields, so the callbacks of an earlier unanswered
        // purchase are lost.
        purchaseItemId = itemId;
        successCallback = success;
        failCallback = fail;
        cancelCallback = cancel;
        VelrovoGoogleIAB.Instance.PurchaseItem(itemId);
    }

    private void OnPurchaseFinished(string itemId)
    {
        Action callback = successCallback;
        // Callbacks are cleared before the call, so a callback can start a new purchase without
        // having it wiped. A finish for another item id, or with nothing pending, clears
        // everything and calls no callback, not even fail.
        ClearCallbacks();
        if (callback != null && itemId == purchaseItemId)
            callback();
    }

    private void OnError(int errorCode)
    {
        // Either of the two user-cancel codes picks the cancel callback; any other code picks
        // fail.
        Action callback = errorCode == VelrovoGoogleIAB.BILLING_RESPONSE_RESULT_USER_CANCELED || errorCode == VelrovoGoogleIAB.IABHELPER_USER_CANCELLED
            ? cancelCallback : failCallback;
        ClearCallbacks();
        if (callback != null)
            callback();
    }

    private void ClearCallbacks()
    {
        successCallback = null;
        failCallback = null;
        cancelCallback = null;
    }
}
