/*
 * Runs the result screen. Start hides the URL and submit panels, plays the selected bundle's
 * preview video and this object's AudioSource, and starts one coroutine that reveals the results
 * in a timed sequence. That sequence fills the nine score rows, shows each row's difference from
 * the old high score, flags new records, then shows rank and comment and calls
 * resultData.AutoClear. In story mode it then chains IEStoryClear (dialogue, an optional card
 * pick, a save) before IESubmit; otherwise it goes straight to IESubmit. IESubmit polls the
 * keyboard each frame until Return fades out and loads the next scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultManager : MonoBehaviour
{
    [Header("Data")]
    [SerializeField] private StoryTalker talkerPrefab;
    [SerializeField] private ResultData resultData;

    [Header("Result")]
    [SerializeField] private ResultMusicInfo resultMusicInfo;
    [SerializeField] private ResultRank rank;
    [SerializeField] private ResultCommant commant;

    [Header("Audio")]
    [SerializeField] private AudioSource submitAudio;

    [Header("Content")]
    [SerializeField] private GameObject urlPanel;
    [SerializeField] private GameObject submitPanel;
    /// <summary>
    /// Needs at least nine entries. Indices 0 to 8 are high combo, hit count, perfect, great, good,
    /// bad, miss, rate and score, in that order, in both the reveal pass and the difference pass.
    /// </summary>
    [SerializeField] private ResultScore[] scores;

    private UnityEngine.Video.VideoPlayer video;
    private AudioSource audio;

    private void Start()
    {
        // Both components come from this GameObject, so it must carry a VideoPlayer and an
        // AudioSource or the lines below throw.
        video = GetComponent<UnityEngine.Video.VideoPlayer>();
        audio = GetComponent<AudioSource>();

        urlPanel.SetActive(false);
        submitPanel.SetActive(false);
        video.url = User.Instance.selectedBundle.previewUrl;
        video.Play();
        audio.Play();
        StartCoroutine(IEResultProcess());
    }

    private IEnumerator IEResultProcess()
    {
        // The waits are created once and reused for every yield. filpSecond is the 0.1 s stagger
        // between score rows.
        WaitForSeconds filpSecond = new WaitForSeconds(0.1f);
        WaitForSeconds shortWait = new WaitForSeconds(0.35f);
        WaitForSeconds longWait = new WaitForSeconds(0.75f);

        yield return longWait;

        Fader.Instance.FadeIn();

        yield return shortWait;

        resultMusicInfo.Setup(User.Instance.selectedBundle);

        yield return shortWait;

        // The old high score is captured here. AutoClear is only called at the very end, after
        // every value has been shown.
        CompareScore oldHighScore = resultData.oldHighScore;
        CompareScore currentScore = resultData.ConvertCompare();

        // "#,##0" adds group separators for the current culture and drops decimals, e.g. 12345
        // becomes "12,345".
        scores[0].Setup(currentScore.noteScore.highCombo.ToString("#,##0"));

        yield return filpSecond;
        scores[1].Setup(currentScore.noteScore.hitCount.ToString("#,##0"));

        yield return filpSecond;
        scores[2].Setup(currentScore.noteScore.perfect.ToString("#,##0"));

        yield return filpSecond;
        scores[3].Setup(currentScore.noteScore.great.ToString("#,##0"));

        yield return filpSecond;
        scores[4].Setup(currentScore.noteScore.good.ToString("#,##0"));

        yield return filpSecond;
        scores[5].Setup(currentScore.noteScore.bad.ToString("#,##0"));

        yield return filpSecond;
        scores[6].Setup(currentScore.noteScore.miss.ToString("#,##0"));

        yield return filpSecond;
        // Rate uses two fixed decimals plus a percent sign, e.g. 98.456 becomes "98.46%".
        scores[7].Setup(currentScore.rate.ToString("F2") + "%");

        yield return filpSecond;
        scores[8].Setup(currentScore.score.ToString("#,##0"));

        yield return filpSecond;

        // The difference comes from CompareScore's minus operator. Below, its sign picks the arrow
        // and its absolute value is printed, so a miss difference of -3 shows a Minus sign with
        // "3".
        CompareScore compareScore = currentScore - oldHighScore;

        scores[0].ShowIncrese(Compare(compareScore.noteScore.highCombo), Mathf.Abs(compareScore.noteScore.highCombo).ToString("#,##0"));
        scores[1].ShowIncrese(Compare(compareScore.noteScore.hitCount), Mathf.Abs(compareScore.noteScore.hitCount).ToString("#,##0"));
        scores[2].ShowIncrese(Compare(compareScore.noteScore.perfect), Mathf.Abs(compareScore.noteScore.perfect).ToString("#,##0"));
        scores[3].ShowIncrese(Compare(compareScore.noteScore.great), Mathf.Abs(compareScore.noteScore.great).ToString("#,##0"));
        scores[4].ShowIncrese(Compare(compareScore.noteScore.good), Mathf.Abs(compareScore.noteScore.good).ToString("#,##0"));
        scores[5].ShowIncrese(Compare(compareScore.noteScore.bad), Mathf.Abs(compareScore.noteScore.bad).ToString("#,##0"));
        scores[6].ShowIncrese(Compare(compareScore.noteScore.miss), Mathf.Abs(compareScore.noteScore.miss).ToString("#,##0"));
        scores[7].ShowIncrese(Compare(compareScore.rate), Mathf.Abs(compareScore.rate).ToString("F2") + "%");
        scores[8].ShowIncrese(Compare(compareScore.score), Mathf.Abs(compareScore.score).ToString("#,##0"));

        yield return shortWait;

        // The NEW markers come from resultData's flags, not from the sign of the difference
        // computed above.
        if (resultData.isNewRate)
        {
            scores[7].ShowNew();
        }

        if (resultData.isNewScore)
        {
            scores[8].ShowNew();
        }

        yield return shortWait;

        rank.Show(resultData.rank);

        yield return longWait;

        commant.Show(resultData.rank);

        yield return shortWait;

        resultData.AutoClear();

        if (User.Instance.isStoryMode)
        {
            StartCoroutine(IEStoryClear());
        }
        else
        {
            StartCoroutine(IESubmit());
        }
    }

    /// <summary>
    /// Compares exactly against zero. For the float rate, any tiny nonzero difference therefore
    /// counts as Plus or Minus, never Equal.
    /// </summary>
    private NUMSIGN Compare(float value)
    {
        if (value == 0f)
        {
            return NUMSIGN.Equal;
        }
        else if (value < 0f)
        {
            return NUMSIGN.Minus;
        }
        else
        {
            return NUMSIGN.Plus;
        }
    }

    private IEnumerator IEStoryClear()
    {
        yield return new WaitForSeconds(1f);

        StoryTalker talker = Instantiate(talkerPrefab);
        bool isEndStory = false;

        // The story win is recorded before the dialogue is set up and played.
        BundlePackage.storyBundle.StoryWin();

        talker.SetupStory(false, false, () =>
        {
            isEndStory = true;
        });

        // One frame passes after instantiation before StartStory is called.
        yield return new WaitForEndOfFrame();

        talker.StartStory();

        // Waits until the SetupStory callback sets the flag at the end of the dialogue.
        while (!isEndStory)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.2f);

        bool isSelectCard = false;

        // The handler is subscribed before the SelectCard scene loads, so the flag is in place
        // whenever selection ends.
        CardSelector.onEndSelect += () =>
        {
            isSelectCard = true;
        };

        Destroy(talker.gameObject);

        // A card pick happens only while the story level is below 9 and the difficulty is below
        // Hell, e.g. level 9 or Hell difficulty skips straight to saving.
        if (BundlePackage.storyBundle.save.storyLevel < 9 && BundlePackage.storyBundle.save.difficult < STORY_DIFFICULT.Hell)
        {
            CardSelector.pickCount = 1;
            // pickCount is set first so the selector allows one card. The scene is loaded
            // additively, so this result scene stays loaded underneath.
            SceneManager.LoadSceneAsync("SelectCard", LoadSceneMode.Additive);

            while (!isSelectCard)
            {
                yield return null;
            }
        }

        if (User.Instance.isStoryMode)
        {
            BundlePackage.storyBundle.GetCurrentStage();
            BundlePackage.storyBundle.save.isBeforeFail = false;
            BundlePackage.storyBundle.save.musicState = MUSIC_STATE.Clear;
            BundlePackage.storyBundle.Save();
        }

        yield return new WaitForSeconds(0.2f);

        StartCoroutine(IESubmit());
    }

    private IEnumerator IESubmit()
    {
        urlPanel.SetActive(true);
        submitPanel.SetActive(true);

        // Polls once per frame. Keys are ignored while Windows.isShowing is true.
        while (true)
        {
            if (!Windows.isShowing)
            {
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    submitAudio.Play();
                    // The scene load runs in the fade-out callback, so the scene only changes
                    // after the fade. The break ends polling so Return cannot start a second fade.
                    Fader.Instance.FadeOut(() =>
                    {
                        if (User.Instance.isStoryMode)
                        {
                            SceneManager.LoadScene("StoryMain");
                        }
                        else
                        {
                            SceneManager.LoadScene("Main");
                        }

                    });
                    break;
                }
                // Tab opens the bundle's info URL, or shows a popup saying the video URL does not
                // exist when it is null or empty. Polling continues either way.
                if (Input.GetKeyDown(KeyCode.Tab) == true)
                {
                    string url = User.Instance.selectedBundle.info.url;
                    if (string.IsNullOrEmpty(url) == false)
                    {
                        Application.OpenURL(url);
                    }
                    else
                    {
                        Singleton<Popup>.Instance.Show("동영상 URL이 존재하지 않습니다.");
                    }
                }
            }
            yield return null;
        }
    }
}
