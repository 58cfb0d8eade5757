/*
 * Runs the story-mode stage select screen. On entry it settles progress from the last play, then
 * sets up and shows the next song and waits for the player to start it. Start drives this: it
 * loops over the saved progress, playing intro, invite and clear cutscenes through IEStory and
 * raising storyLevel after each cleared song. It stops once a song still has to be played and
 * hands off to StartMain. StartMain fills the screen in a fixed order (content, music, member,
 * preview), because the preview reads the playBundle that OnSetupMusic picks. The save object
 * fetched in Start is shared by every step, and each change in progress is written back through
 * BundlePackage.storyBundle.Save.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoryMain : MusicSelectRoot
{
    [Header("Data"), SerializeField]
    private StoryTalker talkerPrefab;
    [SerializeField]
    private StageFlower flowerPrefab;
    [SerializeField]
    private EndingCredit creditPrefab;
    [Header("Member"), SerializeField]
    private Sprite[] talkSprites;
    [SerializeField]
    private CanvasGroup memberGroup;
    [SerializeField]
    private Image talkPanelImage;
    [SerializeField]
    private Image charactorImage;
    [SerializeField]
    private TextAnimation talkAnim;
    [Header("Content"), SerializeField]
    private StoryLifePanel storyLife;
    [SerializeField]
    private TMP_Text stageText;
    [SerializeField]
    private CardPanel cardPanel;
    [Header("Tutorial"), SerializeField]
    private StoryTutorial mainTutorial;
    [SerializeField]
    private StoryTutorial bossTutorial;
    [Header("Toggles"), SerializeField]
    private GameObject[] waveImages;
    /// <summary>
    /// Progress record taken from the story bundle in Start; every other method reads it, so they
    /// must run after Start has set it.
    /// </summary>
    private StorySaveData save;
    /// <summary>
    /// Song chosen by OnSetupMusic; the preview, the difficulty offer and the Return key all use
    /// it.
    /// </summary>
    private PlayMusicBundle playBundle;
    /// <summary>
    /// Talk of the first story row, set by OnSetupMember and typed out once in StartMain.
    /// </summary>
    private string mainTalk;
    /// <summary>
    /// Plays the opening story only while storyLevel is below zero, then raises the level by one
    /// (e.g. from -1 to 0) so later visits skip it. StoryInvite runs before IEStory, whose talker
    /// loads its rows through GetStory in SetupStory.
    /// </summary>
    private IEnumerator CheckIntro()
    {
        if (save.storyLevel < 0)
        {
            BundlePackage.storyBundle.StoryInvite();
            yield return StartCoroutine(IEStory());
            save.isReadStory = false;
            save.storyLevel += 1;
            BundlePackage.storyBundle.Save();
        }
    }
    /// <summary>
    /// At the first wave of a stage, if its invite story has not been read, plays the flower
    /// animation and waits a second. It then shows the invite story and marks it read, so returning
    /// to this screen does not repeat it. Start clears isReadStory again each time a song is
    /// cleared.
    /// </summary>
    private IEnumerator CheckInvite()
    {
        if (BundlePackage.storyBundle.waveIndex == 0 && !save.isReadStory)
        {
            var flower = Instantiate(flowerPrefab);
            yield return flower.StartFlow();
            Destroy(flower.gameObject);
            yield return new WaitForSeconds(1);
            BundlePackage.storyBundle.StoryInvite();
            yield return StartCoroutine(IEStory());
            save.isReadStory = true;
            BundlePackage.storyBundle.Save();
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// Shows the currently selected story rows in a fresh talker, with music and the skip button
    /// on. It returns only after the talker reports the end (all rows read or Escape held) and the
    /// fade-out has completed; the talker is then destroyed.
    /// </summary>
    private IEnumerator IEStory()
    {
        var talker = Instantiate(talkerPrefab);
        bool isEndStory = false;
        talker.SetupStory(true, true, () =>
        {
            isEndStory = true;
        });
        Fader.Instance.FadeIn();
        yield return new WaitForSeconds(1);
        talker.StartStory();
        while (!isEndStory)
        {
            yield return null;
        }
        bool isEndFadeOut = false;
        Fader.Instance.FadeOut(() =>
        {
            isEndFadeOut = true;
        });
        while (!isEndFadeOut)
        {
            yield return null;
        }
        Destroy(talker.gameObject);
    }
    /// <summary>
    /// Each pass of the loop handles one cleared song. A boss clear (wave 2, level 9 or level 12)
    /// plays the clear story and loops again with the state set back to Challenge, so the next
    /// stage's intro and invite can play in the same visit. Any other clear raises the level and
    /// breaks out. A musicState other than Clear breaks out at once.
    /// </summary>
    private IEnumerator Start()
    {
        AudioManager.Instance.SwitchMute(true);
        optionHandler.gameObject.SetActive(false);
        sceneName = "StoryMain";
        save = BundlePackage.storyBundle.save;
        OnChangeSpeed(0f);
        while (true)
        {
            // Level 13 is reached only by clearing level 12; the save is closed out and the final
            // ending scene replaces this one.
            if (save.storyLevel == 13)
            {
                BundlePackage.storyBundle.save.musicState = MUSIC_STATE.Challenge;
                BundlePackage.storyBundle.save.isExistData = false;
                BundlePackage.storyBundle.Save();
                SceneManager.LoadScene("FinalEnd");
                yield break;
            }
            yield return StartCoroutine(CheckIntro());
            yield return StartCoroutine(CheckInvite());
            if (BundlePackage.storyBundle.save.musicState != MUSIC_STATE.Clear)
            {
                break;
            }
            bool isClearMember = false;
            // Tested before storyLevel is raised, so it refers to the stage that was just cleared.
            if (BundlePackage.storyBundle.waveIndex == 2 || BundlePackage.storyBundle.save.storyLevel == 9 || BundlePackage.storyBundle.save.storyLevel == 12)
            {
                yield return new WaitForSeconds(1);
                BundlePackage.storyBundle.StoryClear();
                yield return StartCoroutine(IEStory());
                yield return new WaitForSeconds(1);
                isClearMember = true;
            }
            // Removes the first entry equal to the cleared song, so OnSetupMusic picks among the
            // rest; if none matches, the list is unchanged.
            var currentStage = BundlePackage.storyBundle.GetCurrentStage();
            for (int i = 0; i < currentStage.readyList.Count; i++)
            {
                if (currentStage.readyList[i] == currentStage.currentMusicName)
                {
                    currentStage.readyList.RemoveAt(i);
                    break;
                }
            }
            save.isReadStory = false;
            save.storyLevel++;
            // Clearing level 9 lands here: levels 10 and 11 are passed over, and the hidden stage
            // at 12 starts with full hp and zero life, followed by the clear count and the ending
            // credits. Level 9 is also a boss level, so isClearMember is true and the loop runs
            // again.
            if (save.storyLevel == 10)
            {
                save.storyLevel = 12;
                save.hp = save.maxHp;
                save.life = 0;
                save.musicState = MUSIC_STATE.Challenge;
                BundlePackage.storyBundle.Save();
                BundlePackage.userRecord.storyClearCount++;
                BundlePackage.userRecord.Save();
                Fader.Instance.FadeIn();
                var credit = Instantiate(creditPrefab);
                yield return StartCoroutine(credit.StartCredit());
                yield return new WaitForSeconds(1.2f);
                Destroy(credit.gameObject);
            }
            if (!isClearMember)
            {
                break;
            }
            save.musicState = MUSIC_STATE.Challenge;
            BundlePackage.storyBundle.Save();
        }
        StartCoroutine(StartMain());
    }
    /// <summary>
    /// Builds the screen, then holds input behind the tutorial and an optional easier-difficulty
    /// question. IEUpdate starts only after these, so keys pressed during them cannot start a song.
    /// </summary>
    private IEnumerator StartMain()
    {
        OnSetupContent();
        OnSetupMusic();
        OnSetupMember();
        OnSetupPreview();
        // The state is reset to Challenge here even when Start broke out after a plain clear
        // without doing so.
        BundlePackage.storyBundle.save.musicState = MUSIC_STATE.Challenge;
        BundlePackage.storyBundle.Save();
        yield return new WaitForSeconds(0.25f);
        talkAnim.PlayText(mainTalk, null);
        yield return new WaitForSeconds(0.25f);
        optionHandler.gameObject.SetActive(true);
        Fader.Instance.FadeIn();
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(IETutorialAndPopup());
        yield return new WaitForSeconds(0.2f);
        // The offer is made only below Hard after a failure: at Normal when the song's mode is
        // MODE.Wakgood, and at Easy or lower when it is above MODE.Messi.
        if (save.difficult < STORY_DIFFICULT.Hard && save.isBeforeFail)
        {
            bool isDifficult = false;
            if (save.difficult == STORY_DIFFICULT.Normal && playBundle.sheet.mode == MODE.Wakgood)
            {
                isDifficult = true;
            }
            else if (save.difficult <= STORY_DIFFICULT.Easy && playBundle.sheet.mode > MODE.Messi)
            {
                isDifficult = true;
            }
            if (isDifficult)
            {
                bool isSelect = false;
                // Index 0 is the first button; playBundle is changed in place and its info
                // redrawn. Either answer ends the wait below.
                Popup.Instance.Show("<size=120%>알잘딱</size>\n난이도를 한 단계 내릴까요?", "킹아", "싫어", 
                index =>
                {
                    if (index == 0)
                    {
                        playBundle.ChangeMode(true);
                        SetupMusicInfo(playBundle);
                        SystemPopup.Instance.Show("난이도가 한 단계 내려갔습니다.");
                    }
                    isSelect = true;
                });
                while (!isSelect)
                {
                    yield return null;
                }
            }
        }
        // Audio muted at the top of Start is released only once the screen is ready.
        AudioManager.Instance.SwitchMute(false);
        StartCoroutine(IEUpdate());
    }
    /// <summary>
    /// Chooses the song for the current stage. The mode comes from a 13-entry table per difficulty
    /// indexed by storyLevel, so the level must be 0 to 12 and the difficulty one of the four
    /// cases, or diffs stays null. For example, Normal at level 3 gives MODE.Angel. Every song left
    /// in readyList is switched to that mode, and the one with the lowest sheet level after the
    /// change is picked. OrderBy is stable, so ties go to the earlier list entry.
    /// </summary>
    public void OnSetupMusic()
    {
        MODE[] diffs = null;
        switch (BundlePackage.storyBundle.save.difficult)
        {
            case STORY_DIFFICULT.Easy:
                diffs = new MODE[] 
                {
                    MODE.Messi, MODE.Messi, MODE.Messi, MODE.Messi, MODE.Messi,
                    MODE.Messi, MODE.Messi, MODE.Messi, MODE.Angel, MODE.Angel,
                    MODE.None, MODE.None, MODE.Minsu
                }; 
                break;
            case STORY_DIFFICULT.Normal:
                diffs = new MODE[]
                {
                    MODE.Messi, MODE.Messi, MODE.Messi, MODE.Angel, MODE.Angel,
                    MODE.Angel, MODE.Angel, MODE.Angel, MODE.Wakgood, MODE.Wakgood,
                    MODE.None, MODE.None, MODE.Minsu
                }; 
                break;
            case STORY_DIFFICULT.Hard:
                diffs = new MODE[]
                {
                    MODE.Angel, MODE.Angel, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood,
                    MODE.Wakgood, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood,
                    MODE.None, MODE.None, MODE.Minsu
                };
                break;
            case STORY_DIFFICULT.Hell:
                diffs = new MODE[]
                {
                    MODE.Wakgood, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood,
                    MODE.Wakgood, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood, MODE.Wakgood,
                    MODE.None, MODE.None, MODE.Minsu
                };
                break;
        }
        var mode = diffs[BundlePackage.storyBundle.save.storyLevel];
        var stage = BundlePackage.storyBundle.GetCurrentStage();
        // Deferred query: it is evaluated again by the OrderBy below. First throws when a listed
        // name has no bundle with that folder.
        var bundles = stage.readyList.Select(musicName =>BundlePackage.allBundles.Where(b => b.folder == musicName).First());
        foreach(var bundle in bundles)
        {
            bundle.ChangeMode(mode);
        }
        playBundle = bundles
            .OrderBy(bundle => bundle.sheet.level)
            .ToArray()[0];
        // Recorded so Start can remove this song from readyList once it is cleared.
        stage.currentMusicName = playBundle.folder;
        SetupMusicInfo(playBundle);
    }
    /// <summary>
    /// Selects the main-screen rows through StoryMain and shows them. A single row gets a fixed
    /// portrait and a talk panel chosen by the stage category; more rows are cycled by MemberLoop.
    /// </summary>
    private void OnSetupMember()
    {
        BundlePackage.storyBundle.StoryMain();
        var stories = BundlePackage.storyBundle.GetStory();
        var main = stories[0];
        mainTalk = main.talk;
        if (stories.Length <= 1)
        {
            charactorImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(main.sprite1);
            talkPanelImage.sprite = talkSprites[(int)BundlePackage.storyBundle.GetCurrentStage().category];
        }
        else
        {
            StartCoroutine(MemberLoop(stories));
        }
    }
    /// <summary>
    /// Shows row 0, then every three seconds fades the group out over half a second, swaps in the
    /// next row's portrait, talk panel and text, and fades back in. It wraps to row 0 after the
    /// last row and never ends on its own. The talk panel sprite is indexed by row position, so
    /// talkSprites needs at least as many entries as there are rows.
    /// </summary>
    private IEnumerator MemberLoop(StoryRow[] storyRows)
    {
        float fadeTime = 0.5f;
        // time is shared by both fades: it runs from fadeTime to 0 and back, so each pass starts
        // fully visible.
        float time = fadeTime;
        int index = 0;
        charactorImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(storyRows[index].sprite1);
        talkPanelImage.sprite = talkSprites[index];
        while (true)
        {
            index++;
            if (index >= storyRows.Length)
            {
                index = 0;
            }
            yield return new WaitForSeconds(3);
            while ((time = Mathf.Clamp(time - Time.deltaTime, 0, fadeTime)) > 0)
            {
                memberGroup.alpha = time / fadeTime;
                yield return null;
            }
            // Pinned to exact ends because each clamped loop exits without writing its last alpha.
            time = 0;
            memberGroup.alpha = 0;
            charactorImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(storyRows[index].sprite1);
            talkPanelImage.sprite = talkSprites[index];
            talkAnim.PlayText(storyRows[index].talk, null);
            while ((time = Mathf.Clamp(time + Time.deltaTime, 0, fadeTime)) < fadeTime)
            {
                memberGroup.alpha = time / fadeTime;
                yield return null;
            }
            memberGroup.alpha = 1;
        }
    }
    /// <summary>
    /// Resets the closet and fills the stage label and wave marker from the save. Levels below 9
    /// show "Level n+1" (level 4 shows Level 5) and use the bundle's waveIndex; level 9 shows Final
    /// with marker 3; any higher level shows Level ??? with marker 4. The difficulty adds a suffix,
    /// and Hell also sets the closet's game mode to PLUS.
    /// </summary>
    private void OnSetupContent()
    {
        BundlePackage.closet.Reset();
        string diff = string.Empty;
        switch (BundlePackage.storyBundle.save.difficult)
        {
            case STORY_DIFFICULT.Easy:
                diff = " (쉬움)";
                break;
            case STORY_DIFFICULT.Normal:
                diff = " (보통)";
                break;
            case STORY_DIFFICULT.Hard:
                diff = " (어려움)";
                break;
            case STORY_DIFFICULT.Hell:
                diff = " (악몽)";
                BundlePackage.closet.gameMode = GAMEMODE.PLUS;
                break;
        }
        int storyLevel = BundlePackage.storyBundle.save.storyLevel;
        int wave = 0;
        if(storyLevel < 9)
        {
            var member = MemberConvert.ToKorea(BundlePackage.storyBundle.GetCurrentStage().category);
            stageText.text = $"Level {storyLevel + 1} - {member}{diff}";
            wave = BundlePackage.storyBundle.waveIndex;
        }
        else if(storyLevel == 9)
        {
            var member = MemberConvert.ToKorea(BundlePackage.storyBundle.GetCurrentStage().category);
            stageText.text = $"Final - {member}{diff}";
            wave = 3;
        }
        else
        {
            stageText.text = $"Level ???{diff}";
            wave = 4;
        }
        // Exactly one marker ends up active, or none if wave is outside the array.
        for (int i = 0; i < waveImages.Length; i++)
        {
            waveImages[i].SetActive(i == wave);
        }
        storyLife.UpdateLifeState();
    }
    /// <summary>
    /// Starts preparing the chosen song's preview; when preparation completes, the fader fades in
    /// and the video plays.
    /// </summary>
    private void OnSetupPreview()
    {
        previewVideo.url = playBundle.previewUrl;
        previewVideo.Prepare();
        previewVideo.prepareCompleted += video =>
        {
            Fader.Instance.FadeIn();
            previewVideo.Play();
        };
    }
    /// <summary>
    /// Plays the first-wave tutorial or the wave-2 boss tutorial when IsTutorial reports it not
    /// done, and waits for it to finish plus 0.4 seconds. When no tutorial plays, boss stages (wave
    /// 2 or level 9) get a banner, and level 12 a hidden-boss banner, so a boss tutorial takes the
    /// banner's place.
    /// </summary>
    private IEnumerator IETutorialAndPopup()
    {
        StoryTutorial tutorial = null;
        if(BundlePackage.storyBundle.waveIndex == 0 && !TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.Story))
        {
            tutorial = mainTutorial;
        }
        else if(BundlePackage.storyBundle.waveIndex == 2 && !TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.Boss))
        {
            tutorial = bossTutorial;
        }
        if (tutorial != null)
        {
            bool isEndTutorial = false;
            tutorial.gameObject.SetActive(true);
            tutorial.OnStartTutorial(() =>
            {
                isEndTutorial = true;
            });
            while (!isEndTutorial)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.4f);
        }
        else if(BundlePackage.storyBundle.waveIndex == 2 || save.storyLevel == 9)
        {
            SystemPopup.Instance.Show("<size=150%>BOSS STAGE</size>");
        }
        else if (save.storyLevel == 12)
        {
            SystemPopup.Instance.Show("<size=150%>HIDDEN BOSS STAGE</size>");
        }
    }
    /// <summary>
    /// Polls keys each frame while no window is open and input is not locked. Holding Tab shows the
    /// card panel, 1 and 2 step the speed down and up, and Return starts the chosen song and ends
    /// the loop, after which the card panel is hidden.
    /// </summary>
    private IEnumerator IEUpdate()
    {
        while (true)
        {
            if (!Windows.isShowing && !isLockInput)
            {
                cardPanel.SwitchPanel(Input.GetKey(KeyCode.Tab));
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    OnChangeSpeed(-1);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    OnChangeSpeed(1);
                }
                else if (Input.GetKeyDown(KeyCode.Return))
                {
                    PlayMusic(playBundle);
                    break;
                }
            }
            yield return null;
        }
        cardPanel.SwitchPanel(false);
    }
}
