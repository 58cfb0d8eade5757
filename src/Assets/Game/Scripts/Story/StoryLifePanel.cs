/*
 * Draws the saved life count and HP. Start does this once, and other code can call the public
 * UpdateLifeState again after the save changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryLifePanel : MonoBehaviour
{
    [SerializeField]
    private StoryBundle storyBundle;
    [SerializeField]
    private Image hpImage;
    [SerializeField]
    private TMP_Text hpText;
    [SerializeField]
    private TMP_Text lifePlusText;
    [SerializeField]
    private StageToggle[] lifeToggles;

    private void Start()
    {
        UpdateLifeState();
    }

    public void UpdateLifeState()
    {
        var save = storyBundle.save;

        for (int i = 0; i < lifeToggles.Length; ++i)
        {
            // A toggle is on only when its index is below life and storyLevel is under 10. With 5
            // toggles and life 7, toggles 0 to 4 are on and "+2" shows.
            lifeToggles[i].SwitchToggle(i < save.life && save.storyLevel < 10);
        }

        if (save.storyLevel < 10)
        {
            // The overflow text shows only when life exceeds the toggle count. From level 10 on,
            // every toggle is off and "+??" shows.
            int lifePlus = Mathf.Clamp(save.life - lifeToggles.Length, 0, 99);
            lifePlusText.gameObject.SetActive(save.life > lifeToggles.Length);
            lifePlusText.text = string.Format("+{0}", lifePlus);
        }
        else
        {
            lifePlusText.gameObject.SetActive(true);
            lifePlusText.text = "+??";
        }

        hpImage.fillAmount = (float)save.hp / (float)save.maxHp;
        hpText.text = save.hp + "/" + save.maxHp;
    }
}
