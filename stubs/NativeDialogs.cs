// Stand-in for the rest of the native plug-in: local notifications (kept and printed, cancelling clears them),
// the share intent, the message box and the rate dialog (printed; the dialog stays open until the player
// answers it through Answer), and the iOS settings.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationBuilder
{
    public int Id;
    public string Title, Message, IconName, SoundName;
    public int Time;
    public bool ShowInForeground, Vibration;
    public Texture2D BigPicture;

    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        Id = id;
        Title = title;
        Message = message;
        Time = time;
    }

    public void ShowIfAppIsForeground(bool show)
    {
        ShowInForeground = show;
    }

    public void SetBigPicture(Texture2D picture)
    {
        BigPicture = picture;
    }

    public void SetIconName(string iconName)
    {
        IconName = iconName;
    }

    public void SetSoundName(string soundName)
    {
        SoundName = soundName;
    }

    public void SetVibration(bool vibration)
    {
        Vibration = vibration;
    }
}

public class AndroidNotificationManager
{
    static AndroidNotificationManager instance;

    public static AndroidNotificationManager Instance
    {
        get { return instance ?? (instance = new AndroidNotificationManager()); }
    }

    public List<AndroidNotificationBuilder> Scheduled = new List<AndroidNotificationBuilder>();

    public void ScheduleLocalNotification(AndroidNotificationBuilder n)
    {
        // This stub only records and logs the notification; the real manager hands it to Android,
        // which shows it later.
        Scheduled.Add(n);
        Debug.Log(string.Format("[notification] #{0} '{1}' '{2}' in {3} s (icon {4}, sound {5}, vibration {6}, picture {7})",
            n.Id, n.Title, n.Message, n.Time, n.IconName ?? "default", n.SoundName ?? "default", n.Vibration ? "on" : "off",
            n.BigPicture == null ? "none" : n.BigPicture.name));
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("[notification] " + Scheduled.Count + " cancelled");
        Scheduled.Clear();
    }
}

namespace SA.Common.Util
{
    public static class IdFactory
    {
        static int lastId;

        public static int NextId
        {
            get { return ++lastId; }
        }
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message)
    {
        // This stub only logs; the real share intent opens Android's share chooser.
        Debug.Log("[share] '" + caption + "' '" + message + "'");
    }

    public static void StartShareIntent(string caption, string message, Texture2D image)
    {
        Debug.Log("[share] '" + caption + "' '" + message + "' with image " + image.name);
    }
}

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("[message] " + title + " " + message);
        return new AndroidMessage();
    }
}

public enum AndroidDialogResult
{
    RATED,
    REMIND,
    DECLINED,
    CLOSED
}

public enum IOSDialogResult
{
    RATED,
    REMIND,
    DECLINED
}

public class AndroidRateUsPopUp
{
    /// <summary>The dialog on screen, until it is answered.</summary>
    public static AndroidRateUsPopUp Open { get; private set; }

    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        Debug.Log("[rate dialog] " + title + " " + message + " (" + url + ")");
        // No native dialog appears in this stub; it stays Open until Answer is called, where the
        // real one waits for the player's tap.
        Open = new AndroidRateUsPopUp();
        return Open;
    }

    public void Answer(AndroidDialogResult result)
    {
        Open = null;
        Debug.Log("[rate dialog] answered " + result);
        if (ActionComplete != null)
        {
            ActionComplete(result);
        }
    }
}

public class IOSNativeSettings
{
    static IOSNativeSettings instance;

    public static IOSNativeSettings Instance
    {
        get { return instance ?? (instance = new IOSNativeSettings()); }
    }

    public string AppleId;
}
