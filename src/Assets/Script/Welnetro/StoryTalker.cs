/*
 * Plays a cutscene of story rows from the story bundle. Each row sets the speaker name,
 * background, voice and up to two portraits, types its text and waits for a key. SetupStory must
 * come before StartStory because it loads the rows and captures the portrait positions. StartStory
 * then runs the row loop and, when allowed, a parallel hold-to-skip watcher. onEndTalk fires once,
 * either after the last row or when Escape has been held for a second.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryTalker : Singleton<StoryTalker>
{
    [Header("Background"), SerializeField]
    private Image backImage;
    [Header("Skip"), SerializeField]
    private GameObject skipButton;
    [SerializeField]
    private Image skipCircle;
    [Header("Text"), SerializeField]
    private TMP_Text nameText;
    [SerializeField]
    private TextAnimation textAnim;
    [SerializeField]
    private GameObject textPointer;
    [Header("Charactor"), SerializeField]
    private StoryCharactor leftCharactor;
    [SerializeField]
    private StoryCharactor rightCharactor;
    [Header("Audio"), SerializeField]
    private AudioSource audioBgm;
    [SerializeField]
    private AudioSource audioSe;
    [SerializeField]
    private AudioSource audioVoice;
    private StoryRow[] storyRows;
    private Vector3 leftPoint;
    /// <summary>
    /// Left position with x set to 0, used for a portrait that is alone on screen.
    /// </summary>
    private Vector3 alonePoint;
    private Vector3 rightPoint;
    private System.Action onEndTalk;
    private bool isTalking;
    private bool isShowSkip;
    /// <summary>
    /// Set by IESkip; once true, the row loop no longer accepts keys and does not fire onEndTalk
    /// itself.
    /// </summary>
    private bool isSkiped;
    public void SetupStory(bool isBGM, bool isShowSkip, System.Action onEndTalk)
    {
        this.onEndTalk = onEndTalk;
        audioBgm.volume = isBGM ? 1 : 0;
        storyRows = BundlePackage.storyBundle.GetStory();
        backImage.sprite = BundlePackage.resourceBundle.GetBackground(storyRows[0].bg);
        leftPoint = leftCharactor.transform.localPosition;
        rightPoint = rightCharactor.transform.localPosition;
        alonePoint = leftCharactor.transform.localPosition;
        alonePoint.x = 0;
        textPointer.SetActive(false);
        nameText.text = string.Empty;
        textAnim.gameObject.SetActive(false);
        // Both portraits start hidden until the first row sets them.
        leftCharactor.SetImage(null, false);
        rightCharactor.SetImage(null, false);
        skipButton.SetActive(false);
        this.isShowSkip = isShowSkip;
    }
    public void StartStory()
    {
        isTalking = true;
        StartCoroutine(IEStory());
        audioBgm.Play();
        if (isShowSkip)
        {
            StartCoroutine(IESkip());
        }
    }
    private IEnumerator IEStory()
    {
        foreach(var row in storyRows)
        {
            nameText.text = row.name;
            if (!string.IsNullOrEmpty(row.bg))
            {
                backImage.sprite = BundlePackage.resourceBundle.GetBackground(row.bg);
            }
            if (!string.IsNullOrEmpty(row.voice))
            {
                audioVoice.clip = BundlePackage.resourceBundle.GetVoice(row.voice);
                audioVoice.Play();
            }
            leftCharactor.SetImage(BundlePackage.resourceBundle.GetMemberSprite(row.sprite1), row.isLeft);
            rightCharactor.SetImage(BundlePackage.resourceBundle.GetMemberSprite(row.sprite2), row.isLeft);
            // Reads isActive after both SetImage calls, so a portrait moves to the centre when the
            // other side has no sprite in this row.
            leftCharactor.SetPoint(rightCharactor.isActive ? leftPoint : alonePoint);
            rightCharactor.SetPoint(leftCharactor.isActive ? rightPoint : alonePoint);
            bool isTexting = true;
            textPointer.SetActive(false);
            textAnim.gameObject.SetActive(true);
            textAnim.PlayText(row.talk, () =>
            {
                isTexting = false;
            });
            while (isTexting)
            {
                yield return null;
            }
            textPointer.SetActive(true);
            while (true)
            {
                // Escape is left to IESkip, so pressing it never advances a row.
                if (Input.anyKeyDown && !isSkiped && !Input.GetKeyDown(KeyCode.Escape))
                {
                    break;
                }
                yield return null;
            }
        }
        isTalking = false;
        if (!isSkiped)
        {
            onEndTalk?.Invoke();
        }
    }
    /// <summary>
    /// The skip button appears after half a second. Escape must be held for one full second while
    /// the circle fills, and releasing early resets it: held 0.6 seconds then released, the fill
    /// drops from 0.6 to 0.
    /// </summary>
    private IEnumerator IESkip()
    {
        skipCircle.fillAmount = 0;
        float pressTime = 0;
        float skipTime = 1f;
        yield return new WaitForSeconds(0.5f);
        skipButton.SetActive(true);
        // Ends on its own once the rows finish without a skip.
        while (isTalking)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                pressTime = Mathf.Clamp(pressTime + Time.deltaTime, 0, skipTime);
            }
            else
            {
                pressTime = 0;
            }
            skipCircle.fillAmount = pressTime / skipTime;
            if (pressTime >= skipTime)
            {
                isSkiped = true;
                onEndTalk?.Invoke();
                break;
            }
            yield return null;
        }
    }
}
