/*
 * Exercises Setting and User on a fresh GameFolder. A Mixer entry is added to Resources before
 * Setting.Instance is first used. The tests cover the refresh-rate and display-mode limits, key
 * rebinding stored in PlayerPrefs, and User.Check clamping values back into range.
 */
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Settings move within their range, are kept in PlayerPrefs, and a key takes the place of the one that had it.</summary>
public class SettingTests
{
    [Fact]
    public void RangesAreKeptAndARebindingSwapsWithTheKeyThatHadIt()
    {
        using var folder = new GameFolder();
        Resources.Add("Mixer", new AudioMixer());
        var setting = Setting.Instance;

        // Each call returns false once the refresh rate can move no further; 240 is the upper
        // limit and 60 the lower.
        while (setting.ChangeRefreshRate(false)) { }
        Assert.Equal(240, setting.GetRefreshRate());
        while (setting.ChangeRefreshRate(true)) { }
        Assert.Equal(60, setting.GetRefreshRate());

        Assert.Equal(DISPLAY_MODE.FullScreen, setting.DisplayMode);
        Assert.True(setting.ChangeDisplayMode(false));
        // Window is the last display mode, so a second step fails.
        Assert.False(setting.ChangeDisplayMode(false));
        Assert.Equal(DISPLAY_MODE.Window, setting.DisplayMode);
        Assert.False(Screen.fullScreen);

        setting.SetKey(KEY.Key4, 0, KeyCode.K, true);
        Assert.Equal((KeyCode.K, KeyCode.D), (setting.GetKey(KEY.Key4, 0, true), setting.GetKey(KEY.Key4, 3, true)));
        Assert.Equal(((int)KeyCode.K, (int)KeyCode.D), (PlayerPrefs.GetInt("KEY_4_0"), PlayerPrefs.GetInt("KEY_4_3")));
        // Putting D back on key 0 swaps the binding again.
        setting.SetKey(KEY.Key4, 0, KeyCode.D, true);
    }

    [Fact]
    public void UserValuesArePutBackInRange()
    {
        using var folder = new GameFolder();
        User.Instance.UserSpeed = 99f;
        User.SyncMilliSec = -9999;
        User.Instance.Check();
        // A speed of 99 is lowered to MAX_USER_SPEED, and a sync of -9999 is raised to -500.
        Assert.Equal((User.MAX_USER_SPEED, -500), (User.Instance.UserSpeed, User.SyncMilliSec));
    }
}
