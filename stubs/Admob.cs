// Stand-in for the AdMob ad plug-in: it keeps the ad units made, prints each ad it shows, and completes a
// rewarded video with the reward set by ADMOB_REWARD_AMOUNT (default 200). ADMOB_REWARDED_FILL=0 stands for
// a network with no rewarded video to give. GoogleMobileAds.Api: the plain types the plug-in's interfaces name.
using System;
using UnityEngine;

public static class AdmobPlugin
{
    public static int RewardAmount
    {
        get { return Setting("ADMOB_REWARD_AMOUNT", 200); }
    }

    static string interstitialUnit, videoInterstitialUnit, rewardedVideoUnit;

    static int Setting(string name, int defaultValue)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return value == null ? defaultValue : int.Parse(value);
    }

    public static void CreateInterstitial(string adUnitId, bool isVideo)
    {
        if (isVideo)
        {
            videoInterstitialUnit = adUnitId;
        }
        else
        {
            interstitialUnit = adUnitId;
        }
    }

    public static void ShowInterstitial(bool isVideo)
    {
        string unit = isVideo ? videoInterstitialUnit : interstitialUnit;
        Debug.Log(unit == null ? "[ads] no interstitial made" : "[ads] " + (isVideo ? "video " : "") + "interstitial shown (" + unit + ")");
    }

    public static void ShowBanner(string adUnitId, Enum position)
    {
        Debug.Log("[ads] banner shown at " + position + " (" + adUnitId + ")");
    }

    public static void DestroyBanner()
    {
        Debug.Log("[ads] banner removed");
    }

    public static void LoadRewardedVideo(string adUnitId)
    {
        rewardedVideoUnit = Setting("ADMOB_REWARDED_FILL", 1) == 1 ? adUnitId : null;
    }

    public static bool IsRewardedVideoReady()
    {
        return rewardedVideoUnit != null;
    }

    public static void ShowRewardedVideo(Action<int> onCompleted)
    {
        Debug.Log("[ads] rewarded video shown (" + rewardedVideoUnit + "), reward " + RewardAmount);
        rewardedVideoUnit = null;
        onCompleted(RewardAmount);
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdSize
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
