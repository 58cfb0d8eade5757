/*
 * Runs one play session on top of Generator. It sets HP and damage for the sheet's mode, registers
 * equipped cards, hands the notes to Judgement, counts down the lead-in and then starts the music.
 * Judgement reports back through OnNoteHit, OnNoteMiss and OnEndJudgement, which change HP and
 * spend shields and card effects. Play ends either in OnGameOver or in the wait inside
 * IEWaitEndMusic before the Result scene loads. The option menu pauses through OnOpenOption and
 * resumes or leaves through OnCloseOption.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NoteGenerator : Generator
{
    [Header("Play")]
    [SerializeField] private GameObject videoImage;
    [SerializeField] protected ResultData result;
    [SerializeField] protected HpBar hpBar;
    [SerializeField] protected GameObject autoModePanel;
    [SerializeField] protected GameOver gameOver;

    [Header("Item")]
    [SerializeField] protected CardActivator cardActivator;
    [SerializeField] protected CardSe cardSe;

    protected bool isStartGame;
    protected bool isGameOver, isGameClear;
    protected int hp, maxHp, damage;
    private const float RESYNC_TIME = 9999f;
    private float resyncTime;
    protected bool isGodMode;

    /// <summary>
    /// Seconds of lead-in, copied to Music in StartGenerator and counted down to zero by IEPlayGame
    /// before the music starts.
    /// </summary>
    protected float startDelayTime = 2f;
    /// <summary>
    /// Seconds of miss immunity left after a shield is spent; Update counts it down.
    /// </summary>
    protected float shieldTime;
    protected int shield;
    /// <summary>
    /// Only cards registered here can be triggered by ActiveCard, keyed by card id.
    /// </summary>
    protected Dictionary<CARD, HaveCard> activeCards;

    public static NoteGenerator Instance { get; set; }

    public event Action onPauseGame, onUnpauseGame;

    protected new void Awake()
    {
        base.Awake();

        // Static handle assigned in Awake; a later instance replaces it.
        Instance = this;

        gameOver.gameObject.SetActive(false);
        autoModePanel.SetActive(false);

        activeCards = new Dictionary<CARD, HaveCard>();
    }

    void Start()
    {
        base.Start();

        SetMain();
    }

    protected virtual void SetMain()
    {
        autoModePanel.SetActive(BundlePackage.closet.gameMode == GAMEMODE.AUTO);

        Judgement.Instance.SwitchAutoPlay(BundlePackage.closet.gameMode == GAMEMODE.AUTO);
    }

    /// <summary>
    /// Order matters here: HP and cards are set before SetupGenerator builds the notes, and
    /// positions are forced before IEPlayGame hands those notes to Judgement.
    /// </summary>
    protected override void StartGenerator()
    {
        if (LoadingFader.Instance == null)
        {
            Fader.Instance.FadeIn();
        }
        else
        {
            LoadingFader.Instance.FadeOut();
        }

        videoImage.SetActive(false);

        music.startDelayTime = this.startDelayTime;

        MODE mode = user.selectedBundle.sheet.mode;
        // Without healing or cards, these values end the game on the 20th miss for Messi (400 /
        // 20), the 17th for Angel (825 / 50) and the 13th for Wakgood or Minsu (1000 / 80).
        switch (mode)
        {
            case MODE.Messi:
                hp = 400;
                maxHp = 400;
                damage = 20;
                break;
            case MODE.Angel:
                hp = 825;
                maxHp = 825;
                damage = 50;
                break;

            case MODE.Wakgood:
            case MODE.Minsu:
                hp = 1000;
                maxHp = 1000;
                damage = 80;
                break;
        }
        hpBar.UpdateHp(hp, maxHp);

        OnInitActiveCard();

        SetupGenerator(user.selectedBundle);

        SetPositionForce();
        StartCoroutine(IEPlayGame());
    }

    protected virtual void OnInitActiveCard()
    {
        // Cards apply only in equip mode. AddActiveCard skips null results from GetHaveCard, and
        // each id is added just once, since Dictionary.Add throws on a duplicate key.
        if (BundlePackage.closet.IsEquipMode(user.selectedBundle.sheet.mode))
        {
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Noobpro2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Snail2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Tree2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.TrueEye2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Bmw2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Tool2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Break2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Wakcho2));

            if (IsExistCard(CARD.Noobpro2))
            {
                Card card = BundlePackage.resourceBundle.GetCardEquip(CARD.Noobpro2);
                // Noobpro2 goes to Judgement here, before play starts, instead of through
                // ActiveCard.
                Judgement.Instance.AddNoobProCard(CARD.Noobpro2, card.Value);
            }
        }
    }

    protected void AddActiveCard(HaveCard card)
    {
        if (card != null)
        {
            this.activeCards.Add(card.id, card);
        }
    }

    protected bool IsExistCard(CARD id)
    {
        return this.activeCards.ContainsKey(id);
    }

    public virtual void ActiveCard(CARD id)
    {
        // An unregistered card does nothing, so callers can pass any id without checking first.
        if (!IsExistCard(id))
            return;

        var card = BundlePackage.resourceBundle.GetCardEquip(id);
        cardSe.PlaySE("ActiveCard");

        switch (id)
        {
            case CARD.Noobpro2:
                {
                    cardActivator.ActivateCard(activeCards[CARD.Noobpro2]);
                    break;
                }
            case CARD.Snail2:
                {
                    // Heals a percentage of max HP: maxHp 1000 with Value 10 heals 100, clamped to
                    // maxHp.
                    int recover = Mathf.RoundToInt(maxHp * card.Value * 0.01f);
                    hp = Mathf.Clamp(hp + recover, 0, maxHp);
                    hpBar.UpdateHp(hp, maxHp);

                    cardActivator.ActivateCard(activeCards[CARD.Snail2]);
                    cardSe.PlaySE("Recovery");
                    break;
                }
            case CARD.Tree2:
                {
                    // Spends one shield and grants 5 seconds during which OnNoteMiss deals no
                    // damage.
                    shield--;
                    shieldTime = 5;

                    cardActivator.ActivateCard(activeCards[CARD.Tree2]);
                    cardSe.ShieldEffect();
                    cardSe.PlaySE("ShieldActive");
                    break;
                }
            case CARD.TrueEye2:
                {
                    Judgement.Instance.UpdateJudgeMillSecRate(card.Value);

                    cardActivator.ActivateCard(activeCards[CARD.TrueEye2]);
                    break;
                }
            case CARD.Bmw2:
                {
                    // Raises both HP and max HP by a percentage of current HP: hp 1000 with Value
                    // 20 adds 200, giving 1200 / 1200.
                    int addHp = Mathf.RoundToInt(hp * card.Value * 0.01f);
                    hp += addHp;
                    maxHp += addHp;
                    hpBar.UpdateHp(hp, maxHp);

                    cardActivator.ActivateCard(activeCards[CARD.Bmw2]);
                    break;
                }
            case CARD.Tool2:
                {
                    // Cuts damage by a percentage: 80 with Value 25 becomes 60.
                    damage -= Mathf.RoundToInt(damage * card.Value * 0.01f);

                    cardActivator.ActivateCard(activeCards[CARD.Tool2]);
                    break;
                }
            case CARD.Break2:
                {
                    hp = maxHp;
                    hpBar.UpdateHp(hp, maxHp);

                    cardSe.BreakEffect();
                    cardActivator.ActivateCard(activeCards[CARD.Break2]);
                    break;
                }
            case CARD.Wakcho2:
                {
                    // While this flag is set, CheckGameOver skips OnGameOver.
                    isGodMode = true;

                    cardActivator.ActivateCard(activeCards[CARD.Wakcho2]);
                    break;
                }
        }
    }

    protected IEnumerator IEPlayGame()
    {
        // Two frames pass before the music is stopped at zero and noteList goes to Judgement.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        music.OnStopMusic();
        Judgement.Instance.SetupNote(noteList);

        yield return new WaitForSeconds(1f);

        OnPlayGame();

        // Time.deltaTime is not subtracted while paused, so the lead-in freezes. The clamp keeps
        // the value between 0 and the starting delay. Meanwhile Music.currentSec is negative,
        // which lets notes scroll in before the audio starts.
        while (music.startDelayTime > 0)
        {
            if (!isPauseGame)
            {
                music.startDelayTime
                    = Mathf.Clamp(music.startDelayTime - Time.deltaTime, 0, startDelayTime);
            }

            yield return null;
        }

        isStartGame = true;
        SetPositionForce();

        videoImage.SetActive(true);
        music.OnPlayMusic();
    }

    protected virtual void OnPlayGame()
    {
        // The shield count comes from the Tree2 card's Value. TrueEye2, Bmw2 and Tool2 take effect
        // once here, and ActiveCard ignores any of them that are not equipped.
        if (IsExistCard(CARD.Tree2))
        {
            shield = BundlePackage.resourceBundle.GetCardEquip(CARD.Tree2).Value;
        }

        ActiveCard(CARD.TrueEye2);
        ActiveCard(CARD.Bmw2);
        ActiveCard(CARD.Tool2);
    }

    protected virtual void Update()
    {
        if (!music.isSetMusic)
            return;

        
        if (isGameClear || isGameOver)
        {
            resyncTime = 0;
        }
        

        // Notes move smoothly only while the game runs. When paused or not yet started,
        // SetPositionForce snaps them every frame.
        if (!isPauseGame && isStartGame && resyncTime < RESYNC_TIME)
        {
            UpdateMove();
        }
        else
        {
            SetPositionForce();
            resyncTime = 0;
        }

        if (shieldTime > 0f)
        {
            shieldTime = Mathf.Clamp(shieldTime - Time.deltaTime, 0f, 99f);
        }

        // After a clear or game over, notes stop being shown and speed changes stop.
        if (!isGameOver && !isGameClear)
        {
            ShowingNote();
            ChangeSpeed();
        }
    }

    /// <summary>
    /// Counts hits toward the Snail2 heal; it resets only when the heal fires.
    /// </summary>
    private int hitCount = 0;

    public virtual void OnNoteHit(Judgement.JUDGE judge, int combo)
    {
        if (isGameOver)
        {
            return;
        }

        hitCount++;
        // Fires at 150 or more hits once HP is below max. With HP full the count keeps rising, and
        // the heal fires on the first hit after HP drops.
        if (hitCount >= 150 && hp < maxHp)
        {
            hitCount = 0;
            ActiveCard(CARD.Snail2);
            hpBar.UpdateHp(hp, maxHp);
        }

        // Each judge value below Good heals one point, capped at maxHp.
        if (hp < maxHp && judge < Judgement.JUDGE.Good)
        {
            hp = Mathf.Clamp(hp + 1, 0, maxHp);
            hpBar.UpdateHp(hp, maxHp);
        }
    }

    public void OnNoteMiss()
    {
        if (isGameOver)
        {
            return;
        }

        // During shieldTime a miss costs nothing. Otherwise a remaining shield absorbs it and
        // returns before CheckGameOver; damage is taken only when no shield is left.
        if (shieldTime <= 0)
        {
            if (shield > 0)
            {
                ActiveCard(CARD.Tree);
                ActiveCard(CARD.Tree2);
                return;
            }
            else
            {
                hp = Mathf.Clamp(hp - damage, 0, maxHp);
                hpBar.UpdateHp(hp, maxHp);
            }
        }

        CheckGameOver();
    }

    protected virtual void CheckGameOver()
    {
        if (hp <= 0)
        {
            // Break2 restores full HP with a chance of Value percent: with Value 30, Random.value
            // × 100 < 30 passes about 30% of the time.
            if (IsExistCard(CARD.Break2))
            {
                var card = BundlePackage.resourceBundle.GetCardEquip(CARD.Break2);
                if (UnityEngine.Random.value * 100 < card.Value)
                {
                    ActiveCard(CARD.Break2);
                }
            }
        }

        if (hp <= 0)
        {
            // Wakcho2 is tried after Break2 and fires once. HP stays at 0 afterwards, and later
            // misses keep it there without ending the game.
            if (!isGodMode && IsExistCard(CARD.Wakcho2))
            {
                ActiveCard(CARD.Wakcho2);
                isGodMode = true;
            }
        }

        if (!isGodMode && hp <= 0)
        {
            OnGameOver();
        }
    }

    protected void OnGameOver()
    {
        this.isGameOver = true;
        // Disables Judgement and locks the options menu, so no further hits, misses or pauses
        // arrive.
        Judgement.Instance.enabled = false;

        OptionHandler.SwitchLock(true);
        GearEffecter.Instance.OnGameOver();
        gameOver.gameObject.SetActive(true);
        gameOver.OnGameOver();
    }

    public virtual void OnEndJudgement()
    {
        // Runs once; after a game over or clear, later calls are ignored.
        if (isGameOver || isGameClear)
            return;

        this.isGameClear = true;

        StartCoroutine(IEWaitEndMusic());
    }

    protected IEnumerator IEWaitEndMusic()
    {
        OptionHandler.SwitchLock(true);

        bool isNewRecord = false;
        if (result.isFullCombo)
        {
            GearEffecter.Instance.OnFullCombo();
        }

        // Story mode records nothing here. Auto mode resets the result, and only normal play
        // outside equip mode can set a new record.
        if (!user.isStoryMode && BundlePackage.closet.gameMode == GAMEMODE.AUTO)
        {
            result.AutoClear();
        }

        if (!user.isStoryMode && BundlePackage.closet.gameMode != GAMEMODE.AUTO)
        {
            if (!BundlePackage.closet.IsEquipMode(user.selectedBundle.sheet.mode))
            {
                isNewRecord = BundlePackage.userRecord
                    .OnRecord(result, BundlePackage.closet.isPlusMode);

                if (isNewRecord)
                {
                    GearEffecter.Instance.OnNewScore();
                }
            }
        }

        if (BundlePackage.closet.IsEquipMode(user.selectedBundle.sheet.mode))
        {
            BundlePackage.userRecord.OnRecordEquip(BundlePackage.closet.isPlusMode);
        }

        // The wait is longer when the full combo or new record effect plays.
        float endWaitTime = (result.isFullCombo || isNewRecord) ? 2.1f : 1.5f;
        bool isEndFast = Setting.Instance.IsEndFast;

        while (true)
        {
            if (!music.isPlaying)
            {
                this.videoImage.gameObject.SetActive(false);
            }

            endWaitTime = Mathf.Clamp(endWaitTime - Time.deltaTime, 0f, 10f);

            // With IsEndFast only the timer is awaited; otherwise the music must also finish. In
            // both cases a pause holds the scene.
            if (isEndFast)
            {
                if (!isPauseGame && endWaitTime <= 0)
                {
                    break;
                }
            }
            else
            {
                if (!isPauseGame && !music.isPlaying && endWaitTime <= 0)
                {
                    break;
                }
            }

            yield return null;
        }

        Fader.Instance.FadeOut(() => { SceneManager.LoadScene("Result"); });
    }


    public void OnOpenOption()
    {
        isPauseGame = true;
        onPauseGame?.Invoke();

        if (isStartGame)
        {
            music.OnPauseMusic();
        }
    }

    public void OnCloseOption(string command)
    {
        switch (command)
        {
            case "retry":
                {
                    music.video.Pause();
                    this.videoImage.gameObject.SetActive(false);
                    Fader.Instance.FadeOut(() => { SceneManager.LoadScene("Game"); });
                    break;
                }
            case "goSelect":
                {
                    music.video.Pause();
                    Fader.Instance.FadeOut(() => { SceneManager.LoadScene("Main"); });
                    break;
                }
            case "goStory":
                {
                    music.video.Pause();
                    Fader.Instance.FadeOut(() => { SceneManager.LoadScene("StoryMain"); });
                    break;
                }
            case "goTitle":
                {
                    music.video.Pause();
                    Fader.Instance.FadeOut(() => { SceneManager.LoadScene("Title"); });
                    break;
                }
            case "goTitleStory":
                {
                    music.video.Pause();
                    // Leaving to the title from story mode costs one life but never goes below 1:
                    // life 3 becomes 2, and life 1 stays 1.
                    BundlePackage.storyBundle.save.life
                        = Mathf.Clamp(BundlePackage.storyBundle.save.life - 1, 1, 99);
                    BundlePackage.storyBundle.Save();
                    Fader.Instance.FadeOut(() => { SceneManager.LoadScene("Title"); });
                    break;
                }
            // "continue" and any unlisted command both resume after GameTimer's countdown,
            // restarting the music only if the lead-in had already ended.
            case "continue":
                {
                    GameTimer.Instance.StartTimer(
                    () =>
                    {
                        isPauseGame = false;
                        onUnpauseGame?.Invoke();

                        if (isStartGame)
                        {
                            music.OnPlayMusic();
                        }
                    });
                    break;
                }
            default:
                {
                    GameTimer.Instance.StartTimer(
                    () =>
                    {
                        isPauseGame = false;
                        onUnpauseGame?.Invoke();

                        if (isStartGame)
                        {
                            music.OnPlayMusic();
                        }
                    });
                    break;
                }
        }
    }
}
