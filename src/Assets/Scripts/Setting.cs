/*
 * Holds the player's options as a lazily created singleton that, on first access, reads each value
 * from PlayerPrefs, writes defaults back and applies them to the engine: frame rate, screen mode
 * and resolution, and audio mixer volumes. Most properties read PlayerPrefs on every access
 * instead of caching, so the stored value is the single source of truth, and their setters both
 * persist and apply. The Change methods step a setting one place left or right within a clamped
 * range and report whether anything changed. Key bindings for the Key4 and Key5 layouts are
 * InputKey objects, each of which carries the PlayerPrefs key it is saved under.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

/// <summary>
/// Pairs a main and a sub binding; in the layouts built by Setting, only slot 2 of Key5 has a real
/// sub binding, and every other sub is KeyCode.None with an empty prefs key.
/// </summary>
public class InputKey
{
    public Group main;
    public Group sub;

    /// <summary>
    /// A bound key together with the PlayerPrefs key it is saved under, so SetKey can persist a
    /// changed binding from the object alone.
    /// </summary>
    public class Group
    {
        public KeyCode key;
        public string prefsKey;

        public Group(KeyCode key, string prefsKey)
        {
            this.key = key;
            this.prefsKey = prefsKey;
        }
    }
}

public class Setting : ScriptableObject
{
    static Setting instance = null;
    public static Setting Instance
    {
        get
        {
            if (instance == null)
            {
                instance = CreateInstance<Setting>();

                // The stored value is an index into refreshRateValue, not a frame rate. Writing it
                // back means later reads with no default, in GetRefreshRate and ChangeRefreshRate,
                // find it.
                var refeshRate = (REFRESH_RATE)PlayerPrefs.GetInt(KEY_REFRESH_RATE, (int)REFRESH_RATE.RATE144);
                Application.targetFrameRate = instance.refreshRateValue[(int)refeshRate];
                PlayerPrefs.SetInt(KEY_REFRESH_RATE, (int)refeshRate);


                instance.noteKey4 = new InputKey[4];
                instance.noteKey5 = new InputKey[5];

                // Each binding falls back to its default key when nothing is stored. Only the main
                // bindings and the Key5 slot 2 sub binding are read from PlayerPrefs.
                instance.noteKey4[0] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_4_0, (int)KeyCode.D), KEY_INPUT_MAIN_4_0), sub = new InputKey.Group(KeyCode.None, string.Empty) };
                instance.noteKey4[1] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_4_1, (int)KeyCode.F), KEY_INPUT_MAIN_4_1), sub = new InputKey.Group(KeyCode.None, string.Empty) };
                instance.noteKey4[2] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_4_2, (int)KeyCode.J), KEY_INPUT_MAIN_4_2), sub = new InputKey.Group(KeyCode.None, string.Empty) };
                instance.noteKey4[3] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_4_3, (int)KeyCode.K), KEY_INPUT_MAIN_4_3), sub = new InputKey.Group(KeyCode.None, string.Empty) };


                instance.noteKey5[0] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_5_0, (int)KeyCode.S), KEY_INPUT_MAIN_5_0), sub = new InputKey.Group(KeyCode.None, string.Empty) };
                instance.noteKey5[1] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_5_1, (int)KeyCode.D), KEY_INPUT_MAIN_5_1), sub = new InputKey.Group(KeyCode.None, string.Empty) };
                instance.noteKey5[2] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_5_2, (int)KeyCode.V), KEY_INPUT_MAIN_5_2), sub = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_SUB_5_2, (int)KeyCode.N), KEY_INPUT_SUB_5_2) };
                instance.noteKey5[3] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_5_3, (int)KeyCode.K), KEY_INPUT_MAIN_5_3), sub = new InputKey.Group(KeyCode.None, string.Empty) };
                instance.noteKey5[4] = new InputKey { main = new InputKey.Group((KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_5_4, (int)KeyCode.L), KEY_INPUT_MAIN_5_4), sub = new InputKey.Group(KeyCode.None, string.Empty) };

                // The mixer must be loaded before the volume assignments below, because every
                // volume setter calls mixer.SetFloat.
                instance.mixer = Resources.Load<AudioMixer>("Mixer");
                // Assigning through the setters persists each value, including the default when
                // none was stored, and pushes it to the mixer. VolumnMaster runs SetDirectVolumn
                // before VolumnHit is assigned, so VolumnDirectHit is computed again two lines
                // later.
                instance.VolumnMaster = PlayerPrefs.GetInt(KEY_VOLUMN_MASTER, 3);
                instance.VolumnBGM = PlayerPrefs.GetInt(KEY_VOLUMN_BGM, 7);
                instance.VolumnHit = PlayerPrefs.GetInt(KEY_VOLUMN_HIT, 5);
                instance.VolumnSE = PlayerPrefs.GetInt(KEY_VOLUMN_SE, 6);
                instance.VolumnVoice = PlayerPrefs.GetInt(KEY_VOLUMN_VOICE, 9);

                // These go through the setters so the defaults get stored, because the getters
                // read PlayerPrefs with a default of 0.
                instance.IsVideoShowing = PlayerPrefs.GetInt(KEY_VIDEO_SHOWING, 1) == 1;
                instance.GearPosition = PlayerPrefs.GetInt(KEY_GEAR_POSITION, 0);
                instance.IsEndFast = PlayerPrefs.GetInt(KEY_END_FAST, 1) == 1;

                instance.DisplayMode = (DISPLAY_MODE)PlayerPrefs.GetInt(KEY_DISPLAY_MODE, 0);

                // Distinct drops exact duplicates. The inner loop then drops entries whose width
                // and height match one already kept, so resolutions that differ only in other
                // fields collapse to the first one met in reversed order.
                var allResolutions = Screen.resolutions.Distinct().Reverse().ToArray();
                var uniqueResolutions = new List<Resolution>();
                foreach (var resolution in allResolutions)
                {
                    bool isExist = false;
                    for (int i = 0; i < uniqueResolutions.Count; i++)
                    {
                        if (uniqueResolutions[i].width == resolution.width && uniqueResolutions[i].height == resolution.height)
                        {
                            isExist = true;
                            break;
                        }
                    }

                    if (!isExist)
                        uniqueResolutions.Add(resolution);
                }
                instance.resolutions = uniqueResolutions.ToArray();
                // The saved index is clamped into the list, so a stored 12 with 8 entries becomes
                // 7. It is then written back before the display mode is applied.
                instance.ResolutionIndex = Mathf.Clamp(PlayerPrefs.GetInt(KEY_RESOLUTION, 0), 0, instance.resolutions.Length - 1);
                instance.UpdateDisplayMode(instance.DisplayMode);
            }

            return instance;
        }
    }

    /// <summary>
    /// Indexed by the stored REFRESH_RATE value: index 0 is 60 and index 7 is 240.
    /// </summary>
    int[] refreshRateValue = new int[] { 60, 90, 120, 144, 165, 180, 200, 240 };
    private const string KEY_REFRESH_RATE = "REFRESH_RATE";
    /// <summary>
    /// Moves the stored index one place (left lowers it) within 0..REFRESH_RATE.COUNT-1 and applies
    /// it as Application.targetFrameRate. At an end it writes nothing and returns false, for
    /// example at index 0 moving left.
    /// </summary>
    public bool ChangeRefreshRate(bool isLeft)
    {
        int current = PlayerPrefs.GetInt(KEY_REFRESH_RATE);
        var refeshRate = (REFRESH_RATE)Mathf.Clamp(current + (isLeft ? -1 : 1), 0, (int)REFRESH_RATE.COUNT - 1);

        if (current != (int)refeshRate)
        {
            Application.targetFrameRate = refreshRateValue[(int)refeshRate];
            PlayerPrefs.SetInt(KEY_REFRESH_RATE, (int)refeshRate);
            return true;
        }
        return false;
    }
    public int GetRefreshRate() => refreshRateValue[PlayerPrefs.GetInt(KEY_REFRESH_RATE)];

    #region 게임 오버셋
    private const string KEY_INPUT_MAIN_4_0 = "KEY_4_0";
    private const string KEY_INPUT_MAIN_4_1 = "KEY_4_1";
    private const string KEY_INPUT_MAIN_4_2 = "KEY_4_2";
    private const string KEY_INPUT_MAIN_4_3 = "KEY_4_3";
    private InputKey[] noteKey4;

    private const string KEY_INPUT_MAIN_5_0 = "KEY_5_0";
    private const string KEY_INPUT_MAIN_5_1 = "KEY_5_1";
    private const string KEY_INPUT_MAIN_5_2 = "KEY_5_2";
    private const string KEY_INPUT_SUB_5_2 = "KEY_5_2_S";
    private const string KEY_INPUT_MAIN_5_3 = "KEY_5_3";
    private const string KEY_INPUT_MAIN_5_4 = "KEY_5_4";
    private InputKey[] noteKey5;

    /// <summary>
    /// Returns KeyCode.None for a layout other than Key4 or Key5. The sub binding is KeyCode.None
    /// for every slot except slot 2 of Key5.
    /// </summary>
    public KeyCode GetKey(KEY key, int index, bool isMain)
    {
        InputKey[] noteKeys = null;
        switch (key)
        {
            case KEY.Key4:
                noteKeys = noteKey4;
                break;
            case KEY.Key5:
                noteKeys = noteKey5;
                break;
        }

        if (noteKeys == null)
            return KeyCode.None;


        if (!isMain)
            return noteKeys[index].sub.key;
        return noteKeys[index].main.key;
    }

    /// <summary>
    /// Binds a slot and keeps keys unique within one layer (main or sub) by swapping: any other
    /// slot in that layer already using inputKey receives this slot's previous key, and both are
    /// saved. Example on Key4 bound D F J K: binding slot 0 to J gives J F D K.
    /// </summary>
    public void SetKey(KEY key, int index, KeyCode inputKey, bool isMain)
    {
        InputKey[] noteKeys = null;
        switch (key)
        {
            case KEY.Key4:
                noteKeys = noteKey4;
                break;
            case KEY.Key5:
                noteKeys = noteKey5;
                break;
        }

        // Taken before the loop so the old key is still there to hand to the slot being swapped.
        InputKey.Group selected = isMain ? noteKeys[index].main : noteKeys[index].sub;

        for (int i = 0; i < noteKeys.Length; i++)
        {
            if (i != index)
            {
                var temp = isMain ? noteKeys[i].main : noteKeys[i].sub;

                if (temp.key == inputKey)
                {
                    temp.key = selected.key;
                    PlayerPrefs.SetInt(temp.prefsKey, (int)temp.key);
                }
            }
        }

        selected.key = inputKey;
        PlayerPrefs.SetInt(selected.prefsKey, (int)selected.key);
    }
    #endregion

    #region 디스플레이
    private const string KEY_DISPLAY_MODE = "FULLSCREEN_MODE";
    public DISPLAY_MODE DisplayMode
    {
        get { return (DISPLAY_MODE)PlayerPrefs.GetInt(KEY_DISPLAY_MODE); }
        set { PlayerPrefs.SetInt(KEY_DISPLAY_MODE, (int)value); }
    }
    /// <summary>
    /// Steps the mode within 0..DISPLAY_MODE.Count-1, then saves and applies it only when the value
    /// actually moved.
    /// </summary>
    public bool ChangeDisplayMode(bool isLeft)
    {
        var current = DisplayMode;
        var display = (DISPLAY_MODE)Mathf.Clamp((int)current + (isLeft ? -1 : 1), 0, (int)DISPLAY_MODE.Count - 1);

        if (current != display)
        {
            DisplayMode = display;
            UpdateDisplayMode(display);

            return true;
        }
        return false;
    }
    /// <summary>
    /// Reapplies the saved resolution with the full-screen flag that matches the mode; any other
    /// mode value does nothing. It reads the static instance, which Instance assigns before its
    /// first call here.
    /// </summary>
    void UpdateDisplayMode(DISPLAY_MODE mode)
    {
        switch (mode)
        {
            case DISPLAY_MODE.FullScreen:
                var resolution = instance.GetResolution();
                Screen.SetResolution(resolution.width, resolution.height, true);
                break;
            case DISPLAY_MODE.Window:
                var windowResolution = instance.GetResolution();
                Screen.SetResolution(windowResolution.width, windowResolution.height, false);
                break;
        }
    }

    Resolution[] resolutions;
    private const string KEY_RESOLUTION = "RESOLUTION";
    public int ResolutionIndex
    {
        get { return PlayerPrefs.GetInt(KEY_RESOLUTION, 0); }
        set { PlayerPrefs.SetInt(KEY_RESOLUTION, value); }
    }
    /// <summary>
    /// Moves to the neighbouring entry of the deduplicated list and applies it with the current
    /// full-screen choice.
    /// </summary>
    public bool ChangeResolution(bool isLeft)
    {
        var current = ResolutionIndex;
        var next = Mathf.Clamp(current + (isLeft ? -1 : 1), 0, resolutions.Length - 1);

        if (current != next)
        {
            ResolutionIndex = next;
            var resolution = resolutions[next];
            Screen.SetResolution(resolution.width, resolution.height, DisplayMode == DISPLAY_MODE.FullScreen);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Relies on ResolutionIndex being within resolutions, which Instance ensures by clamping it at
    /// startup.
    /// </summary>
    public Resolution GetResolution() => resolutions[ResolutionIndex];
    #endregion

    #region 게임 온셋
    private const string KEY_VIDEO_SHOWING = "VIDEO_SHOWING";
    /// <summary>
    /// The private setters mean only Instance and the Change methods below write these options.
    /// </summary>
    public bool IsVideoShowing
    {
        get { return PlayerPrefs.GetInt(KEY_VIDEO_SHOWING) == 1; }
        private set { PlayerPrefs.SetInt(KEY_VIDEO_SHOWING, value ? 1 : 0); }
    }
    private const string KEY_GEAR_POSITION = "GEAR_POSITION";
    public int GearPosition
    {
        get { return PlayerPrefs.GetInt(KEY_GEAR_POSITION); }
        private set { PlayerPrefs.SetInt(KEY_GEAR_POSITION, value); }
    }
    private const string KEY_END_FAST = "END_FAST";
    public bool IsEndFast
    {
        get { return PlayerPrefs.GetInt(KEY_END_FAST) == 1; }
        private set { PlayerPrefs.SetInt(KEY_END_FAST, value ? 1 : 0); }
    }

    /// <summary>
    /// These three options have two values: the stored int is clamped to 0..1, so right gives 1 and
    /// left gives 0. Repeating the same direction returns false without writing.
    /// </summary>
    public bool ChangeVideoShowing(bool isLeft)
    {
        var current = PlayerPrefs.GetInt(KEY_VIDEO_SHOWING);
        var next = Mathf.Clamp(current + (isLeft ? -1 : 1), 0, 1);

        if (current != next)
        {
            IsVideoShowing = next == 1;
            return true;
        }
        return false;
    }
    public bool ChangeGearPosition(bool isLeft)
    {
        var current = PlayerPrefs.GetInt(KEY_GEAR_POSITION);
        var next = Mathf.Clamp(current + (isLeft ? -1 : 1), 0, 1);

        if (current != next)
        {
            GearPosition = next;
            return true;
        }
        return false;
    }
    public bool ChangeEndFast(bool isLeft)
    {
        var current = PlayerPrefs.GetInt(KEY_END_FAST);
        var next = Mathf.Clamp(current + (isLeft ? -1 : 1), 0, 1);

        if (current != next)
        {
            IsEndFast = next == 1;
            return true;
        }
        return false;
    }
    #endregion

    #region 볼륨
    private const string KEY_VOLUMN_MASTER = "VOLUMN_MASTER";
    private const string KEY_VOLUMN_BGM = "VOLUMN_BGM";
    private const string KEY_VOLUMN_HIT = "VOLUMN_HIT";
    private const string KEY_VOLUMN_SE = "VOLUMN_SE";
    private const string KEY_VOLUMN_VOICE = "VOLUMN_VOICE";
    AudioMixer mixer = null;
    /// <summary>
    /// The Master and Hit setters also refresh VolumnDirectHit; the other channels only drive their
    /// own mixer parameter.
    /// </summary>
    public int VolumnMaster
    {
        get { return PlayerPrefs.GetInt(KEY_VOLUMN_MASTER); }
        set
        {
            mixer.SetFloat("Master", LogVolumn(value));
            PlayerPrefs.SetInt(KEY_VOLUMN_MASTER, value);

            SetDirectVolumn();
        }
    }
    public int VolumnBGM
    {
        get { return PlayerPrefs.GetInt(KEY_VOLUMN_BGM); }
        set
        {
            mixer.SetFloat("BGM", LogVolumn(value));
            PlayerPrefs.SetInt(KEY_VOLUMN_BGM, value);
        }
    }
    public int VolumnHit
    {
        get { return PlayerPrefs.GetInt(KEY_VOLUMN_HIT); }
        set
        {
            mixer.SetFloat("HIT", LogVolumn(value));
            PlayerPrefs.SetInt(KEY_VOLUMN_HIT, value);

            SetDirectVolumn();
        }
    }
    public int VolumnSE
    {
        get { return PlayerPrefs.GetInt(KEY_VOLUMN_SE); }
        set
        {
            mixer.SetFloat("SE", LogVolumn(value));
            PlayerPrefs.SetInt(KEY_VOLUMN_SE, value);
        }
    }
    public int VolumnVoice
    {
        get { return PlayerPrefs.GetInt(KEY_VOLUMN_VOICE); }
        set
        {
            mixer.SetFloat("Voice", LogVolumn(value));
            PlayerPrefs.SetInt(KEY_VOLUMN_VOICE, value);
        }
    }
    /// <summary>
    /// Turns a volume step into decibels as 20·log10(value/10): 10 gives 0 dB, 5 about -6 dB and 1
    /// gives -20 dB. Zero or below gives -80 dB. Nothing limits the top, so 20 would give about +6
    /// dB.
    /// </summary>
    float LogVolumn(int value)
    {
        float valume = 0;
        if (value <= 0)
            valume = -80;
        else
            valume = Mathf.Log10(value * 0.1f) * 20;

        return valume;
    }
    /// <summary>
    /// Combines master and hit as linear fractions scaled by 0.7. With master 3 and hit 5 the
    /// result is 0.3 × 0.5 × 0.7 = 0.105.
    /// </summary>
    private void SetDirectVolumn()
    {
        var m = VolumnMaster * 0.1f;
        var h = VolumnHit * 0.1f;
        VolumnDirectHit = m * h * 0.7f;
    }

    /// <summary>
    /// Muting passes -80, which LogVolumn maps to -80 dB; unmuting restores the saved master level.
    /// The stored master value is left unchanged either way.
    /// </summary>
    public void SwitchMute(bool isMute)
    {
        mixer.SetFloat("Master", LogVolumn(isMute ? -80 : VolumnMaster));
    }
    /// <summary>
    /// Not persisted; it is recomputed whenever the master or hit volume is set.
    /// </summary>
    public float VolumnDirectHit { get; private set; }
    #endregion

    /// <summary>
    /// Re-applies the saved display mode and resolution on demand.
    /// </summary>
    public void Check()
    {
        UpdateDisplayMode(instance.DisplayMode);
    }
}
