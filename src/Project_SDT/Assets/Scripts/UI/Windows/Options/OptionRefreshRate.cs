/*
 * An options button that shows the refresh rate, for example as 60 hz, and steps it with the arrow
 * keys.
 */
using UnityEngine;
using TMPro;

public class OptionRefreshRate : UIButton {

    [Header("Refresh Rate")]
    [SerializeField]
    private TMP_Text[] rateTexts;

    protected void OnEnable() {
        UpdateRate();
    }

    private void UpdateRate() {
        foreach(var text in rateTexts) {
            text.text = string.Format("{0} hz", Setting.Instance.GetRefreshRate());
        }
    }

    protected override UIButton OnArrowLeft() {
        // The sound and label refresh happen only when Setting reports that the rate changed; left
        // passes true and right passes false.
        if(Setting.Instance.ChangeRefreshRate(true)) {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);

            UpdateRate();
        }

        return this;
    }

    protected override UIButton OnArrowRight() {
        if(Setting.Instance.ChangeRefreshRate(false)) {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);

            UpdateRate();
        }

        return this;
    }
}
