/*
 * Wraps the native Android billing and iOS StoreKit plugins in one lazily created singleton and
 * turns their callbacks into three events: initialized, product purchased, and Android owned item
 * found. InitIAP registers the Android SKUs, subscribes the handlers and connects to billing. When
 * setup succeeds, product details are fetched, the manager is marked initialized, and each owned
 * Android purchase is replayed through OnAndroidInventoryLoadedEvent. Purchases are routed by
 * platform; in the editor they succeed at once without a store. Android consumables are tracked in
 * pendingConsumables so the purchase callback can consume them straight away.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IAP
{
    public class IAPManager
    {
        //PUBLIC
        public static IAPManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IAPManager();
                }
                return _instance;
            }
        }

        public System.Action OnIAPInitializedEvent;
        /// <summary>
        /// The arguments are product ID, success flag, error message (empty on success) and whether
        /// the product was bought as a consumable.
        /// </summary>
        public System.Action<string,bool,string,bool> OnProductPurchasedEvent;
        public System.Action<string> OnAndroidInventoryLoadedEvent;

        //Private
        private bool m_isInit = false;

        /// <summary>
        /// Holds SKUs bought as consumables that are awaiting their Android purchase callback. It
        /// is created in InitIAP, so InitIAP must run before any Android consumable purchase.
        /// </summary>
        private List<string> pendingConsumables;

        private static IAPManager _instance;

        /// <summary>
        /// The private constructor makes SharedInstance the only way to get a manager.
        /// </summary>
        private IAPManager() { }

        public void InitIAP(List<string> iOSProductIDs, List<string> androidSKUs, string androidIAPSecret)
        {
            if (m_isInit)
            {
                Debug.Log("IAP already initialized...");
            }

            // If the Android SKUs or the secret are missing, the method returns on every platform,
            // including iOS. The iOS transaction handler is then never subscribed, and m_isInit
            // stays false.
            if (androidSKUs == null || androidSKUs.Count == 0 || androidIAPSecret == null || androidIAPSecret.Equals(string.Empty))
            {
                Debug.Log("Android Product Identifiers or Secret key couldn't be found.");
                return;
            }
            
            pendingConsumables = new List<string>();

            //iOS Identifiers should be added using Product editor - Apple First Configuration ...

            //Passing Secret Key for Android - Should not be passed from Unity script in production build. 
            AndroidNativeSettings.Instance.base64EncodedPublicKey = androidIAPSecret;

            // Every SKU is registered before Connect, so the later product details request covers
            // all of them.
            for(int i = 0; i < androidSKUs.Count; i++) {
                AndroidInAppPurchaseManager.Client.AddProduct(androidSKUs[i]);
            }

            // Handlers are attached before Connect so the billing setup callback has a listener
            // when it fires.
            AndroidInAppPurchaseManager.ActionProductPurchased += OnAndroidProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnAndroidProductConsumed;
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
            SA.IOSNative.StoreKit.PaymentManager.OnTransactionComplete += OnAppleTransactionComplete;
            AndroidInAppPurchaseManager.Client.Connect();    
        }

        public bool IsInAppInitialized()
        {
            return m_isInit;
        }

        /// <summary>
        /// On Android the SKU is recorded as pending before Purchase, which is how
        /// OnAndroidProductPurchased recognizes it as consumable. On iOS a preloader is shown that
        /// OnAppleTransactionComplete hides. In the editor success is reported immediately, with
        /// consumable set to true.
        /// </summary>
        public void PurchaseConsumableItem(string productID)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                pendingConsumables.Add(productID);
                AndroidInAppPurchaseManager.Client.Purchase(productID);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                 SA.IOSNative.StoreKit.PaymentManager.Instance.BuyProduct(productID);
                 IOSNativeUtility.ShowPreloader();
            }
            else if (Application.isEditor && OnProductPurchasedEvent != null)
            {
                OnProductPurchasedEvent(productID, true, string.Empty, true);
            }
        }

        /// <summary>
        /// No pending record is made here, so the Android callback reports isConsumable as false
        /// for this purchase.
        /// </summary>
        public void PurchaseNonConsumableItem(string productID)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidInAppPurchaseManager.Client.Purchase(productID);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                 SA.IOSNative.StoreKit.PaymentManager.Instance.BuyProduct(productID);
                 IOSNativeUtility.ShowPreloader();
            }
            else if (Application.isEditor && OnProductPurchasedEvent != null)
            {
                OnProductPurchasedEvent(productID, true, string.Empty, false);
            }
        }

        /// <summary>
        /// Searches the Android inventory for a matching SKU. If none matches, it returns an
        /// IAPProduct with default fields: null strings and a price of 0. The isConsumable field is
        /// not set here.
        /// </summary>
        public IAPProduct GetProductDetails(string productID)
        {
                GoogleProductTemplate product = null;
                foreach(GoogleProductTemplate tmpProduct in AndroidInAppPurchaseManager.Client.Inventory.Products)
                {
                    if (tmpProduct.SKU.Equals(productID))
                    {
                        product = tmpProduct;
                        break;
                    }
                }

                IAPProduct tmp = new IAPProduct();
                if (product != null)
                {
                    tmp.productId = productID;
                    tmp.title = product.Title;
                    tmp.description = product.Description;
                    tmp.price = product.Price;
                    tmp.localizedPrice = product.LocalizedPrice;
                    tmp.currencyCode = product.PriceCurrencyCode;
                }
                return tmp;
        }

        public void RestoreNonConsumableItems()
        {
            SA.IOSNative.StoreKit.PaymentManager.Instance.RestorePurchases();
        }

        #region Android Methods
        /// <summary>
        /// Unsubscribes itself, so it runs once per connect. On success it requests product
        /// details; on failure nothing further happens and the manager stays uninitialized.
        /// </summary>
        void OnBillingConnected(BillingResult result) {

            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

            if(result.IsSuccess) {
                AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveAndroidProductsFinished;
                AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            } 
        }

        /// <summary>
        /// Only a successful details request marks the manager initialized. It then reports every
        /// purchase already in the Android inventory so owned items can be re-awarded.
        /// </summary>
        void OnRetrieveAndroidProductsFinished(BillingResult result) {
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveAndroidProductsFinished;

            if(result.IsSuccess) {
                m_isInit = true;

                if (OnIAPInitializedEvent != null)
                {
                    OnIAPInitializedEvent();
                }

                for(int i = 0; i < AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count; i++)
                {
                    if (OnAndroidInventoryLoadedEvent != null)
                    {
                        OnAndroidInventoryLoadedEvent(AndroidInAppPurchaseManager.Client.Inventory.Purchases[i].SKU);
                    }
                }

            } 
        }
        #endregion

        #region  iOS methods
        /// <summary>
        /// Unsubscribes itself. On success it marks the manager initialized and raises the event;
        /// otherwise it only logs the error code and message.
        /// </summary>
        void OnStoreKitInitCompleteHandler(SA.Common.Models.Result result)
        {
            SA.IOSNative.StoreKit.PaymentManager.OnStoreKitInitComplete -= OnStoreKitInitCompleteHandler;
            
            if(result.IsSucceeded) {
                m_isInit = true;
                if (OnIAPInitializedEvent!= null)
                {
                    OnIAPInitializedEvent();
                }
                
            } else {
                Debug.Log("Init Failed:" + result.Error.Code + " / " + result.Error.Message);
            }
        }
        #endregion

        /// <summary>
        /// Whether a purchase counts as consumable depends only on pendingConsumables membership. A
        /// successful consumable is consumed at once so it can be bought again, and removed from
        /// the list. A failed one stays listed. The event fires on both success and failure.
        /// </summary>
        void OnAndroidProductPurchased(BillingResult result)
        {
            bool isConsumable = pendingConsumables.Contains(result.Purchase.SKU);

            if ( result.IsSuccess && isConsumable)
            {
                //Since we want to make that product consumable, we do it right away, so user will be able to buy it again.
                AndroidInAppPurchaseManager.Client.Consume(result.Purchase.SKU);

                pendingConsumables.Remove(result.Purchase.SKU);
            }
            
            if (OnProductPurchasedEvent != null )
            {
                OnProductPurchasedEvent(result.Purchase.SKU, result.IsSuccess, result.Message, isConsumable);
            }
        }

        /// <summary>
        /// Static; it only logs the consumed SKU.
        /// </summary>
        static void OnAndroidProductConsumed(BillingResult result)
        {
            Debug.Log("OnAndroidProductConsumed " + result.Purchase.SKU);
        }

        /// <summary>
        /// Purchased and Restored both count as success, Deferred only logs, and Failed reports the
        /// error message. Any other state raises nothing.
        /// </summary>
        void OnAppleTransactionComplete(SA.IOSNative.StoreKit.PurchaseResult response)
        {
            IOSNativeUtility.HidePreloader();

            IAPProduct product = GetProductDetails(response.ProductIdentifier);

            switch(response.State)
            {
                case SA.IOSNative.StoreKit.PurchaseState.Purchased:
                case SA.IOSNative.StoreKit.PurchaseState.Restored:
                    if ( OnProductPurchasedEvent != null)
                    {
                        OnProductPurchasedEvent(response.ProductIdentifier, true, string.Empty,
                         product.isConsumable);
                    }
                    break;

                case SA.IOSNative.StoreKit.PurchaseState.Deferred :
                    Debug.Log("Purchase Deffered.");
                    break;

                case SA.IOSNative.StoreKit.PurchaseState.Failed :
                    if ( OnProductPurchasedEvent != null)
                    {
                        OnProductPurchasedEvent(response.ProductIdentifier, false, 
                        response.Error.Message, product.isConsumable);
                    }
                    break;
            }
        }

    }
    
}
