/*
 * Plays the boss skill cutscene. SetupBossSkill loads the boss sprite, background and voice by
 * name; ActiveSkill plays the voice and one of two animation clips; OnJammer swaps the voice for
 * the jammer sound and particles. Pause events from NoteGenerator set both clip speeds to 0 and
 * pause whichever voices were playing, and unpause sets speed 1 and plays those voices again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossSkillActive : MonoBehaviour
{
    [SerializeField] private Image bossImage;
    [SerializeField] private Image bossRoomImage;
    [SerializeField] private AudioSource memberVoice;
    [SerializeField] private AudioSource jammerVoice;
    [SerializeField] private ParticleSystem jammerFx;
    [SerializeField] private Animation anim;

    private bool isPlayingBossVoice;
    private bool isPlayingJammerVoice;

    private void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPuaseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPuaseGame()
    {
        anim["BossSkillActive"].speed = 0f;
        anim["BossSkillJammer"].speed = 0f;

        // Records which sources were playing, so unpause restarts only those.
        isPlayingBossVoice = memberVoice.isPlaying;
        isPlayingJammerVoice = jammerVoice.isPlaying;

        if (isPlayingBossVoice)
        {
            memberVoice.Pause();
        }

        if (isPlayingJammerVoice)
        {
            jammerVoice.Pause();
        }
    }

    private void OnUnpauseGame()
    {
        anim["BossSkillActive"].speed = 1f;
        anim["BossSkillJammer"].speed = 1f;

        if (isPlayingBossVoice)
        {
            memberVoice.Play();
        }

        if (isPlayingJammerVoice)
        {
            jammerVoice.Play();
        }
    }

    public void SetupBossSkill(STORY_CATEGORY boss)
    {
        // At story level 12, the fixed key 'p' and background 1 replace the boss's own key.
        // Otherwise the background index is (int)boss + 2, e.g. a boss value of 3 gives "b05".
        char type = BundlePackage.storyBundle.save.storyLevel == 12 ? 'p' : MemberConvert.ToKey(boss);
        int idx = BundlePackage.storyBundle.save.storyLevel == 12 ? 1 : (int)boss + 2;
        // The sprite name is the key plus "01", and the voice name below is the key plus "08".
        bossImage.sprite = BundlePackage.resourceBundle.GetMemberSprite($"{type}01");
        bossRoomImage.sprite = BundlePackage.resourceBundle.GetBackground($"b0{idx}");
        memberVoice.clip = BundlePackage.resourceBundle.GetVoice($"{type}08");
    }

    public void ActiveSkill(bool isJammer)
    {
        memberVoice.Play();

        anim.Play(isJammer ? "BossSkillJammer" : "BossSkillActive");
    }

    /// <summary>
    /// Stops the boss voice before the jammer voice starts. The particle object is activated before
    /// Play.
    /// </summary>
    private void OnJammer()
    {
        memberVoice.Stop();
        jammerVoice.Play();
        jammerFx.gameObject.SetActive(true);
        jammerFx.Play();
    }
}
