using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes popups from popupPrefab under this object: child 0 is the title Text, child 1 the message
/// Text, children 2 and 3 the two Buttons, each with its label Text as child 0.
/// </summary>
public class GenericPopup : MonoBehaviour {

	//PUBLIC
    public static GenericPopup SharedInstance
    {
        get { return _instance; }
    }

	//PRIVATE
    #region Private Variables
    [SerializeField]
    private GameObject popupPrefab;

    private static GenericPopup _instance;
    #endregion
    #region Stat Lifecylce
    // Use this for initialization
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }
    #endregion

    /// <summary>
    /// Each button calls its action with the popup, which the action destroys when done. popupName
    /// names the popup object; empty keeps the prefab's name.
    /// </summary>
    public GameObject Create(string title, string message, string firstButtonText, System.Action<GameObject> onFirstButton,
        string secondButtonText, System.Action<GameObject> onSecondButton, string popupName)
    {
        GameObject popup = Instantiate(popupPrefab, transform);
        if (popupName != string.Empty)
        {
            popup.name = popupName;
        }
        popup.transform.GetChild(0).GetComponent<Text>().text = title;
        popup.transform.GetChild(1).GetComponent<Text>().text = message;
        SetButton(popup.transform.GetChild(2), firstButtonText, () => onFirstButton(popup));
        SetButton(popup.transform.GetChild(3), secondButtonText, () => onSecondButton(popup));
        return popup;
    }

    void SetButton(Transform button, string label, UnityEngine.Events.UnityAction onClick)
    {
        button.GetChild(0).GetComponent<Text>().text = label;
        button.GetComponent<Button>().onClick.AddListener(onClick);
    }
}
