/*
 * Keeps session selection flags on a lazily created singleton and reads and writes three player
 * settings directly through PlayerPrefs; Check pulls the stored settings back into their allowed
 * ranges.
 */
using UnityEngine;

public class User : ScriptableObject
{
    static User instance = null;
    public static User Instance
    {
        get
        {
            if (instance == null)
            {
                // CreateInstance makes an in-memory asset; selectedBundle and the mode flags live
                // only on it and are never written to PlayerPrefs.
                instance = CreateInstance<User>();
            }
            return instance;
        }
    }

    public const float MIN_USER_SPEED = 1.0f;
    public const float MAX_USER_SPEED = 10.0f;
    private const float DEFAULT_USER_SPEED = 3.0f;

    private const int MAX_SYNC_MILLISEC = 500;
    private const int MAX_NOTE_SYNC_HEIGHT = 300;

    private const string KEY_USER_SPEED = "USER_SPEED";
    private const string KEY_SYNC_MILLISEC = "SYNC_MILLISEC";
    private const string KEY_NOTE_SYNC_HEIGHT = "NOTE_SYNC_HEIGHT";

    public PlayMusicBundle selectedBundle;
    public bool isStoryMode;
    public bool isMainRandomMode;
    public bool isEntryNormalMode;

    // 0.1 단위로 저장.
    public float UserSpeed
    {
        // The speed is stored as an int in tenths: setting 2.46 writes 25, which reads back as
        // 2.5. With no saved key, the default 3.0 is read as 30.
        get { return PlayerPrefs.GetInt(KEY_USER_SPEED, Mathf.RoundToInt(DEFAULT_USER_SPEED * 10)) * 0.1f; }
        set { PlayerPrefs.SetInt(KEY_USER_SPEED, Mathf.RoundToInt(value * 10)); }
    }

    public static int SyncMilliSec
    {
        get { return PlayerPrefs.GetInt(KEY_SYNC_MILLISEC, 0); }
        set { PlayerPrefs.SetInt(KEY_SYNC_MILLISEC, value); }
    }

    public static float NoteSyncHeight
    {
        get { return PlayerPrefs.GetInt(KEY_NOTE_SYNC_HEIGHT, 0); }
        // The getter returns the stored int, so only whole units survive: setting 12.6 saves 13.
        set { PlayerPrefs.SetInt(KEY_NOTE_SYNC_HEIGHT, Mathf.RoundToInt(value)); }
    }

    /// <summary>
    /// 저장된 값을 범위 안으로 되돌린다.
    /// </summary>
    public void Check()
    {
        UserSpeed = Mathf.Clamp(UserSpeed, MIN_USER_SPEED, MAX_USER_SPEED);
        // For example, a stored 800 becomes 500 and a stored -900 becomes -500.
        SyncMilliSec = Mathf.Clamp(SyncMilliSec, -MAX_SYNC_MILLISEC, MAX_SYNC_MILLISEC);
        NoteSyncHeight = Mathf.Clamp(NoteSyncHeight, -MAX_NOTE_SYNC_HEIGHT, MAX_NOTE_SYNC_HEIGHT);
    }
}
