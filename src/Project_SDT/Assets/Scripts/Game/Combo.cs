/*
 * Drives the in-game text for speed, combo, score and rate. After each combo update the combo
 * stays visible for 1.5 seconds, counted down by a per-frame coroutine that freezes while the game
 * is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ComboUI : Singleton<ComboUI> {

    [SerializeField]
    private Animation anim;

    [SerializeField]
    private TMP_Text speedText;

    [SerializeField]
    private TMP_Text comboTitle;
    [SerializeField]
    private TMP_Text comboText;
    [SerializeField]
    private TMP_Text scoreText;

    [SerializeField]
    private TMP_Text rateTitle;
    [SerializeField]
    private TMP_Text rateText;

    private const string RATE_FORMAT = "F2";

    private float showTime;

    private void Start() {
        // The rate labels appear only when a closet exists and its isShowRate flag is set.
        rateTitle.enabled = (BundlePackage.closet != null) && BundlePackage.closet.isShowRate;
        rateText.enabled = (BundlePackage.closet != null) && BundlePackage.closet.isShowRate;

        OnRate(0.0f);
        StartCoroutine(IEUpdate());
    }

    private IEnumerator IEUpdate() {
        while(true) {
            if(!Generator.isPauseGame) {
                // The countdown is clamped to 0..10, and reaching zero hides the combo labels.
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0.0f, 10.0f);
                comboTitle.enabled = (showTime > 0.0f);
                comboText.enabled = (showTime > 0.0f);
            }

            yield return null;
        }
    }

    public void OnSpeed(float speed) {
        speedText.text = "x" + speed.ToString("F1");
    }

    public void OnCombo(int combo) {
        comboTitle.enabled = (combo > 0);
        comboText.enabled = (combo > 0);

        comboText.text = combo.ToString();

        anim.Stop();
        anim.Play();

        // A zero combo hides the labels at once; any positive combo restarts the 1.5 second
        // window.
        showTime = combo > 0 ? 1.5f : 0.0f;
    }

    public void OnScore(int score) {
        scoreText.text = score.ToString();
    }

    public void OnRate(float rate) {
        // Two decimals, so 98.456 shows as 98.46%.
        rateText.text = rate.ToString(RATE_FORMAT) + "%";
    }
}
