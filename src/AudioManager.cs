/*
 * Plays the game's music and sound effects through two serialized audio sources: one for looping
 * background tracks and one for one-shot effects. A single instance persists across scene loads.
 * The first AudioManager to wake claims the static instance, and any later copy destroys itself,
 * so callers reach it through SharedInstance.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	//PUBLIC
    public static AudioManager SharedInstance
    {
        get { return _instance; }
    }

	//PRIVATE
    #region Private Variables
    [SerializeField]
    private AudioSource musicSource;

    [SerializeField]
    private AudioSource sfxSource;

    [SerializeField]
    private AudioClip buttonClip, levelButtonClip;

    [SerializeField]
    private AudioClip gameOverClip, gameCompleteClip;

    [SerializeField]
    private AudioClip menuBGClip, gamePlayBGClip;

    private static AudioManager _instance;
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
    #endregion

    public void PlayButtonClickedSound()
    {
        sfxSource.PlayOneShot(buttonClip);
    }

    public void PlayLevelButtonSound()
    {
        sfxSource.PlayOneShot(levelButtonClip);
    }

    public void PlayGameOverSound()
    {
        sfxSource.PlayOneShot(gameOverClip);
    }

    public void PlayGameCompleteSound()
    {
        sfxSource.PlayOneShot(gameCompleteClip);
    }

    /// <summary>
    /// A volume of zero means the music source keeps its current volume, so zero cannot mute. Any
    /// other value, such as 0.5, is set before the menu clip starts looping.
    /// </summary>
    public void PlayMenuBGSound(float volume = 0)
    {
        if (volume != 0)
        {
            musicSource.volume = volume;
        }

        musicSource.clip = menuBGClip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PlayGamePlayBGSound(float volume = 0)
    {
        if (volume != 0)
        {
            musicSource.volume = volume;
        }

        musicSource.clip = gamePlayBGClip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PauseBGMusic()
    {
        musicSource.Pause();
    }

    public void StopBGMusic()
    {
        musicSource.Stop();
    }
}
