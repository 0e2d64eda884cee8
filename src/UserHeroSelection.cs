/*
 * Drives the hero-selection screen by showing one hero model at a time from the children of an
 * object tagged "UserHeroesRepo". The starting hero comes from UIManager's saved choice, the
 * arrows cycle with wrap-around, and each redraw asks UserHeroController whether the hero is
 * unlocked to toggle the select and unlock buttons and to save the choice. The unlock button runs
 * the controller's unlock rule and, when cash was short, offers a rewarded video through a popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserHeroSelection : MonoBehaviour {

    [SerializeField] private GameObject unlockButton;
    [SerializeField] private Button selectButton;

    /// <summary>
    /// Filled from the tagged object's children in sibling order, so index i here matches hero
    /// index i in UserHeroController.
    /// </summary>
    private GameObject[] userHeroes;
    private int selectedHero;

    // Use this for initialization
    void Awake () {
        InitHeroReferences();
    }
    /// <summary>
    /// Each time the screen opens it resyncs to the saved hero, shows the repository object holding
    /// the models, and points the root canvas at the current main camera.
    /// </summary>
    private void OnEnable()
    {
       
        selectedHero = UIManager.SharedInstance.CurrentSelectedHero;
        ShowSelectedHero();
       
        if(userHeroes[0] != null)
        userHeroes[0].transform.parent.gameObject.SetActive(true);
        transform.root.GetComponent<Canvas>().worldCamera = Camera.main;
       
    }

    /// <summary>
    /// Hides the model repository while the selection screen is inactive.
    /// </summary>
    private void OnDisable()
    {
        if (userHeroes[0] != null)
            userHeroes[0].transform.parent.gameObject.SetActive(false);
    }
   
    public void OnNextHeroClicked()
    {
        // With 3 heroes, index 2 wraps to 0 here, and index 0 wraps to 2 in the previous handler.
        selectedHero++;
        if (selectedHero >= userHeroes.Length)
        {
            selectedHero = 0;
        }
        ShowSelectedHero();
    }
    public void OnPreviousHeroClicked()
    {
        selectedHero--;
        if (selectedHero < 0)
        {
            selectedHero = userHeroes.Length - 1;
        }
        ShowSelectedHero();
        if (UserHeroController.SharedInstance.IsUserHeroUnlocked(selectedHero))
        {
            UIManager.SharedInstance.CurrentSelectedHero = selectedHero;
        }
    }

    public void OnHeroUnlockClicked()
    {
        HeroUnlockCriteria failedCriteria;
        // On failure only the currency and level rules get feedback here; IAP and Both may already
        // have started a purchase inside the unlock call.
        if (UserHeroController.SharedInstance.UnlockUserHero(selectedHero, out failedCriteria))
        {
            //success
            ShowSelectedHero();
        }
        else
        {
            if (failedCriteria == HeroUnlockCriteria.VirtualCurrency)
            {
                //show error message to check free cash by watching a video
                GenericPopup.SharedInstance.Create("Out of Cash!", "You don't have enough cash to unlock it!\nGet Some free cash.", "Cancel", (popup) =>
                {
                    Destroy(popup);
                }, "Watch Video", (popup) =>
                {
                    AdsManager.SharedInstance.OnRewardedVideoCompleted = (reward) => UIManager.SharedInstance.PlayerCash += reward;
                    // The popup closes only when ShowRewardedVideoAds returns true; otherwise it
                    // stays open for another try.
                    if (AdsManager.SharedInstance.ShowRewardedVideoAds())
                    {
                        Destroy(popup);
                    }
                   
                }, string.Empty);
            }
            else if (failedCriteria == HeroUnlockCriteria.LevelBased)
            {
                //show error message to reach a particular level;
                print("Level Based Error Message!!!");
            }
        }
    }

    /// <summary>
    /// Leaves userHeroes unassigned when no object carries the tag.
    /// </summary>
    void InitHeroReferences()
    {
        GameObject userHeroesRepo = GameObject.FindGameObjectWithTag("UserHeroesRepo");
        if(userHeroesRepo != null)
        {
            Transform repoTransform = userHeroesRepo.transform;
            userHeroes = new GameObject[repoTransform.childCount];
            for(int i = 0; i< userHeroes.Length; i++)
            {
                userHeroes[i] = repoTransform.GetChild(i).gameObject;
            }
        }
    }
    public void ShowSelectedHero()
    {
        // A destroyed Unity object compares equal to null, so references lost with a destroyed
        // repository are gathered again before use.
        if(userHeroes[0] == null)
        {
            InitHeroReferences();
        }
        for (int i = 0; i < userHeroes.Length; i++)
        {
            if (selectedHero == i)
            {
                userHeroes[i].SetActive(true);
            }
            else
            {
                userHeroes[i].SetActive(false);
            }
        }

        
        if (UserHeroController.SharedInstance.IsUserHeroUnlocked(selectedHero))
        {
            selectButton.interactable = true;
            unlockButton.SetActive(false);
        }
        
        else
        {
            selectButton.interactable = false;
            unlockButton.SetActive(true);
        }

        // Saving here means merely viewing an unlocked hero makes it the current selection.
        if (UserHeroController.SharedInstance.IsUserHeroUnlocked(selectedHero))
        {
            UIManager.SharedInstance.CurrentSelectedHero = selectedHero;
        }
    }
}
