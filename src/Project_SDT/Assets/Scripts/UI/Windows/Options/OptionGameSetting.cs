/*
 * An options button for one of three game settings: video display, gear position or end speed.
 * Arrow presses ask Setting to change the chosen value, and the button plays the slide sound and
 * refreshes its labels only when a change is reported. OnEnable refreshes the labels whenever the
 * button is shown.
 */
using UnityEngine;
using TMPro;

public class OptionGameSetting : UIButton {

    //Types ===============================================
    public enum GAME_SETTING {
        Video,
        GearPosition,
        EndFast
    }

    [Header("GameSetting")]
    [SerializeField]
    private GAME_SETTING type;

    [SerializeField]
    private TMP_Text[] settingTexts;

    protected void OnEnable() {
        UpdateSetting();
    }

    private void UpdateSetting() {
        // Stays empty if type matches none of the three cases.
        string display = string.Empty;

        switch(type) {
            case GAME_SETTING.Video:
                display = Setting.Instance.IsVideoShowing ? "켜기" : "끄기";
                break;
            case GAME_SETTING.GearPosition:
                // Gear position 0 gets one label and any other value gets the other, the same
                // split GearBox uses to place the gear.
                display = (Setting.Instance.GearPosition == 0) ? "좌측" : "중앙";
                break;
            case GAME_SETTING.EndFast:
                display = Setting.Instance.IsEndFast ? "빠르게" : "보통";
                break;
        }

        // Every text in settingTexts receives the same label.
        foreach(var text in settingTexts) {
            text.text = display;
        }
    }

    protected override UIButton OnArrowLeft() {
        // Left passes true and right passes false to the matching Setting change method.
        bool isChanged = false;

        switch(type) {
            case GAME_SETTING.Video:
                isChanged = Setting.Instance.ChangeVideoShowing(true);
                break;
            case GAME_SETTING.GearPosition:
                isChanged = Setting.Instance.ChangeGearPosition(true);
                break;
            case GAME_SETTING.EndFast:
                isChanged = Setting.Instance.ChangeEndFast(true);
                break;
        }

        // Without a reported change, neither the sound nor the label update happens.
        if(isChanged) {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);

            UpdateSetting();
        }

        return this;
    }

    protected override UIButton OnArrowRight() {
        bool isChanged = false;

        switch(type) {
            case GAME_SETTING.Video:
                isChanged = Setting.Instance.ChangeVideoShowing(false);
                break;
            case GAME_SETTING.GearPosition:
                isChanged = Setting.Instance.ChangeGearPosition(false);
                break;
            case GAME_SETTING.EndFast:
                isChanged = Setting.Instance.ChangeEndFast(false);
                break;
        }

        // Mirrors the left arrow, so only a real change makes a sound and updates the labels.
        if(isChanged) {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);

            UpdateSetting();
        }

        return this;
    }
}
