/*
 * Holds per-hero stats and unlock rules set in the Inspector and decides whether a hero is
 * unlocked. A hero counts as unlocked when its metadata is not marked locked or when a PlayerPrefs
 * flag keyed by its index is 1. Unlocking checks the hero's rule against the cash and unlocked
 * level held by UIManager, deducting cash where it applies, or starts an in-app purchase through
 * IAPController, and writes the flag on success. A single persistent instance is kept and reached
 * through SharedInstance.
 */
using UnityEngine;

/// <summary>
/// Unlock rule per hero; how primaryUnlockValue and secondaryUnlockValue are read depends on it.
/// </summary>
public enum HeroUnlockCriteria
{
    VirtualCurrency=0,
    IAP,
    Both,
    LevelBased
}


[System.Serializable]
public class UserHeroStats
{

}
/// <summary>
/// primaryUnlockValue is a price, product index or level depending on unlockCriteria;
/// secondaryUnlockValue is used only by Both, as the product index bought when cash falls short.
/// </summary>
[System.Serializable]
public class UserHeroMetadata
{
    public bool isLocked;
    public HeroUnlockCriteria unlockCriteria;
    public int primaryUnlockValue;
    public int secondaryUnlockValue;
}
public class UserHeroController : MonoBehaviour {

    [SerializeField]private UserHeroStats[] userStats;
    [SerializeField]private UserHeroMetadata[]  userHeroUnlockMeta;

    static UserHeroController _controller;
    public static UserHeroController SharedInstance
    {
        get
        {
            return _controller;
        }
    }
	// Use this for initialization
	void Awake () {
        if (_controller == null)
        {
            _controller = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
    /// <summary>
    /// Returns null for an out-of-range index instead of throwing.
    /// </summary>
    public UserHeroStats GetUserStats(int index)
    {
        if(index >=0 && index< userStats.Length)
        {
            return userStats[index];
        }
        return null;
    }
    public UserHeroMetadata GetUserUnlockMeta(int index)
    {
        if (index >= 0 && index < userHeroUnlockMeta.Length)
        {
            return userHeroUnlockMeta[index];
        }
        return null;
    }
    /// <summary>
    /// For example, index 3 reads the key "_isHeroUnlocked3"; any out-of-range index counts as
    /// locked.
    /// </summary>
    public bool IsUserHeroUnlocked(int index)
    {
        if (index >= 0 && index < userHeroUnlockMeta.Length)
        {
            return !userHeroUnlockMeta[index].isLocked || (PlayerPrefs.GetInt("_isHeroUnlocked"+index, 0) == 1);
        }
        return false;
    }
    /// <summary>
    /// Returns true only when this call unlocks the hero. failedCriteria is the hero's rule
    /// whenever the rule was checked; an invalid index, an already unlocked hero or an unlisted
    /// rule all yield Both. Trace: price 500 with cash 800 under VirtualCurrency leaves cash 300
    /// and sets the flag.
    /// </summary>
    public bool UnlockUserHero(int index, out HeroUnlockCriteria failedCriteria)
    {
        if (index >= 0 && index < userHeroUnlockMeta.Length)
        {
            UserHeroMetadata heroMeta = userHeroUnlockMeta[index];
            if (heroMeta.isLocked && !IsUserHeroUnlocked(index))
            {
                failedCriteria = heroMeta.unlockCriteria;
                switch (heroMeta.unlockCriteria)
                {
                    case HeroUnlockCriteria.VirtualCurrency:
                        //do the currency check and purchase
                        if (heroMeta.primaryUnlockValue <= UIManager.SharedInstance.PlayerCash)
                        {
                            
                            UIManager.SharedInstance.PlayerCash -= heroMeta.primaryUnlockValue;
                            OnUserHeroUnlockedSuccessfully(index);
                            return true;
                        }
                        else
                        {
                            //failed because of lack of money
                            return false;
                        }
                    // Only starts the purchase and reports false; the unlock flag is not written
                    // here.
                    case HeroUnlockCriteria.IAP:
                        //check via IAP 
                        IAPController.SharedInstance.PurchaseNonConsumableProduct(heroMeta.primaryUnlockValue);
                        return false;
                    // Cash is tried first with primaryUnlockValue as price; otherwise
                    // secondaryUnlockValue names the product to buy, and the caller sees Both as
                    // failedCriteria.
                    case HeroUnlockCriteria.Both:
                        //check the current
                        if (heroMeta.primaryUnlockValue <= UIManager.SharedInstance.PlayerCash)
                        {
                          
                            UIManager.SharedInstance.PlayerCash -= heroMeta.primaryUnlockValue;
                            OnUserHeroUnlockedSuccessfully(index);
                            return true;
                        }
                        else
                        {
                            //failed because of lack of money
                            //do the IAP
                            IAPController.SharedInstance.PurchaseNonConsumableProduct(heroMeta.secondaryUnlockValue);
                            return false;
                        }
                    // Reaching the level costs nothing; with primaryUnlockValue 4 the hero unlocks
                    // once UnlockedLevelNumber is 4 or more.
                    case HeroUnlockCriteria.LevelBased:
                        if (heroMeta.primaryUnlockValue <= UIManager.SharedInstance.UnlockedLevelNumber)
                        {
                            //should be unlocked
                            OnUserHeroUnlockedSuccessfully(index);
                            return true;
                        }
                        else
                        {
                            //failed because of level lock
                            return false;
                        }
                    default:
                        break;
                }
            }
            
        }
        // The out parameter needs a value on every path, and these paths checked no rule.
        failedCriteria = HeroUnlockCriteria.Both;
        return false;
    }
    /// <summary>
    /// Writes the persistent flag that IsUserHeroUnlocked reads; out-of-range indexes are ignored.
    /// </summary>
    public void OnUserHeroUnlockedSuccessfully(int index)
    {
        if (index >= 0 && index < userHeroUnlockMeta.Length)
        {
            PlayerPrefs.SetInt("_isHeroUnlocked" + index, 1);
        }
    }
}
