/*
 * Runs story-mode note play on top of NoteGenerator. Awake picks the boss and start delay,
 * StartGenerator loads HP and per-difficulty damage from the story save, OnInitActiveCard
 * registers owned cards, and OnPlayGame starts boss skills and start-of-song cards. Boss skills
 * run as ActiveBoss coroutines paced by the pause-aware Wait, while LILPA and JURURU skills are
 * fired from Update at sample thresholds. CheckGameOver and OnEndJudgement write HP back to
 * storyBundle.save. A speed changed by GOSEGU is restored on clear, quit or destroy, and an owned
 * Wakcho card cancels a boss skill and is removed at clear.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryGenerator : NoteGenerator
{
    [Header("Story")]
    [SerializeField]
    private BossSkillActive bossSkill;
    [SerializeField]
    private Image bossStanding;

    /// <summary>
    /// OnPlayGame sets this for LILPA and JURURU, and Update re-arms it. ActiveBoss clears it, so
    /// Update fires only while a threshold is armed.
    /// </summary>
    private bool isReadyBossSkill;
    private STORY_CATEGORY boss;
    private bool isBossStage;
    /// <summary>
    /// Counts the threshold skills fired by Update. A value of 0 marks the first trigger, which
    /// re-arms at 65%.
    /// </summary>
    private int bossSkillCount;
    /// <summary>
    /// Sample position of the music at which Update fires the next LILPA or JURURU skill.
    /// </summary>
    private int bossActiveSample;
    /// <summary>
    /// User speed before GOSEGU changed it. The value -1 means it was never changed, so the restore
    /// checks do nothing.
    /// </summary>
    private float beforeUserSpeed = -1;
    /// <summary>
    /// Max HP taken away by the JINGBURGER skill. OnEndJudgement adds it back to hp.
    /// </summary>
    private int removedHp;

    /// <summary>
    /// Per-hit damage by difficulty, chosen in StartGenerator. WAKGOOD doubles it and the Tool card
    /// subtracts from it.
    /// </summary>
    private const int EASY_DAMAGE = 4;
    private const int NORMAL_DAMAGE = 7;
    private const int HARD_DAMAGE = 10;
    private const int HELL_DAMAGE = 15;

    protected void Awake()
    {
        base.Awake();
        // Registers this subclass as the shared NoteGenerator.Instance.
        NoteGenerator.Instance = this;
        SetBoss();
    }

    private void SetBoss()
    {
        // A boss stage is the third wave (waveIndex 2), or story level 9 or 12 on any wave.
        isBossStage = BundlePackage.storyBundle.waveIndex == 2 ||
                        BundlePackage.storyBundle.save.storyLevel == 9 || BundlePackage.storyBundle.save.storyLevel == 12;
        boss = BundlePackage.storyBundle.GetCurrentStage().category;
        // At level 9 the boss is random among categories 0 to 5 that no saved stage uses. If
        // stages hold 0, 2 and 4, it picks 1, 3 or 5.
        if (BundlePackage.storyBundle.save.storyLevel == 9)
        {
            var bossArray = Enumerable.Range(0, 6).ToArray().Except(
                        BundlePackage.storyBundle.save.stages.Select(s => (int)s.category)).ToArray();
            boss = (STORY_CATEGORY)bossArray[Random.Range(0, bossArray.Length)];
        }

        if (isBossStage)
        {
            // Every boss stage adds 0.5 s of start delay. Without Wakcho, more is added:
            // JINGBURGER totals 4.0 s, and INE, VIICHAN and GOSEGU total 3.0 s. LILPA and JURURU,
            // whose skills Update fires mid-song, stay at 0.5 s.
            startDelayTime += 0.5f;
            if (BundlePackage.storyBundle.GetHaveCard(CARD.Wakcho) == null)
            {
                switch (boss)
                {
                    case STORY_CATEGORY.LILPA:
                    case STORY_CATEGORY.JURURU:
                        break;
                    case STORY_CATEGORY.JINGBURGER: startDelayTime += 3.5f; break;
                    case STORY_CATEGORY.INE: 
                    case STORY_CATEGORY.VIICHAN: 
                        startDelayTime += 2.5f; 
                        break;
                    case STORY_CATEGORY.GOSEGU: 
                        startDelayTime += 2.5f; 
                        // GOSEGU also sets isLockChangeSpeed; its skill is the one that rewrites
                        // user.UserSpeed.
                        isLockChangeSpeed = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Overridden with an empty body, so no base SetMain logic runs for story play.
    /// </summary>
    protected override void SetMain()
    {
    }

    protected override void StartGenerator()
    {
        base.StartGenerator();

        // HP is read from the story save, so damage carries from stage to stage. CheckGameOver and
        // OnEndJudgement write it back.
        maxHp = BundlePackage.storyBundle.save.maxHp;
        hp = BundlePackage.storyBundle.save.hp;
        switch (BundlePackage.storyBundle.save.difficult)
        {
            case STORY_DIFFICULT.Easy:  
                damage = EASY_DAMAGE; 
                break;
            case STORY_DIFFICULT.Normal: 
                damage = NORMAL_DAMAGE; 
                break;
            case STORY_DIFFICULT.Hard: 
                damage = HARD_DAMAGE; 
                break;
            case STORY_DIFFICULT.Hell:
                damage = HELL_DAMAGE;
                break;
        }
        
        hpBar.UpdateHp(hp, maxHp);
    }

    protected override void OnInitActiveCard()
    {
        // The boss UI starts hidden. The standing image shows only on boss stages below level 9,
        // so levels 9 and 12 get the skill without it.
        bossSkill.gameObject.SetActive(false);
        bossStanding.enabled = false;
        if (isBossStage)
        {
            bossSkill.SetupBossSkill(boss);
            if (BundlePackage.storyBundle.save.storyLevel < 9)
            {
                bossStanding.sprite = BundlePackage.resourceBundle.GetMemberSprite(MemberConvert.ToKey(boss) + "01");
                bossStanding.enabled = true;
            }
        }

        if (isBossStage)
        {
            // Wakcho is registered only on boss stages, where ActiveBoss uses it to cancel the
            // skill.
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Wakcho));
        }

        // On a JINGBURGER boss stage without Wakcho, no other card is registered. IsExistCard then
        // stays false for them, and ActiveCard ignores them all song.
        if (!isBossStage || boss != STORY_CATEGORY.JINGBURGER || IsExistCard(CARD.Wakcho))
        {
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Break));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Tree));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Snail));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.TrueEye));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.FalseEye));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Penchi));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Tool));
            AddActiveCard(BundlePackage.storyBundle.GetHaveCard(CARD.Noobpro));
            // Noobpro also hands its level value to Judgement during setup.
            if (IsExistCard(CARD.Noobpro))
            {
                var card = BundlePackage.resourceBundle.GetCard(CARD.Noobpro, activeCards[CARD.Noobpro].level);
                Singleton<Judgement>.Instance.AddNoobProCard(CARD.Noobpro, card.Value);
            }
        }
    }

    protected override void OnPlayGame()
    {
        if (isBossStage)
        {
            // INE, JINGBURGER, GOSEGU and VIICHAN skills start at song start. LILPA and JURURU arm
            // Update to fire at 30% of maxSample. WAKGOOD only doubles damage, so 10 on Hard
            // becomes 20.
            switch (boss)
            {
                case STORY_CATEGORY.INE:
                case STORY_CATEGORY.JINGBURGER:
                case STORY_CATEGORY.GOSEGU:
                case STORY_CATEGORY.VIICHAN:
                    StartCoroutine(ActiveBoss(boss));
                    break;
                case STORY_CATEGORY.LILPA:
                case STORY_CATEGORY.JURURU:
                    isReadyBossSkill = true;
                    bossActiveSample = (int)(music.maxSample * 0.3f);
                    break;
                case STORY_CATEGORY.WAKGOOD:
                    damage *= 2;
                    break;
            }
        }

        if (IsExistCard(CARD.Tree))
        {
            // Tree sets the shield count to its card value, and each Tree activation spends one.
            shield = BundlePackage.resourceBundle.GetCard(CARD.Tree, activeCards[CARD.Tree].level).Value;
        }

        // These three apply once at start. ActiveCard returns at once for any card not registered.
        ActiveCard(CARD.TrueEye);
        ActiveCard(CARD.FalseEye);
        ActiveCard(CARD.Tool);
    }

    /// <summary>
    /// Looks up the card's value at its registered level and applies it. A missing card returns
    /// before the sound plays.
    /// </summary>
    public override void ActiveCard(CARD id)
    {
        if (!IsExistCard(id))
        {
            return;
        }

        var card = BundlePackage.resourceBundle.GetCard(id, activeCards[id].level);
        cardSe.PlaySE("ActiveCard");

        switch (id)
        {
            case CARD.Noobpro: 
                cardActivator.ActivateCard(activeCards[CARD.Noobpro]);
                break;
            case CARD.Snail:
                // The heal is a rounded percent of max HP. maxHp 120 with value 5 heals 6, clamped
                // so hp never passes maxHp.
                int addHp = Mathf.RoundToInt(maxHp * (card.Value * 0.01f));
                hp = Mathf.Clamp(hp + addHp, 0, maxHp);
                hpBar.UpdateHp(hp, maxHp);
                cardActivator.ActivateCard(activeCards[CARD.Snail]);
                cardSe.PlaySE("Recovery");
                break;
            case CARD.Tree:
                // Spends one shield charge and sets shieldTime to 5 seconds.
                shield--;
                shieldTime = 5.0f;
                cardActivator.ActivateCard(activeCards[CARD.Tree]);
                cardSe.ShieldEffect();
                cardSe.PlaySE("ShieldActive");
                break;
            case CARD.TrueEye:
                // TrueEye passes +value and FalseEye passes -value to the same judge-rate
                // adjustment that VIICHAN's skill calls with -30.
                Singleton<Judgement>.Instance.UpdateJudgeMillSecRate(+card.Value);
                cardActivator.ActivateCard(activeCards[CARD.TrueEye]);
                break;
            case CARD.FalseEye:
                Singleton<Judgement>.Instance.UpdateJudgeMillSecRate(-card.Value);
                cardActivator.ActivateCard(activeCards[CARD.FalseEye]);
                break;
            case CARD.Break:
                hp = maxHp;
                hpBar.UpdateHp(hp, maxHp);
                cardSe.BreakEffect();
                cardActivator.ActivateCard(activeCards[CARD.Break]);
                break;
            case CARD.Tool:
                // Lowers per-hit damage by the card value for the rest of the song.
                damage -= card.Value;
                cardActivator.ActivateCard(activeCards[CARD.Tool]);
                break;
            case CARD.Penchi:
                // Penchi heals the same way as Snail. OnEndJudgement uses it as a clear bonus.
                int addPoint = Mathf.RoundToInt(maxHp * (card.Value * 0.01f));
                hp = Mathf.Clamp(hp + addPoint, 0, maxHp);
                hpBar.UpdateHp(hp, maxHp);
                cardActivator.ActivateCard(activeCards[CARD.Penchi]);
                break;
            case CARD.Wakcho:
                cardActivator.ActivateCard(activeCards[CARD.Wakcho]);
                break;
            // These cards do nothing here beyond the sound played above.
            case CARD.Bmw:
            case CARD.Water:
            case CARD.Gomem:
            case CARD.Subscribe:
            case CARD.Pop:
            case CARD.Thief:
            case CARD.Drops:
            default:
                break;
        }
    }

    /// <summary>
    /// StartCoroutine runs this at once up to its first yield, so the flag is already cleared when
    /// Update re-arms it right after the call. With Wakcho, the skill UI plays and Wakcho activates
    /// instead of the boss effect. Every delay goes through Wait, so pausing stretches them.
    /// </summary>
    public IEnumerator ActiveBoss(STORY_CATEGORY boss)
    {
        isReadyBossSkill = false;
        if (boss != STORY_CATEGORY.WAKGOOD)
            yield return StartCoroutine(Wait(0.5f));

        bossSkill.gameObject.SetActive(true);
        bossSkill.ActiveSkill(IsExistCard(CARD.Wakcho));

        if (IsExistCard(CARD.Wakcho))
        {
            ActiveCard(CARD.Wakcho);
        }
        else
        {
            switch (boss)
            {
                case STORY_CATEGORY.INE:
                    yield return StartCoroutine(Wait(1.2f));
                    cardSe.BossEffect(STORY_CATEGORY.INE);
                    yield return StartCoroutine(Wait(0.1f));
                    Singleton<GearEffecter>.Instance.GearShake();
                    yield return StartCoroutine(Wait(0.1f));
                    // Halves HP, rounding up: 15 becomes 8 and 1 stays 1, so this skill cannot
                    // bring HP to 0.
                    hp = Mathf.CeilToInt(hp * 0.5f);
                    hpBar.UpdateHp(hp, maxHp);
                    StorySystemPopup.Instance.Show("현재 체력 절반 감소!!");
                    break;
                case STORY_CATEGORY.JINGBURGER:
                    yield return StartCoroutine(Wait(1.0f));
                    cardSe.BossEffect(STORY_CATEGORY.JINGBURGER);
                    yield return StartCoroutine(Wait(1.5f));
                    StorySystemPopup.Instance.Show("모든 스킬 효과 제거!!");
                    // The popup always shows, but HP is cut only when the Bmw card is owned.
                    if (BundlePackage.storyBundle.GetHaveCard(CARD.Bmw) == null)
                    {
                        break;
                    }

                    // removedHp is the max HP above the difficulty's base: maxHp 130 over base 100
                    // gives 30. It is capped at hp - 1 so at least 1 HP remains, and hp 20 gives
                    // removedHp 19 and hp 1.
                    switch (BundlePackage.storyBundle.save.difficult)
                    {
                        case STORY_DIFFICULT.Easy:
                            removedHp = maxHp - BundlePackage.storyBundle.MAXHP_EASY;
                            break;
                        case STORY_DIFFICULT.Normal:
                            removedHp = maxHp - BundlePackage.storyBundle.MAXHP_NORMAL;
                            break;
                        case STORY_DIFFICULT.Hard:
                            removedHp = maxHp - BundlePackage.storyBundle.MAXHP_HARD;
                            break;
                        case STORY_DIFFICULT.Hell:
                            removedHp = maxHp - BundlePackage.storyBundle.MAXHP_HELL;
                            break;
                    }
                    if (removedHp >= hp)
                    {
                        removedHp = hp - 1;
                    }
                    
                    hp = Mathf.Clamp(hp - removedHp, 1, 999);
                    hpBar.UpdateHp(hp, maxHp);
                    break;
                case STORY_CATEGORY.LILPA:
                    yield return StartCoroutine(Wait(0.7f));
                    cardSe.BossEffect(STORY_CATEGORY.LILPA, true);
                    yield return StartCoroutine(Wait(0.1f));
                    Singleton<GearEffecter>.Instance.GearShake();
                    yield return StartCoroutine(Wait(7.9f));
                    cardSe.BossEffect(STORY_CATEGORY.LILPA, false);
                    break;
                case STORY_CATEGORY.JURURU:
                    cardSe.BossEffect(STORY_CATEGORY.JURURU, true);
                    yield return StartCoroutine(Wait(8.0f));
                    cardSe.BossEffect(STORY_CATEGORY.JURURU, false);
                    break;
                case STORY_CATEGORY.GOSEGU:
                    // Keeps the old speed for the restore paths. Random.Range over ints 10 to 24,
                    // times 0.1, gives speeds from 1.0 to 2.4.
                    beforeUserSpeed = user.UserSpeed;
                    user.UserSpeed = Random.Range(10, 25) * 0.1f;
                    OnApplyChangeSpeed();
                    yield return StartCoroutine(Wait(0.7f));
                    cardSe.BossEffect(STORY_CATEGORY.GOSEGU);
                    yield return StartCoroutine(Wait(0.2f));
                    StorySystemPopup.Instance.Show("노트의 속도가 줄어든다!!");
                    break;
                case STORY_CATEGORY.VIICHAN:
                    // The -30 judge-rate change applies before the popup and is not undone in this
                    // class.
                    Singleton<Judgement>.Instance.UpdateJudgeMillSecRate(-30);
                    yield return StartCoroutine(Wait(0.7f));
                    cardSe.BossEffect(STORY_CATEGORY.VIICHAN);
                    yield return StartCoroutine(Wait(0.2f));
                    StorySystemPopup.Instance.Show("노트 판정 범위 30% 감소!!");
                    break;
                case STORY_CATEGORY.WAKGOOD:
                    // WAKGOOD only shows a popup here. It has no delay because the god-mode path
                    // in CheckGameOver starts it directly.
                    StorySystemPopup.Instance.Show("형은 신이야!!");
                    break;
            }
        }
    }

    /// <summary>
    /// A pause-aware delay that subtracts Time.deltaTime only on unpaused frames and yields every
    /// frame. A waitTime of 0 or less ends without yielding.
    /// </summary>
    public IEnumerator Wait(float waitTime)
    {
        while (waitTime > 0.0f)
        {
            if (!isPauseGame)
            {
                waitTime -= Time.deltaTime;
            }
            yield return null;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!music.isSetMusic || !music.isSetMusic || isPauseGame)
        {
            return;
        }

        // The first trigger fires at 30%: ActiveBoss clears the flag, then count 0 re-arms it at
        // 65%. The second trigger leaves it cleared, so LILPA and JURURU fire twice per song.
        if (isReadyBossSkill && music.currentSample >= bossActiveSample)
        {
            StartCoroutine(ActiveBoss(boss));
            if (bossSkillCount == 0)
            {
                bossActiveSample = (int)(music.maxSample * 0.65f);
                isReadyBossSkill = true;
            }
            bossSkillCount++;
        }
    }

    public override void OnNoteHit(Judgement.JUDGE judge, int combo)
    {
        if (isGameOver)
        {
            return;
        }

        // 회복
        if (combo > 0 && combo % 100 == 0 && hp < maxHp)
        {
            ActiveCard(CARD.Snail);
        }
    }

    protected override void CheckGameOver()
    {
        if (hp > 0)
        {
            // 생존
        }
        else
        {
            // 막캐의 생존모드
            if (BundlePackage.storyBundle.save.storyLevel == 12)
            {
                if (isGodMode)
                {
                    // 한 번만 실행
                    return;
                }
                else
                {
                    isGodMode = true;
                    if (IsExistCard(CARD.Wakcho))
                    {
                        activeCards.Remove(CARD.Wakcho);
                    }
                    StartCoroutine(ActiveBoss(STORY_CATEGORY.WAKGOOD));
                }
            }
            else
            {
                // Break has a value-percent chance: with value 25 it succeeds when Random.value *
                // 100 is under 25. It refills HP, so the check below passes.
                if (IsExistCard(CARD.Break))
                {
                    var card = BundlePackage.resourceBundle.GetCard(CARD.Break, activeCards[CARD.Break].level);
                    if (Random.value * 100.0f < card.Value)
                    {
                        ActiveCard(CARD.Break);
                    }
                }
                if (hp <= 0)
                {
                    // Saves hp as is, possibly negative, before OnGameOver.
                    BundlePackage.storyBundle.save.hp = hp;
                    OnGameOver();
                }
            }
        }
    }

    public override void OnEndJudgement()
    {
        // Runs once. It returns JINGBURGER's removed HP before the Penchi clear heal, then stores
        // HP in the save.
        if (isGameOver || isGameClear)
        {
            return;
        }
        isGameClear = true;
        hp += removedHp;
        if (hp < maxHp)
            ActiveCard(CARD.Penchi);

        BundlePackage.storyBundle.save.hp = hp;
        if (IsExistCard(CARD.Wakcho))
        {
            // A registered Wakcho is removed from owned cards whether or not a boss skill used it.
            BundlePackage.storyBundle.RemoveHaveCard(activeCards[CARD.Wakcho]);
        }

        if (beforeUserSpeed > 0)
        {
            User.Instance.UserSpeed = beforeUserSpeed;
        }
        StartCoroutine(IEWaitEndMusic());
    }

    private void OnApplicationQuit()
    {
        // Restores the speed on quit as well, so a GOSEGU change is undone even when the song
        // never clears.
        if (beforeUserSpeed > 0)
        {
            User.Instance.UserSpeed = beforeUserSpeed;
        }
    }

    private void OnDestroy()
    {
        // Restoring the speed on destroy covers leaving the scene before OnEndJudgement runs.
        if (beforeUserSpeed > 0)
        {
            User.Instance.UserSpeed = beforeUserSpeed;
        }
    }
}
