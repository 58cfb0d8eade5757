/*
 * An options button for either display mode or resolution, chosen by type. The left and right
 * arrows ask Setting to step the value, and only when Setting reports a change does the button
 * play the slide sound and rewrite every label. OnEnable refreshes the labels so they match
 * Setting whenever the button appears.
 */
using UnityEngine;
using TMPro;

public class OptionDisplay : UIButton {

    //Types ===============================================
    public enum DISPLAY_SETTING {
        Display,
        Resolution
    }

    [Header("DisplaySetting")]
    [SerializeField]
    private DISPLAY_SETTING type;

    [SerializeField]
    private TMP_Text[] displayTexts;

    protected void OnEnable() {
        UpdateDisplay();
    }

    private void UpdateDisplay() {
        string display = string.Empty;

        switch(type) {
            case DISPLAY_SETTING.Display: {
                    // Each of the two handled display modes maps to a fixed label; any other mode
                    // leaves the label empty.
                    switch(Setting.Instance.DisplayMode) {
                        case DISPLAY_MODE.FullScreen:
                            display = "전체 화면";
                            break;
                        case DISPLAY_MODE.Window:
                            display = "윈도우";
                            break;
                    }
                }
                break;

            case DISPLAY_SETTING.Resolution: {
                    var resolution = Setting.Instance.GetResolution();
                    // A 1920 by 1080 resolution reads 1920x1080.
                    display = string.Format("{0}x{1}", resolution.width, resolution.height);
                }
                break;
        }

        // Every text in displayTexts receives the same string.
        foreach(var text in displayTexts) {
            text.text = display;
        }
    }

    protected override UIButton OnArrowLeft() {
        // Left passes true and right passes false to the same Setting method for the current type.
        bool isChanged = false;

        switch(type) {
            case DISPLAY_SETTING.Display:
                isChanged = Setting.Instance.ChangeDisplayMode(true);
                break;
            case DISPLAY_SETTING.Resolution:
                isChanged = Setting.Instance.ChangeResolution(true);
                break;
        }

        // A false result from Setting leaves both the sound and the labels untouched.
        if(isChanged) {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            UpdateDisplay();
        }

        return this;
    }

    protected override UIButton OnArrowRight() {
        bool isChanged = false;

        switch(type) {
            case DISPLAY_SETTING.Display:
                isChanged = Setting.Instance.ChangeDisplayMode(false);
                break;
            case DISPLAY_SETTING.Resolution:
                isChanged = Setting.Instance.ChangeResolution(false);
                break;
        }

        // Same as the left arrow: the sound and refresh happen only after a reported change.
        if(isChanged) {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            UpdateDisplay();
        }

        return this;
    }
}
