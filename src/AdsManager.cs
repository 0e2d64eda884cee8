using UnityEngine;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour {

	//PUBLIC
    public static AdsManager SharedInstance
    {
        get { return _instance; }
    }

    // Set by the caller before ShowRewardedVideoAds; called with the reward once the video completes.
    public System.Action<int> OnRewardedVideoCompleted;

	//PRIVATE
    #region Private Variables
    [SerializeField]
    private string bannerID, videoInterstitialID, rewardedVideoID;

    [SerializeField]
    private AdsPosition bannerPosition = AdsPosition.Bottom;

    private static AdsManager _instance;
    #endregion
    #region Stat Lifecylce
    // Use this for initialization
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    void Start()
    {
        AdmobPlugin.CreateInterstitial(videoInterstitialID, true);
        AdmobPlugin.LoadRewardedVideo(rewardedVideoID);
    }
    #endregion

    // Set to 1 by IAPController once the no-ads product is bought.
    bool IsAdsRemoved()
    {
        return PlayerPrefs.GetInt("noads", 0) == 1;
    }

    public void ShowBanner()
    {
        if (!IsAdsRemoved())
        {
            AdmobPlugin.ShowBanner(bannerID, (AdPosition)bannerPosition);
        }
    }

    public void DestoryBanner()
    {
        AdmobPlugin.DestroyBanner();
    }

    public void ShowAds()
    {
        ShowInterstitialAds();
    }

    public void ShowInterstitialAds()
    {
        if (!IsAdsRemoved())
        {
            AdmobPlugin.ShowInterstitial(false);
        }
    }

    public void ShowVideoInterstitialAds()
    {
        if (!IsAdsRemoved())
        {
            AdmobPlugin.ShowInterstitial(true);
        }
    }

    /// <summary>
    /// Returns false when no rewarded video is ready. Rewarded videos show even with "noads": the
    /// player asks for them.
    /// </summary>
    public bool ShowRewardedVideoAds()
    {
        if (!AdmobPlugin.IsRewardedVideoReady())
        {
            return false;
        }
        AdmobPlugin.ShowRewardedVideo(OnRewardedVideoFinished);
        return true;
    }

    void OnRewardedVideoFinished(int reward)
    {
        AdmobPlugin.LoadRewardedVideo(rewardedVideoID);
        if (OnRewardedVideoCompleted != null)
        {
            OnRewardedVideoCompleted(reward);
        }
    }
}
