/*
 * Extends the main song info panel with a story mission line and a boss-skill line, and hides the
 * rank and full-combo images.
 */
using TMPro;
using UnityEngine;

public class StoryMusicInfo : MainMusicInfo
{
    [Header("Story")]
    [SerializeField]
    private TMP_Text infoMissionText;
    [SerializeField]
    private TMP_Text infoBossSkillText;
    [SerializeField]
    private Animation infoBossSkillAnim;
    /// <summary>
    /// Uses the same boss test as StoryMain (wave 2, level 9 or level 12). On those stages the
    /// skill text is chosen by the stage category and its animation plays; on others the skill
    /// keeps the unknown default. The mission text is the same for every stage. base.SetupMusicInfo
    /// runs first, so the image settings below win over whatever it set.
    /// </summary>
    public override void SetupMusicInfo(PlayMusicBundle bundle)
    {
        base.SetupMusicInfo(bundle);
        string mission = "곡 완주하기";
        string bossSkill = "알 수 없음";
        var storyBundle = BundlePackage.storyBundle;
        if (storyBundle.waveIndex == 2 || storyBundle.save.storyLevel == 9 || storyBundle.save.storyLevel == 12)
        {
            switch (storyBundle.GetCurrentStage().category)
            {
                case STORY_CATEGORY.INE:
                    bossSkill = "현재 체력을 절반으로 만든다.";
                    break;
                case STORY_CATEGORY.JINGBURGER:
                    bossSkill = "모든 스킬 효과를 사용하지 못한다.";
                    break;
                case STORY_CATEGORY.LILPA:
                    bossSkill = "일정 시간 귀를 멀게 해 노래가 들리지 않는다.";
                    break;
                case STORY_CATEGORY.JURURU:
                    bossSkill = "주르르가 등장해 일정 시간 노트를 가린다.";
                    break;
                case STORY_CATEGORY.GOSEGU:
                    bossSkill = "노트가 내려오는 속도가 매우 느려진다.";
                    break;
                case STORY_CATEGORY.VIICHAN:
                    bossSkill = "모든 노트의 판정 범위가 30% 감소한다.";
                    break;
                case STORY_CATEGORY.ISEDOL:
                    bossSkill = "등장하지 않은 이세돌의 스킬이 랜덤 발동한다.";
                    break;
                case STORY_CATEGORY.WAKGOOD:
                    bossSkill = "받는 데미지가 200% 증가한다?!";
                    break;
            }
            infoBossSkillAnim.Play();
        }
        infoMissionText.text = mission;
        infoBossSkillText.text = bossSkill;
        rankImage.enabled = false;
        fullComboImage.enabled = false;
    }
}
