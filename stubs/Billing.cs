// Stand-in for the native plug-in's billing: Google Play (AndroidInAppPurchaseManager and its types) and
// Apple StoreKit (SA.IOSNative.StoreKit). It answers unpaid: it connects and reads the products added, owns
// nothing, fails each purchase and restores nothing. Its events are plain static delegates.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNativeSettings
{
    static AndroidNativeSettings instance;

    public static AndroidNativeSettings Instance
    {
        get { return instance ?? (instance = new AndroidNativeSettings()); }
    }

    public string base64EncodedPublicKey;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string Title;
    public string Description;
    public float Price;
    public string LocalizedPrice;
    public string PriceCurrencyCode;
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class GoogleInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

public class BillingResult
{
    public bool IsSuccess;
    public string Message;
    public GooglePurchaseTemplate Purchase;

    public BillingResult(bool isSuccess, string message, string sku = null)
    {
        IsSuccess = isSuccess;
        Message = message;
        Purchase = new GooglePurchaseTemplate { SKU = sku };
    }
}

public class AndroidInAppPurchaseManager
{
    public static Action<BillingResult> ActionProductPurchased, ActionProductConsumed, ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    static AndroidInAppPurchaseManager client;

    public static AndroidInAppPurchaseManager Client
    {
        get { return client ?? (client = new AndroidInAppPurchaseManager()); }
    }

    public GoogleInventory Inventory = new GoogleInventory();

    List<string> products = new List<string>();

    public void AddProduct(string sku)
    {
        products.Add(sku);
    }

    public void Connect()
    {
        // This stub reports a connected billing client at once; the real Google Play billing setup
        // contacts the store and can fail.
        Raise(ActionBillingSetupFinished, new BillingResult(true, "Billing connected"));
    }

    public void RetrieveProducDetails()
    {
        Inventory.Products = products.ConvertAll(sku => new GoogleProductTemplate { SKU = sku });
        Raise(ActionRetrieveProducsFinished, new BillingResult(true, "Products read"));
    }

    public void Purchase(string sku)
    {
        Debug.Log("[billing] purchase of " + sku + " asked");
        // Every purchase fails in this stub, while Google Play completes a paid purchase.
        Raise(ActionProductPurchased, new BillingResult(false, "Billing unavailable: nothing can be bought", sku));
    }

    public void Consume(string sku)
    {
        Inventory.Purchases.RemoveAll(p => p.SKU == sku);
        Debug.Log("[billing] " + sku + " consumed");
        Raise(ActionProductConsumed, new BillingResult(true, "Consumed", sku));
    }

    static void Raise(Action<BillingResult> action, BillingResult result)
    {
        if (action != null)
        {
            action(result);
        }
    }
}

public static class IOSNativeUtility
{
    public static void ShowPreloader()
    {
    }

    public static void HidePreloader()
    {
    }
}

namespace SA.Common.Models
{
    public class Error
    {
        public int Code;
        public string Message;
    }

    public class Result
    {
        public Error Error;

        public bool IsSucceeded
        {
            get { return Error == null; }
        }
    }
}

namespace SA.IOSNative.StoreKit
{
    public enum PurchaseState
    {
        Purchased,
        Restored,
        Deferred,
        Failed
    }

    public class PurchaseResult : SA.Common.Models.Result
    {
        public string ProductIdentifier;
        public PurchaseState State;
    }

    public class PaymentManager
    {
        public static Action<SA.Common.Models.Result> OnStoreKitInitComplete;
        public static Action<PurchaseResult> OnTransactionComplete;

        static PaymentManager instance;

    public static PaymentManager Instance
    {
        get { return instance ?? (instance = new PaymentManager()); }
    }

        List<string> owned = new List<string>();

        public void BuyProduct(string productIdentifier)
        {
            Raise(new PurchaseResult { ProductIdentifier = productIdentifier, State = PurchaseState.Failed,
                Error = new SA.Common.Models.Error { Code = 1, Message = "StoreKit unavailable: nothing can be bought" } });
        }

        public void RestorePurchases()
        {
            Debug.Log("[storekit] restoring " + owned.Count + " purchases");
            // The owned list is never filled, so restoring raises no transaction, while StoreKit
            // restores the account's earlier purchases.
            foreach (string productIdentifier in owned)
            {
                Raise(new PurchaseResult { ProductIdentifier = productIdentifier, State = PurchaseState.Restored });
            }
        }

        static void Raise(PurchaseResult result)
        {
            if (OnTransactionComplete != null)
            {
                OnTransactionComplete(result);
            }
        }
    }
}
