/*
 * Persistent singleton that shows a native rate-us popup and remembers in PlayerPrefs, under
 * "isRated", whether the player rated or declined. ShowRateUsAtLevel shows the popup only when
 * GamePlayNumber equals the given level and no rating is stored. ShowRateUs can also force it. On
 * wake the instance copies the iOS app ID into the iOS plugin settings.
 */
using UnityEngine;

public class RateUs : MonoBehaviour {

    [HideInInspector]
    public int GamePlayNumber;

    //PUBLIC
    public static RateUs SharedInstance
    {
        get { return _instance; }
    }

    //PRIVATE
    #region Private Variables
    private static RateUs _instance;

   [SerializeField]
   private string iOSAppID = string.Empty;

   [SerializeField]
   private string androidAppID = string.Empty;
    #endregion
    #region Stat Lifecylce
    // Use this for initialization
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            Init();
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }
    #endregion

    public bool ShowRateUsAtLevel(int levelNumber)
    {
        // For example, with GamePlayNumber 3, level 3 and isRated 0, the popup is shown and true
        // is returned.
        if (GamePlayNumber == levelNumber && PlayerPrefs.GetInt("isRated",0) == 0)
        {
            ShowRateUs();
            return true;
        }
        return false;
    }

    public void ShowRateUs(bool showForced = false)
    {
    // When not forced and a rating is already stored, a thank-you message appears instead of the
    // popup.
    if (!showForced && PlayerPrefs.GetInt("isRated",0) == 1)
	{
		AndroidMessage.Create("Thanks for Support!","You already have rated.");
	}
	else
	{
		// The popup's rating link is the Android market page built from androidAppID.
		AndroidRateUsPopUp popUp = AndroidRateUsPopUp.Create("Like this game?", "Your rating help us a lot in understanding what user wants!",
							"market://details?id=" + androidAppID );
		
		popUp.ActionComplete += OnRatePopUpClose;
	}
    }

    /// <summary>
    /// Rating and declining both store isRated = 1 so the prompt stops. Remind stores nothing, so a
    /// later level can show it again.
    /// </summary>
    void OnRatePopUpClose(IOSDialogResult result)
    {
        switch(result)
        {
            case IOSDialogResult.RATED:
                PlayerPrefs.SetInt("isRated", 1);
                break;

            case IOSDialogResult.REMIND:
                break;

            case IOSDialogResult.DECLINED:
                PlayerPrefs.SetInt("isRated", 1);
                break;
        }
    }

    /// <summary>
    /// Same handling as the iOS result: Rated and Declined stop future prompts, and Remind leaves
    /// them possible.
    /// </summary>
    void OnRatePopUpClose(AndroidDialogResult result)
    {
        switch(result)
        {
            case AndroidDialogResult.RATED:
                PlayerPrefs.SetInt("isRated", 1);
                break;

            case AndroidDialogResult.REMIND:
                break;

            case AndroidDialogResult.DECLINED:
                PlayerPrefs.SetInt("isRated", 1);
                break;
        }
    }

    void Init()
    {
        IOSNativeSettings.Instance.AppleId = iOSAppID;
    }

}
