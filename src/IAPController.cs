/*
 * Defines IAPProduct, a store-neutral product record, and IAPController, a persistent singleton
 * that passes its serialized SKU lists and key to IAPManager on Start and turns purchase results
 * into rewards. It listens to IAPManager's events while enabled. Successful purchases and owned
 * Android inventory items both go through AwardIAP. Products are addressed by ID or by index into
 * the Android SKU list, and that list's order also decides the reward.
 */
using System.Collections.Generic;
using UnityEngine;
using IAP;

/// <summary>
/// Serializable so it can be edited in the inspector. IAPManager.GetProductDetails fills it from
/// Android inventory data.
/// </summary>
[System.Serializable]
public class IAPProduct
{
	public string productId;
	public string title;
	public string description;
	public float price;
	public string localizedPrice;
	public string currencyCode;
	public bool isConsumable;
}

public class IAPController : MonoBehaviour 
{
	//PUBLIC
	public static IAPController SharedInstance
    {
        get { return _controller; }
    }

    public bool IsIAPInitialized
    {
        get { return IAPManager.SharedInstance.IsInAppInitialized(); }
    }
	//PRIVATE
    #region Private Variables
    [SerializeField]
    private string androidSecretKey;

    [SerializeField]
    private List<string> androidSKU;

    [SerializeField]
    private List<string> iosProductID;

    private static IAPController _controller;
    #endregion
    #region Stat Lifecylce
    // Use this for initialization
    void Awake()
    {
        if (_controller == null)
        {
            _controller = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    /// <summary>
    /// Subscribing here, before Start calls InitIAP, means the init and inventory callbacks already
    /// have listeners when they fire.
    /// </summary>
    void OnEnable()
    {
        IAPManager.SharedInstance.OnIAPInitializedEvent += OnIAPInitSuccess;
        IAPManager.SharedInstance.OnAndroidInventoryLoadedEvent += OnAndroidInventoryLoadedSuccess;
        IAPManager.SharedInstance.OnProductPurchasedEvent += OnProductPurchased;
    }

    // Use this for initialization
    void Start()
    {
        IAPManager.SharedInstance.InitIAP(iosProductID, androidSKU, androidSecretKey);
    }

    void OnDisable()
    {
        IAPManager.SharedInstance.OnIAPInitializedEvent -= OnIAPInitSuccess;
        IAPManager.SharedInstance.OnAndroidInventoryLoadedEvent -= OnAndroidInventoryLoadedSuccess;
        IAPManager.SharedInstance.OnProductPurchasedEvent -= OnProductPurchased;
    }
    #endregion


    /// <summary>
    /// Returns the serialized list itself, not a copy. The index-based methods throw when the index
    /// is out of range.
    /// </summary>
    public List<string> GetAllProductIDs()
    {
        return androidSKU;
    }

    public string GetProductID(int index)
    {
        return androidSKU[index];
    }

    public IAPProduct GetProductDetails(int index)
    {
        return GetProductDetails(GetProductID(index));
    }

    public IAPProduct GetProductDetails(string productID)
    {
        return IAP.IAPManager.SharedInstance.GetProductDetails(productID);
    }

    public void PurchaseConsumableProduct(int index)
    {
        PurchaseConsumableProduct(GetProductID(index));
    }

    public void PurchaseConsumableProduct(string productID)
    {
        IAP.IAPManager.SharedInstance.PurchaseConsumableItem(productID);
    }

    public void PurchaseNonConsumableProduct(int index)
    {
        PurchaseNonConsumableProduct(GetProductID(index));
    }

    public void PurchaseNonConsumableProduct(string productID)
    {
        IAP.IAPManager.SharedInstance.PurchaseNonConsumableItem(productID);
    }

    public void RestorePurchases()
    {
        IAP.IAPManager.SharedInstance.RestoreNonConsumableItems();
    }

    private void OnIAPInitSuccess()
    {
        Debug.Log("In App Purchase Manger Initialized!!!");
    }

    private void OnAndroidInventoryLoadedSuccess(string productID)
    {
        AwardIAP(productID);

    }

    private void OnProductPurchased(string productID, bool result, string errorMessage, bool isConsumable)
    {
        if (result)
        {
            AwardIAP(productID);
        }
        else
        {
            Debug.Log("InApp Purchase Failed. Reason = " + errorMessage);
        }
    }

    /// <summary>
    /// Matches by position: the first SKU destroys the ad banner and stores "noads" = 1, and the
    /// second unlocks hero 2 and refreshes the hero selection view. Any other ID is ignored. The
    /// inventory replay also calls this, so rewards are reapplied on every successful Android
    /// initialization. When the first SKU does not match, the list must hold at least two entries.
    /// </summary>
    void AwardIAP(string purchasedProduct)
    {
        Debug.Log("Award user against purchased item.");
        List<string> allProductIDs = GetAllProductIDs();

        if (purchasedProduct.Equals(allProductIDs[0]))
        {
            AdsManager.SharedInstance.DestoryBanner();
            PlayerPrefs.SetInt("noads", 1);
        }
        else if (purchasedProduct.Equals(allProductIDs[1]))
        {
            UserHeroController.SharedInstance.OnUserHeroUnlockedSuccessfully(2);
            FindObjectOfType<UserHeroSelection>().ShowSelectedHero();
        }
    }
}
