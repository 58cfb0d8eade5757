/*
 * Adds boss skill visuals to the card effect handler and keeps them in step with game pause.
 * BossEffect turns on the effect for a stage category. OnPuaseGame records which of three particle
 * systems were playing and pauses them, and OnUnpauseGame resumes only those, so an effect that
 * had already stopped is not restarted.
 */
using UnityEngine;

public class StorySE : CardSe
{
    [Header("Boss")]
    [SerializeField]
    private ParticleSystem ineFx;
    [SerializeField]
    private GameObject burgerFx;
    [SerializeField]
    private LilpaSkill lilpaSkill;
    [SerializeField]
    private JururuBlind jururuBlind;
    [SerializeField]
    private ParticleSystem goseguFx;
    [SerializeField]
    private ParticleSystem viichanFx;
    /// <summary>
    /// Snapshots taken at pause; they stay as they are until the next pause overwrites them.
    /// </summary>
    private bool isPlayingIneFx;
    private bool isPlayingGosegu;
    private bool isPlayingViichanFx;
    protected override void OnPuaseGame()
    {
        base.OnPuaseGame();
        isPlayingIneFx = ineFx.isPlaying;
        isPlayingGosegu = goseguFx.isPlaying;
        isPlayingViichanFx = viichanFx.isPlaying;
        if (isPlayingIneFx)
        {
            ineFx.Pause();
        }
        if (isPlayingGosegu)
        {
            goseguFx.Pause();
        }
        if (isPlayingViichanFx)
        {
            viichanFx.Pause();
        }
    }
    protected override void OnUnpauseGame()
    {
        base.OnUnpauseGame();
        if (isPlayingIneFx)
        {
            ineFx.Play();
        }
        if (isPlayingGosegu)
        {
            goseguFx.Play();
        }
        if (isPlayingViichanFx)
        {
            viichanFx.Play();
        }
    }
    /// <summary>
    /// Only the LILPA and JURURU effects use isOn to start or end; the others are switched on
    /// regardless of it. Categories without a case, such as ISEDOL or WAKGOOD, do nothing here.
    /// </summary>
    public override void BossEffect(STORY_CATEGORY member, bool isOn)
    {
        switch (member)
        {
            case STORY_CATEGORY.INE:
                IneEffect();
                break;
            case STORY_CATEGORY.JINGBURGER:
                BurgerEffect();
                break;
            case STORY_CATEGORY.LILPA:
                LilpaEffect(isOn);
                break;
            case STORY_CATEGORY.JURURU:
                JururuEffect(isOn);
                break;
            case STORY_CATEGORY.GOSEGU:
                GoseguEffect();
                break;
            case STORY_CATEGORY.VIICHAN:
                ViichanEffect();
                break;
        }
    }
    private void IneEffect()
    {
        // The object is activated before Play, since a particle system on an inactive object does
        // not play.
        ineFx.gameObject.SetActive(true);
        ineFx.Play();
        PlaySE("IneBoss");
    }
    private void BurgerEffect()
    {
        burgerFx.SetActive(true);
    }
    private void LilpaEffect(bool isOn)
    {
        // Activated in both cases, so the start or end call runs on an active object.
        lilpaSkill.gameObject.SetActive(true);
        if (isOn)
        {
            lilpaSkill.StartLilpa();
        }
        else
        {
            lilpaSkill.EndLilpa();
        }
    }
    private void JururuEffect(bool isOn)
    {
        jururuBlind.gameObject.SetActive(true);
        if (isOn)
        {
            jururuBlind.StartBlind();
        }
        else
        {
            jururuBlind.EndBlind();
        }
    }
    private void GoseguEffect()
    {
        goseguFx.gameObject.SetActive(true);
        goseguFx.Play();
    }
    private void ViichanEffect()
    {
        viichanFx.gameObject.SetActive(true);
        viichanFx.Play();
    }
}
