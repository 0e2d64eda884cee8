/*
 * Keeps a serialized list of local notification definitions and schedules them with the Android
 * notification plugin each time the app is paused. When the app resumes, all local notifications
 * are cancelled. The manager is a persistent singleton. AddLocalNotificationToScheduler appends to
 * the same list that the next pause schedules. Each definition gives a title, message and delay,
 * and can optionally set a custom icon, sound and vibration.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LocalNotifications
{
    [System.Serializable]
    public class LocalNotificationModel
    {
        public string title;
        public string message;
        /// <summary>
        /// Passed to the Android notification builder as the notification's delay.
        /// </summary>
        public int timeDelayInSeconds;

        [Header("Customize Local Notification")]
        public bool useCustomParams;
        public LocalNotificationSettings customParams;
    }

    [System.Serializable]
    public class LocalNotificationSettings
    {
        public bool isVibrationEnabled;

        [Tooltip("All icons and sound for local notifications should be saved in Plugins/Android/AN_Res/res/drawable and Plugins/Android/AN_Res/res/raw accordingly.")]
        public string soundName;

        [Tooltip("All icons and sound for local notifications should be saved in Plugins/Android/AN_Res/res/drawable and Plugins/Android/AN_Res/res/raw accordingly.")]
        public string iconName;
    }

    public class LocalNotificationManager : MonoBehaviour
    {

        //PUBLIC
        public static LocalNotificationManager SharedInstance
        {
            get { return _instance; }
        }

        //PRIVATE
    #region Private Variables
        [SerializeField]
        private Texture2D icon;

        [SerializeField]
        private List<LocalNotificationModel> localNotifiactions;

        private static LocalNotificationManager _instance;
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

        // Use this for initialization
        void Start()
        {
            Init();
        }
    #endregion


        public void AddLocalNotificationToScheduler(LocalNotificationModel notif)
        {
            localNotifiactions.Add(notif);
        }

        void Init()
        {

        }

        void OnApplicationPause(bool _isPaused)
        {
            // Resuming cancels everything still pending, so the next pause schedules a fresh set
            // rather than adding to the old one.
            if (_isPaused)
            {
                ScheduleNotifications();
            }
            else
            {
                AndroidNotificationManager.Instance.CancelAllLocalNotifications();
            }
        }

        void ScheduleNotifications()
        {
            for (int i = 0; i < localNotifiactions.Count; i++)
            {
                // Each notification gets a new ID from IdFactory, so scheduled notifications do
                // not replace one another.
                AndroidNotificationBuilder notif = new AndroidNotificationBuilder
                (SA.Common.Util.IdFactory.NextId,
                localNotifiactions[i].title,
                localNotifiactions[i].message, 
                localNotifiactions[i].timeDelayInSeconds);

                notif.ShowIfAppIsForeground(true);
                // When an icon texture is assigned, every notification uses it as its big picture.
                if (icon != null)
                {
                    notif.SetBigPicture(icon);
                }

                //Use Custom Params
                if (localNotifiactions[i].useCustomParams)
                {
                    // customParams is read only when useCustomParams is set.
                    notif.SetIconName(localNotifiactions[i].customParams.iconName);
                    notif.SetSoundName(localNotifiactions[i].customParams.soundName);
                    notif.SetVibration(localNotifiactions[i].customParams.isVibrationEnabled);
                }

                AndroidNotificationManager.Instance.ScheduleLocalNotification(notif);

            }

        }
    }
}
