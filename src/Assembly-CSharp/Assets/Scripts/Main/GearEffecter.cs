/*
 * Drives the play screen's presentation effects. On Start it shows the song title with the sheet
 * mode, adding "+" in PLUS mode, and widens a backing strip to fit the text. It also hides the
 * full-combo and new-record banners. Other code calls the On* methods to play the shake,
 * full-combo and new-record animations. OnGameOver fades the canvas group and the BGM volume to
 * zero together, then stops the music.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class GearEffecter : Singleton<GearEffecter>
{
    [SerializeField] private TMP_Text musicNameText;
    [SerializeField] private TMP_Text fullComboText;
    [SerializeField] private RectTransform musicNameBlind;
    [SerializeField] private Animation shakeAnim;
    [SerializeField] private Animation fullComboAnim;
    [SerializeField] private Animation newRecordAnim;

    [Header("Game Over")]
    [SerializeField] private AudioSource bgm;
    [SerializeField] private CanvasGroup group;

    private void Start()
    {
        MusicBundle selectedBundle = User.Instance.selectedBundle;
        string mode = selectedBundle.sheet.mode +
            (BundlePackage.closet.gameMode == GAMEMODE.PLUS ? "+" : string.Empty);
        musicNameText.text = $"{selectedBundle.info.title} ({mode})";
        // The strip keeps its height and takes the text's preferred width plus 30 units of
        // padding, so a longer title gives a wider strip.
        musicNameBlind.sizeDelta = new Vector2(musicNameText.preferredWidth + 30.0f,
            musicNameBlind.sizeDelta.y);

        fullComboAnim.gameObject.SetActive(false);
        newRecordAnim.gameObject.SetActive(false);
    }

    public void OnFullCombo()
    {
        fullComboAnim.gameObject.SetActive(true);
        // Reads the shared result data, so that data must already hold this play's counts. It
        // shows PERFECT PLAY only when the Perfect count equals the maximum combo; any other full
        // combo shows FULL COMBO.
        fullComboText.text = BundlePackage.resultData.maxCombo == BundlePackage.resultData.noteScore.perfect ?
            "PERFECT\nPLAY" : "FULL\nCOMBO";
        shakeAnim.Play();
        fullComboAnim.Play();
    }

    public void OnNewScore()
    {
        newRecordAnim.gameObject.SetActive(true);
        newRecordAnim.Play();
    }

    public void OnGameOver()
    {
        StartCoroutine(IEGameOver());
    }

    public void GearShake()
    {
        shakeAnim.Play();
    }

    IEnumerator IEGameOver()
    {
        float maxTime = 2.5f;
        float time = maxTime;
        while (true)
        {
            // Counts down from 2.5 s. Alpha and volume follow the remaining fraction, so 1.25 s
            // left gives 0.5 for both.
            time = Mathf.Clamp(time - Time.deltaTime, 0.0f, maxTime);
            float persent = time / maxTime;
            group.alpha = persent;
            bgm.volume = persent;

            if (time <= 0.0f)
            {
                break;
            }

            yield return null;
        }

        // Reached only after the countdown hits zero, so the music stops once the fade has
        // finished.
        Music.Instance.OnStopMusic();
    }
}
