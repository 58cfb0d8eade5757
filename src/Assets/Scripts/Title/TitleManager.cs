/*
 * Runs the title scene. Awake sends the game to the DataLoad scene when no bundles are loaded;
 * otherwise it clears mode flags and closet settings. Start is a coroutine that lays out the press
 * screen, locks Continue when there is no story save, and then either plays the fail tutorial or
 * reloads and resaves the story. OnStartTitle waits for that tutorial and a key press before
 * swapping the press screen for the menu. Each menu button records selectMenu, disables the menu
 * panels and fades out, and OnEndFadeOut then loads the scene for that choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using WJMAX.Version;
public class TitleManager : MonoBehaviour
{
    // Story
    [SerializeField] private StoryBundle storyBundle;
    [SerializeField] private UserRecordBundle userRecord;

    // Content
    [SerializeField] private TMP_Text versionText;
    [Header("Content")]
    [SerializeField] private GameObject pressObject;
    [SerializeField] private GameObject menuObject;
    [SerializeField] private MenuWindow menuPanel1;
    [SerializeField] private MenuWindow menuPanel2;
    [SerializeField] private MenuWindow menuPanel3;
    [SerializeField] private DevelopWindow developWindow;

    // Lock Button
    [Header("LockButton")]
    [SerializeField] private UIButton normalButton;
    [SerializeField] private UIButton continueButton;
    [SerializeField] private UIButton hardModeButon;

    [Header("Tutorial")]
    [SerializeField] private StoryTutorial failTutorial;

    // Private
    private bool isLockHard;
    /// <summary>
    /// True while the fail tutorial runs; IETitle polls it, so the menu cannot open before the
    /// tutorial ends.
    /// </summary>
    private bool isShowingTutorial;
    /// <summary>
    /// Set before each fade-out and read by OnEndFadeOut; Option has no case there because options
    /// open without a fade.
    /// </summary>
    private enum MENU { Story_New, Story_Delete, Continue, Normal, Option, Exit }
    private MENU selectMenu;
    /// <summary>
    /// Set only by PlayStoryNew from the button index, so 0 to 3 map to Easy through Hell, and
    /// passed to NewSaveFile.
    /// </summary>
    private STORY_DIFFICULT difficult;

    private void Awake()
    {
        // With no bundles loaded, the DataLoad scene is loaded instead, and the return skips the
        // resets below.
        if (BundlePackage.allBundles == null)
        {
            SceneManager.LoadScene("DataLoad");
            return;
        }
        // Every entry to the title resets these mode flags and the closet, whatever the previous
        // scene set.
        User.Instance.isMainRandomMode = false;
        User.Instance.isEntryNormalMode = false;
        BundlePackage.closet.Reset();
    }

    /// <summary>
    /// Declared as IEnumerator so Unity runs it as a coroutine, letting it wait frame by frame for
    /// the tutorial to end.
    /// </summary>
    private IEnumerator Start()
    {
        versionText.text = "v" + Application.version;
        pressObject.SetActive(true);
        menuObject.SetActive(false);

        menuPanel1.gameObject.SetActive(true);
        menuPanel2.gameObject.SetActive(false);
        menuPanel3.gameObject.SetActive(false);
        developWindow.gameObject.SetActive(false);

        User.Instance.selectedBundle = null;

        Singleton<Fader>.Instance.FadeIn();

        continueButton.SwitchLock(!storyBundle.save.isExistData);
        hardModeButon.SwitchLock(isLockHard);

        // TITLE_MAIN holds the menu entry to highlight first: OnEndFadeOut stores 0 after a story
        // start and 1 after Normal, and 1 is the default.
        menuPanel1.firstIndex = PlayerPrefs.GetInt("TITLE_MAIN", 1);
        menuPanel2.firstIndex = storyBundle.save.isExistData ? 1 : 0; // Content 가 존재하지 않으면 new로 시작

        // The fail tutorial is considered only for a save that exists, ended in Fail, and is below
        // story level 12; when that tutorial was already seen, neither the tutorial nor the Load
        // and Save below run.
        if (storyBundle.save.musicState == MUSIC_STATE.Fail && storyBundle.save.storyLevel < 12
            && storyBundle.save.isExistData)
        {
            if (!TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.Fail))
            {
                this.isShowingTutorial = true;
            }
        }
        else
        {
            storyBundle.Load();
            storyBundle.Save();
        }

        if (this.isShowingTutorial)
        {
            // The callback captures this local flag, and the loop below checks it once per frame
            // until the tutorial reports its end.
            bool isEndTutorial = false;
            this.failTutorial.gameObject.SetActive(true);
            this.failTutorial.OnStartTutorial(() =>
            {
                isEndTutorial = true;
            });

            while (!isEndTutorial)
            {
                yield return null;
            }

            this.isShowingTutorial = false;
        }
    }

    List<string> cheetKeyInput = new List<string>();

    /// <summary>
    /// Keeps the last five presses of W, J, M, A or X in cheetKeyInput; only one key counts per
    /// frame, checked in that order.
    /// </summary>
    private void Update()
    {
        if (!Input.anyKeyDown)
            return;

        var key = string.Empty;

        if (Input.GetKeyDown(KeyCode.W))
            key = "W";
        else if (Input.GetKeyDown(KeyCode.J))
            key = "J";
        else if (Input.GetKeyDown(KeyCode.M))
            key = "M";
        else if (Input.GetKeyDown(KeyCode.A))
            key = "A";
        else if (Input.GetKeyDown(KeyCode.X))
            key = "X";


        // Trimming runs on any key press, so once five are stored, even an unlisted key drops the
        // oldest entry without adding one.
        if (cheetKeyInput.Count >= 5)
        {
            cheetKeyInput.RemoveAt(0);
        }

        if(string.IsNullOrEmpty(key) == false)
            cheetKeyInput.Add(key);
    }

    public void OnStartTitle()
    {
        StartCoroutine(IETitle());
    }

    /// <summary>
    /// Order: the tutorial finishes, the frame ends, half a second passes, then no window is open
    /// and a key is held. Input.anyKey reads held keys, so a key still down after the delay passes
    /// at once.
    /// </summary>
    IEnumerator IETitle()
    {
        while (this.isShowingTutorial)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.5f);

        while (Windows.isShowing || !Input.anyKey)
        {
            yield return null;
        }
        AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);

        pressObject.SetActive(false);
        menuObject.SetActive(true);
    }

    /// <summary>
    /// Called by the Fader when the fade-out ends. Both story choices create a new save with the
    /// stored difficulty, so a confirmed delete is done by overwriting. Until the TimmingEntry
    /// tutorial is done, story and normal starts go to the Timming scene first, with beforeScene
    /// naming where to return.
    /// </summary>
    public void OnEndFadeOut()
    {
        switch (selectMenu)
        {
            case MENU.Story_New:
            case MENU.Story_Delete:

                storyBundle.NewSaveFile(difficult, true);
                User.Instance.isStoryMode = true;
                if (!TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.TimmingEntry))
                {
                    TimmingGuide.beforeScene = "StoryMain";
                    SceneManager.LoadScene("Timming");
                }
                else
                {
                    SceneManager.LoadScene("StoryMain");
                }

                PlayerPrefs.SetInt("TITLE_MAIN", 0);
                break;

            case MENU.Continue:
        
                User.Instance.isStoryMode = true;
                if (!TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.TimmingEntry))
                {
                    TimmingGuide.beforeScene = "StoryMain";
                    SceneManager.LoadScene("Timming");
                }
                else
                {
                    SceneManager.LoadScene("StoryMain");
                }
                PlayerPrefs.SetInt("TITLE_MAIN", 0);
                break;

            case MENU.Normal:
                User.Instance.isStoryMode = false;
                if (!TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.TimmingEntry))
                {
                    TimmingGuide.beforeScene = "Main";
                    SceneManager.LoadScene("Timming");
                }
                else
                {
                    SceneManager.LoadScene("Main");
                }
                PlayerPrefs.SetInt("TITLE_MAIN", 1);
                break;

            case MENU.Exit:
                Application.Quit();
                break;
        }
    }

    /// <summary>
    /// Toggles the MenuWindow components rather than their GameObjects, so the panels stay active
    /// while disabled.
    /// </summary>
    private void SwitchMenuPanel(bool isOn )
    {
        this.menuPanel1.enabled = isOn;
        this.menuPanel2.enabled = isOn;
        this.menuPanel3.enabled = isOn;
    }


    /// <summary>
    /// index is the difficulty button's position, cast to STORY_DIFFICULT. When a save exists,
    /// popup answer 0 starts the fade-out and any other answer re-enables the panels.
    /// </summary>
    public void PlayStoryNew(int index)
    {
        this.SwitchMenuPanel(false);

        if (storyBundle.save.isExistData)
        {
            // 경고창을 띄워 정말로 삭제 할 것인지 물어본다.
            Singleton<Popup>.Instance.Show("<size=40>경고</size>\n기존 플레이 데이터가 있습니다.\n삭제 후 새로 시작하시겠습니까?", "YES", "NO", (int _index) =>
            {
                if (_index == 0)
                {
                    selectMenu = MENU.Story_Delete;
                    difficult = (STORY_DIFFICULT) index;
                    Singleton<Fader>.Instance.FadeOut(OnEndFadeOut);
                }
                else
                {
                    SwitchMenuPanel(true);
                }
            });
        }
        else
        {
            selectMenu = MENU.Story_New;
            difficult = (STORY_DIFFICULT)index;
            Singleton<Fader>.Instance.FadeOut(OnEndFadeOut);
        }
    }

    /// <summary>
    /// With no save nothing happens and the panels stay enabled.
    /// </summary>
    public void PlayStoryContinue()
    {
        if (storyBundle.save.isExistData)
        {
            selectMenu = MENU.Continue;
            this.SwitchMenuPanel(false);
            Singleton<Fader>.Instance.FadeOut(OnEndFadeOut);
        }
    }

    public void PlayNormalMode()
    {
        selectMenu = MENU.Normal;

        this.SwitchMenuPanel(false);
        Singleton<Fader>.Instance.FadeOut(OnEndFadeOut);
    }

    public void OpenOption()
    {
        this.SwitchMenuPanel(false);
        Option.Show(Option.SCENE.Title, this.OnCloseOption);
    }

    /// <summary>
    /// The "timming" command asks before fading out to the Timming scene, with Title as the return
    /// target; declining, or any other command, re-enables the panels.
    /// </summary>
    void OnCloseOption(string command)
    {
        if (command == "timming")
        {
            Singleton<Popup>.Instance.Show("싱크 조절 룸으로 입장할까요?", "예", "아니오", (index) =>
            {
                if (index == 0)
                {
                    Singleton<Fader>.Instance.FadeOut(() => {
                        TimmingGuide.beforeScene = "Title";
                        SceneManager.LoadScene("Timming");
                    });
                }

                else
                {
                    SwitchMenuPanel(true);
                }
            });
        }
        else
        {
            this.SwitchMenuPanel(true);
        }
    }

    public void OpenCredit()
    {
        this.SwitchMenuPanel(false);
        this.developWindow.gameObject.SetActive(true);
    }

    public void OnCloseCredit()
    {
        this.SwitchMenuPanel(true);
    }

    public void ExitGame()
    {
        selectMenu = MENU.Exit;
        this.SwitchMenuPanel(false);
        Singleton<Fader>.Instance.FadeOut(OnEndFadeOut);
    }
}
