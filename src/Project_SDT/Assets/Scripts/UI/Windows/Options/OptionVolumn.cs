/*
 * An options button for one of five volume channels, showing the level as a row of toggles. Arrow
 * presses step the stored level between 0 and 10, write it back through Setting and play a preview
 * sound. OnEnable writes back the current level so the toggles match Setting.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OptionVolumn : UIButton {

    public enum VOLUMN {
        Master,
        BGM,
        HIT,
        SE,
        Voice,
    }

    [Header("Volumn")]
    [SerializeField]
    private VOLUMN type;

    [SerializeField]
    private Toggle[] volumnToggles;

    [Header("Audio")]
    [SerializeField]
    private MenuWindow menuWindow;
    [SerializeField]
    private DirectWav source;
    [SerializeField]
    private AudioSource audioSource;

    protected void OnEnable() {
        // Writing the current value back is what brings the toggles in line with Setting.
        SetVolumn(GetVolumn());
    }

    private void SetVolumn(int value) {
        switch(type) {
            case VOLUMN.Master:
                Setting.Instance.VolumnMaster = value;
                break;
            case VOLUMN.BGM:
                Setting.Instance.VolumnBGM = value;
                break;
            case VOLUMN.HIT:
                Setting.Instance.VolumnHit = value;
                break;
            case VOLUMN.SE:
                Setting.Instance.VolumnSE = value;
                break;
            case VOLUMN.Voice:
                Setting.Instance.VolumnVoice = value;
                break;
        }

        // Level 7 turns on toggles 0 to 6 and turns the rest off.
        for(int i = 0; i < volumnToggles.Length; i++) {
            volumnToggles[i].isOn = (i < value);
        }
    }

    private int GetVolumn() {
        switch(type) {
            case VOLUMN.Master:
                return Setting.Instance.VolumnMaster;
            case VOLUMN.BGM:
                return Setting.Instance.VolumnBGM;
            case VOLUMN.HIT:
                return Setting.Instance.VolumnHit;
            case VOLUMN.SE:
                return Setting.Instance.VolumnSE;
            case VOLUMN.Voice:
                return Setting.Instance.VolumnVoice;
        }

        // A type outside the five cases counts as full volume.
        return 10;
    }

    protected override UIButton OnArrowLeft() {
        int volumn = GetVolumn();

        // At 0 nothing changes and no sound plays.
        if(0 < volumn) {
            volumn = Mathf.Clamp(volumn - 1, 0, 10);

            SetVolumn(volumn);

            // Preview source: the DirectWav if set, otherwise the AudioSource, otherwise the
            // shared slide sound.
            if(source != null) {
                source.Play();
            }
            else if(audioSource != null) {
                audioSource.Play();
            }
            else {
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            }
        }

        return this;
    }

    protected override UIButton OnArrowRight() {
        int volumn = GetVolumn();

        // At 10 nothing changes and no sound plays.
        if(volumn < 10) {
            volumn = Mathf.Clamp(volumn + 1, 0, 10);

            SetVolumn(volumn);

            // Uses the same preview order as the left arrow.
            if(source != null) {
                source.Play();
            }
            else if(audioSource != null) {
                audioSource.Play();
            }
            else {
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            }
        }

        return this;
    }
}
