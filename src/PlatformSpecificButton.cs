/*
 * On iPhone the object stays active only if enableApple is set; on any other platform, only if
 * enableAndroid is set.
 */
using UnityEngine;

public class PlatformSpecificButton : MonoBehaviour {

	[SerializeField]
    bool enableAndroid;

    [SerializeField]
    bool enableApple = true;

    void OnEnable()
    {
        gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer ? enableApple : enableAndroid);
    }
}
