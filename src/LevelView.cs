/*
 * Drives one level-select button. Its GameObject name is parsed as the level number. Each time it
 * is enabled, it is made interactable with the unlock sprite, or locked with the lock sprite, by
 * comparing that number with UIManager's highest unlocked level. A click stores the level and
 * advances the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelView : MonoBehaviour {

	//PRIVATE
    #region Private Variables
    [SerializeField]
    private Text levelNumberLabel;

    [SerializeField]
    private Sprite lockSprite;

    [SerializeField]
    private Sprite unlockSprite;

    private int levelNumber;
    private Button button;
    #endregion
    #region Stat Lifecylce

    void Awake()
    {
        // The object's name must be an integer such as "3", which the label then shows as "03".
        levelNumber = int.Parse(transform.name);
        button = GetComponent<Button>();
    }

    void OnEnable()
    {
        if (levelNumber <= UIManager.SharedInstance.UnlockedLevelNumber)
        {
            button.interactable = true;
            button.GetComponent<Image>().sprite = unlockSprite;
        }
        else
        {
            button.interactable = false;
            button.GetComponent<Image>().sprite = lockSprite;
        }
    }

    // Use this for initialization
    void Start()
    {
        levelNumberLabel.text = string.Format("{0:D2}", levelNumber );
    }

    #endregion

    public void OnLevelSelected ()
    {
        AudioManager.SharedInstance.PlayLevelButtonSound();
        Debug.Log("Level: " + levelNumber + " is selected.");
        // The unlock check is repeated, so a click only selects the level while the level is still
        // unlocked.
        if (UIManager.SharedInstance.UnlockedLevelNumber >= levelNumber)
        {
            UIManager.SharedInstance.CurrentSelectedLevel = levelNumber;
            UIManager.SharedInstance.OnLevelsMenuNextClicked();
        }
    }
}
