/*
 * Keeps a single persistent UI controller that switches menu panels on and off, plays sounds and
 * triggers ads at menu transitions, and loads gameplay or menu scenes asynchronously. Hero choice,
 * cash and highest unlocked level live in PlayerPrefs behind properties, so every read and write
 * goes straight to storage, and setting cash also refreshes the on-screen label. Scene loads run
 * as coroutines that show a loading panel, wait for the load, hide the panel and then invoke an
 * optional callback. Rewarded-video buttons install a completion callback on the ads manager
 * before showing the video, so the last one set decides what the reward does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

    /// <summary>
    /// Panels toggled by the button handlers; Start leaves only mainMenu active.
    /// </summary>
    [SerializeField] private GameObject mainMenu, userHeroSelectionMenu, levelsMenu, gamePausedMenu, levelClearMenu, gameOverMenu, gamePlayMenu, loadingPanel;
    /// <summary>
    /// Count of level buttons InitLevels creates, and the upper limit CurrentSelectedLevel is
    /// advanced to.
    /// </summary>
    [SerializeField] private int numberOfLevels;
    [SerializeField] private GameObject levelPrefab;
    [SerializeField] private Transform levelsParent;
    [SerializeField]private Text cashText;

    /// <summary>
    /// Set by the first instance to run Awake; later copies are destroyed before they can replace
    /// it.
    /// </summary>
    private static UIManager _instance;
    public static UIManager SharedInstance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Read from PlayerPrefs on each access, defaulting to hero 0 when nothing is saved.
    /// </summary>
    public int CurrentSelectedHero
    {
        get
        {
            return PlayerPrefs.GetInt("_selectedUserHero", 0);
        }
        set
        {
            PlayerPrefs.SetInt("_selectedUserHero", value);
        }
    }
    /// <summary>
    /// Persisted in PlayerPrefs with default 0; the setter also rewrites cashText in the current
    /// culture's currency format with no decimals, so 1500 shows as something like "Cash : $1,500"
    /// under a US culture, and cashText must be assigned before any write.
    /// </summary>
    public int PlayerCash
    {
        get
        {
            return PlayerPrefs.GetInt("_cash", 0);
        }
        set
        {
            PlayerPrefs.SetInt("_cash", value);
            cashText.text = "Cash : " + string.Format("{0:C0}", PlayerCash);
        }
    }
    /// <summary>
    /// Highest unlocked level from PlayerPrefs, starting at 1 when unsaved; level-based hero
    /// unlocks compare against it.
    /// </summary>
    public int UnlockedLevelNumber
    {
        get
        {
            return PlayerPrefs.GetInt("_lvlUnlocked", 1);
        }
        set
        {
            PlayerPrefs.SetInt("_lvlUnlocked", value);
        }
    }
    /// <summary>
    /// Not persisted, so it starts at 0 each run and changes only through the level-clear handler
    /// or other callers.
    /// </summary>
    public int CurrentSelectedLevel
    {
        get;set;
    }
    /// <summary>
    /// DontDestroyOnLoad keeps this object across scene loads; a duplicate arriving with a newly
    /// loaded scene is removed at once, and because it is destroyed inside Awake its Start never
    /// runs.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        // Start runs after Awake, so SharedInstance is already set; every panel except the main
        // menu is hidden and the interstitial is created here.
        mainMenu.SetActive(true);
        AdmobPlugin.CreateInterstitial("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", false);
        levelsMenu.SetActive(false);
        userHeroSelectionMenu.SetActive(false);
        gamePausedMenu.SetActive(false);
        levelClearMenu.SetActive(false);
        gameOverMenu.SetActive(false);
        gamePlayMenu.SetActive(false);
        loadingPanel.SetActive(false);

        // Shows the saved cash directly, without writing it back through the setter.
        cashText.text = "Cash : " + string.Format("{0:C0}", PlayerCash);
        

        AudioManager.SharedInstance.PlayMenuBGSound();
         AdsManager.SharedInstance.ShowBanner();
    }

    /// <summary>
    /// Both overloads only start a coroutine and return at once; the callback, if given, runs after
    /// the new scene has finished loading.
    /// </summary>
    public void LoadSceneAsync(string sceneName, System.Action OnSceneLoaded = null)
    {
        StartCoroutine(SceneLoader(sceneName, OnSceneLoaded));
    }

    public void LoadSceneAsync(int sceneBuildIndex, System.Action OnSceneLoaded = null)
    {
        StartCoroutine(SceneLoader(sceneBuildIndex, OnSceneLoaded));
    }

    /// <summary>
    /// Every scene load passes through here, so each load also asks the ads manager to show an ad.
    /// </summary>
    public void ShowLoadingPanel()
    {
        loadingPanel.SetActive(true);
        AdsManager.SharedInstance.ShowAds();
    }
    public void HideLoadingPanel()
    {
        loadingPanel.SetActive(false);
    }

    public void ShowGameOver()
    {
        AudioManager.SharedInstance.PlayGameOverSound();
        gameOverMenu.SetActive(true);
        AdsManager.SharedInstance.ShowAds();
    }
    /// <summary>
    /// Adds the reward through the PlayerCash setter, which saves it and updates the label, and
    /// counts the play for the rating prompt; an ad is requested only when ShowRateUsAtLevel(2)
    /// returns false, so a rate prompt and an ad are not both requested here.
    /// </summary>
    public void ShowGameClear(int rewardEarned)
    {
        AudioManager.SharedInstance.PlayGameCompleteSound();
        PlayerCash += rewardEarned;
        levelClearMenu.SetActive(true);
        RateUs.SharedInstance.GamePlayNumber++;
        if(!RateUs.SharedInstance.ShowRateUsAtLevel(2))
        AdsManager.SharedInstance.ShowAds();
    }

    //menu button callbacks
    public void OnNoAdsClicked()
    {
        // Requests non-consumable product index 0.
        IAPController.SharedInstance.PurchaseNonConsumableProduct(0);
    }
    public void OnRestoreClicked()
    {
        IAPController.SharedInstance.RestorePurchases();
    }
    public void OnMainMenuPlayNextClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        mainMenu.SetActive(false);
        userHeroSelectionMenu.SetActive(true);
        AdsManager.SharedInstance.ShowVideoInterstitialAds();
    }
    public void OnMainMenuMoreGamesClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        Application.OpenURL("market://dev?id=Example+Games+Studio");
    }
    public void OnMainMenuEarnCashClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        //do a video ad and get some money;
        AdsManager.SharedInstance.OnRewardedVideoCompleted = (reward) => PlayerCash += reward;
        // The callback is assigned rather than added, replacing any earlier one, so the reward
        // goes to cash only for this video.
        AdsManager.SharedInstance.ShowRewardedVideoAds();
    }
    public void OnMainMenuRateUsClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        RateUs.SharedInstance.ShowRateUs(true);
    }
    public void OnMainMenuLikeUsClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        Application.OpenURL("market://dev?id=Example+Games+Studio");
    }

    //levels menu

    public void OnLevelsMenuNextClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        levelsMenu.SetActive(false);
        // The gameplay panel is activated right away while the scene keeps loading behind the
        // loading panel.
        LoadSceneAsync("Demo2_light");
        gamePlayMenu.SetActive(true);
    }

    public void OnLevelsMenuBackClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        userHeroSelectionMenu.SetActive(true);
        levelsMenu.SetActive(false);
        AdsManager.SharedInstance.ShowInterstitialAds();
    }

    //hero selection menu

    public void OnUserHeroSelectionNextClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        userHeroSelectionMenu.SetActive(false);
        levelsMenu.SetActive(true);
    }
    public void OnUserHeroSelectionBackClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        mainMenu.SetActive(true);
        userHeroSelectionMenu.SetActive(false);
        AdsManager.SharedInstance.ShowInterstitialAds();
    }

    //game play

    public void OnPauseGameClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // A time scale of 0 freezes scaled time; the resume, restart and main-menu handlers set it
        // back to 1.
        Time.timeScale = 0;
        gamePausedMenu.SetActive(true);
        AdsManager.SharedInstance.ShowInterstitialAds();
    }
    public void OnLevelRestartClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Time is restored before reloading, otherwise the reloaded level would start frozen.
        Time.timeScale = 1;
        gamePausedMenu.SetActive(false);
        levelClearMenu.SetActive(false);
        gameOverMenu.SetActive(false);
        LoadSceneAsync("Demo2_light");
    }
    public void OnMainMenuClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        Time.timeScale = 1;
        gamePausedMenu.SetActive(false);
        levelClearMenu.SetActive(false);
        gameOverMenu.SetActive(false);
        gamePlayMenu.SetActive(false);
        mainMenu.SetActive(true);

        // Panels are reset before the menu scene loads because this object and its panels persist
        // across the load.
        AdsManager.SharedInstance.ShowVideoInterstitialAds();
        LoadSceneAsync("UI_Scene");
        AudioManager.SharedInstance.PlayMenuBGSound();
    }
    public void OnPauseMenuResumeClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        Time.timeScale = 1;
        gamePausedMenu.SetActive(false);
    }
    public void OnLevelClearPlayNextClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Advances only while below numberOfLevels; with 10 levels, clearing level 10 keeps 10 and
        // reloads it. Every level uses the same scene.
        if (CurrentSelectedLevel < numberOfLevels)
        {
            CurrentSelectedLevel++;
        }
        levelClearMenu.SetActive(false);
        LoadSceneAsync("Demo2_light");
    }
    // game over menu
    public void OnExtraTimeClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // The reward amount is ignored; a completed video grants extra time and closes the
        // game-over panel. GamePlayController's instance is looked up when the callback runs, not
        // when it is set.
        AdsManager.SharedInstance.OnRewardedVideoCompleted = (reward) => { GamePlayController.SharedInstance.ExtraTime();gameOverMenu.SetActive(false); };
        AdsManager.SharedInstance.ShowRewardedVideoAds();
        
    }

    /// <summary>
    /// Shows the loading panel and yields the AsyncOperation so the coroutine resumes once loading
    /// completes, then hides the panel and calls the optional callback; the build-index overload
    /// below does the same.
    /// </summary>
    IEnumerator SceneLoader(string sceneName, System.Action OnSceneLoaded)
    {
        ShowLoadingPanel();
        yield return SceneManager.LoadSceneAsync(sceneName);
        HideLoadingPanel();
        if(OnSceneLoaded  != null)
        {
            OnSceneLoaded();
        }
    }
    IEnumerator SceneLoader(int sceneBuildIndex, System.Action OnSceneLoaded)
    {
        ShowLoadingPanel();
        yield return SceneManager.LoadSceneAsync(sceneBuildIndex);
        HideLoadingPanel();
        if (OnSceneLoaded != null)
        {
            OnSceneLoaded();
        }
    }

    /// <summary>
    /// Runs from the component's context menu in the editor, creating numberOfLevels children under
    /// levelsParent named "1" up to the count, with scale reset to one and local position to zero.
    /// </summary>
    [ContextMenu("Init Levels")]
    void InitLevels()
    {
        for(int i = 0; i< numberOfLevels; i++)
        {
            GameObject temp = Instantiate(levelPrefab, levelsParent);
            temp.name = (i+1).ToString();
            temp.transform.localScale = Vector3.one;
            temp.transform.localPosition = Vector3.zero;
        }
    }
}
