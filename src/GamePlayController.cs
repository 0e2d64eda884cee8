/*
 * Sets up and runs one race level. Start begins gameplay music, and InitLevel spawns the chosen
 * vehicle, the finish line and the guide arrow at the level's spawn points, then starts a
 * countdown that ticks once per second. The countdown ends in OnGameLose, while FinishLine calls
 * OnGameWin, and isLevelFinished lets only the first outcome take effect. Both outcomes report to
 * UIManager and freeze the car by holding the brake button and releasing the others. ExtraTime
 * reopens the level with half its allotted time added and restarts the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GamePlayController : MonoBehaviour
{
    public static GamePlayController SharedInstance
    {
        get { return _controller; }
    }

    [HideInInspector]
    public bool isLevelFinished;

    #region Private Variables
    [SerializeField]
    private Text m_timerLabel;

    [SerializeField]
    private GameObject m_finishLine;

    [SerializeField]
    private GameObject m_arrow;

    [SerializeField]
    private RCC_UIController brakeBtn;

    [SerializeField]
    private RCC_UIController raceBtn;

    [SerializeField]
    private RCC_UIController backBtn;

    [SerializeField]
    private RCC_UIController leftBtn;

    [SerializeField]
    private RCC_UIController rightBtn;
    
    [SerializeField]
    private GameObject[] m_vehicles;                //Vehicle Prefabs

    [SerializeField]
    private int[] m_levelTime;                      //Max Time for Each Level

    private int m_timeLeft;                         //Local Time Variable

    private static GamePlayController _controller;
    #endregion
    #region Stat Lifecylce
    // Use this for initialization
    void Awake()
    {
        if (_controller == null)
        {
            _controller = this;
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        AudioManager.SharedInstance.PlayGamePlayBGSound();
        InitLevel();
    }
    #endregion

    public void OnGameWin()
    {
        // The countdown was started by name, so it is stopped by name. This happens before the
        // finished check, so a repeat call still leaves the timer stopped.
        StopCoroutine("CountDownTimer");

        if (isLevelFinished)
        {
            return;
        }
        isLevelFinished = true;
        // Time taken is the allotted time minus what remains. CurrentSelectedLevel is 1-based,
        // hence the -1 index into m_levelTime.
        print("TIME TAKEN = " + (m_levelTime[UIManager.SharedInstance.CurrentSelectedLevel - 1] - m_timeLeft ) + 
        " for level number " + UIManager.SharedInstance.CurrentSelectedLevel );
        // Only winning the highest unlocked level unlocks the next one; replaying an earlier level
        // leaves progress unchanged.
        if ( UIManager.SharedInstance.CurrentSelectedLevel == UIManager.SharedInstance.UnlockedLevelNumber)
        {
            UIManager.SharedInstance.UnlockedLevelNumber++;
        }

        // The reward is 1000 plus 500/7 per second left, with the multiplication done before the
        // integer division. For example, 14 seconds left gives 1000 + 7000/7 = 2000.
        int rewardPoints = 1000 + (((500 * m_timeLeft )/7));
        UIManager.SharedInstance.ShowGameClear(rewardPoints);

        //To disable controls
        brakeBtn.pressing = true;
        raceBtn.pressing = false;
        backBtn.pressing = false;
        leftBtn.pressing = false;
        rightBtn.pressing = false;

    }

    public void OnGameLose()
    {
        if (isLevelFinished)
        {
            return;
        }

        isLevelFinished = true;
        UIManager.SharedInstance.ShowGameOver();
        //To disable controls
        brakeBtn.pressing = true;
        raceBtn.pressing = false;
        backBtn.pressing = false;
        leftBtn.pressing = false;
        rightBtn.pressing = false;
    }

    void InitLevel()
    {
        // Child 0 must hold one child per level, in level order, each with its spawn point as
        // child 0 and its finish point as child 1.
        Transform spawnerTransform = transform.GetChild(0).GetChild(UIManager.SharedInstance.CurrentSelectedLevel -1 ).GetChild(0);
        Transform finishTransform = transform.GetChild(0).GetChild(UIManager.SharedInstance.CurrentSelectedLevel -1 ).GetChild(1);

        GameObject selectedHero = m_vehicles[UIManager.SharedInstance.CurrentSelectedHero];
        GameObject playerGO =  Instantiate(selectedHero, 
        spawnerTransform.position,
        spawnerTransform.rotation);

        FindObjectOfType<RCC_Camera>().SetPlayerCar(playerGO);

        Instantiate(m_finishLine, 
        finishTransform.position,
        finishTransform.rotation);

        // The arrow is parented to the player car so it travels with it, and it turns toward the
        // finish point every frame.
        GameObject arrowGO = Instantiate(m_arrow, playerGO.transform);
        arrowGO.GetComponent<ArrowDirection>().SetTarget(finishTransform);
        //Timer Init
        
        m_timeLeft = m_levelTime[UIManager.SharedInstance.CurrentSelectedLevel - 1 ];
        // Stopping first keeps only one countdown running if InitLevel runs again.
        StopCoroutine("CountDownTimer");
        StartCoroutine("CountDownTimer");

        isLevelFinished = false;

    }

    IEnumerator CountDownTimer()
    {
        // The label shows minutes and seconds, so 75 becomes "01:15". If the time is already 0,
        // the loss is reported at once.
        while (m_timeLeft > 0)
        {
            m_timerLabel.text = string.Format("Time Left : {0:D2}:{1:D2}",m_timeLeft / 60,  m_timeLeft % 60);
            yield return new WaitForSeconds(1);
            m_timeLeft--;
        }
        OnGameLose();
    }

    public void ExtraTime()
    {
        isLevelFinished = false;
        brakeBtn.pressing = false;
        FindObjectOfType<FinishLine>().ResetFinishLine();
        // For example, a 120-second level adds 60 seconds to whatever remains.
        m_timeLeft += m_levelTime[UIManager.SharedInstance.CurrentSelectedLevel - 1 ]/2;
        StopCoroutine("CountDownTimer");
        StartCoroutine("CountDownTimer");
    }
}
