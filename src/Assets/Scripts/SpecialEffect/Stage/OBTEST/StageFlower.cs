/*
 * Plays the stage progression screen as a coroutine for the caller to run and wait on. Below story
 * level 12, it sets up one panel per stage, marks the earlier stages defeated, animates the
 * just-cleared stage with two voice lines, fills the progress line, then starts the current
 * stage's panel. At level 12, it hides the regular panels and the line and reveals only the hidden
 * panel. Both paths wait 1.5 s, then wait until the fader's fade-out callback fires.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StageFlower : MonoBehaviour
{
    [SerializeField] private TMP_Text nextText;
    [SerializeField] private Image backLine;
    [SerializeField] private Sprite[] memberSprites;
    [SerializeField] private StageFlowPanel[] flowPanels;
    [SerializeField] private StageFlowPanel hiddenPanel;
    [SerializeField] private StoryBundle bundle;

    [Header("Voice")]
    [SerializeField] private AudioSource wakgoodVoice;
    [SerializeField] private AudioSource memberVoice;

    public IEnumerator StartFlow()
    {
        // The line has three steps. stageIndex 2 gives current 1/3 and destination 2/3; the clamp
        // keeps 0 at 0 and anything above 3 at 1.
        float current = Mathf.Clamp((bundle.stageIndex - 1) / 3f, 0f, 1f);
        float destination = Mathf.Clamp(bundle.stageIndex / 3f, 0f, 1f);

        backLine.fillAmount = current;

        yield return new WaitForSeconds(1f);

        int currentStage = bundle.stageIndex;

        hiddenPanel.gameObject.SetActive(false);

        Fader.Instance.FadeIn();

        if (bundle.save.storyLevel != 12)
        {
            for (int i = 0; i < flowPanels.Length; i++)
            {
                // Stages are read by panel index, so bundle.save.stages needs at least as many
                // entries as flowPanels.
                Stage stage = bundle.save.stages[i];
                // A panel is open when its index is below the current stage, e.g. with
                // currentStage 2, panels 0 and 1 show member sprites and the rest show the
                // question mark.
                bool isOpen = i < currentStage;
                Sprite normalSprite = GetMemberSprite(stage.category, false);
                Sprite defeatSprite = GetMemberSprite(stage.category, true);

                flowPanels[i].Setup(normalSprite, defeatSprite, isOpen);
            }

            nextText.text = "NEXT STAGE";

            if (currentStage > 0)
            {
                // Stages before the one just cleared switch straight to the defeat sprite. The
                // just-cleared one at currentStage - 1 only loses its blind here and plays its
                // clear clip below.
                for (int i = 0; i < currentStage - 1; i++)
                {
                    flowPanels[i].Defeat();
                }

                flowPanels[currentStage -1].SwitchBlind(false);
            }

            if (currentStage > 0)
            {
                yield return new WaitForSeconds(1f);

                flowPanels[currentStage - 1].OnClear();

                wakgoodVoice.Play();
                yield return new WaitForSeconds(1f);

                Stage stage = bundle.save.stages[currentStage - 1];
                // The voice name is the cleared stage's member key plus "09".
                memberVoice.clip = BundlePackage.resourceBundle.GetVoice($"{MemberConvert.ToKey(stage.category)}09");
                memberVoice.Play();

                yield return new WaitForSeconds(1.2f);

                while (true)
                {
                    // Fills at 0.3 of the bar per second, so one third takes about 1.1 s.
                    // MoveTowards stops exactly at destination, so the check below ends the loop.
                    current = Mathf.MoveTowards(current, destination, 0.3f * Time.deltaTime);
                    backLine.fillAmount = current;

                    if (current >= destination)
                    {
                        break;
                    }

                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }

            // Runs after either branch, so flowPanels needs an entry at index currentStage.
            flowPanels[currentStage].OnStart();
        }
        else
        {
            for (int i = 0; i < flowPanels.Length; i++)
            {
                flowPanels[i].gameObject.SetActive(false);
            }

            hiddenPanel.gameObject.SetActive(true);
            backLine.gameObject.SetActive(false);

            // Null sprites with isOpen false leave only the question mark visible.
            hiddenPanel.Setup(null, null, false);
            nextText.text = "NEXT STAGE?";

            yield return new WaitForSeconds(1.5f);

            hiddenPanel.OnStart();
        }

        yield return new WaitForSeconds(1.5f);

        bool isEndFade = false;
        Fader.Instance.FadeOut(() => isEndFade = true);

        while (!isEndFade)
        {
            yield return null;
        }
    }

    private Sprite GetMemberSprite(STORY_CATEGORY member, bool isClear)
    {
        // Names are "f" plus the member key plus "02" when isClear is true, otherwise "01". A name
        // not found in memberSprites yields null.
        string memberName = $"f{MemberConvert.ToKey(member)}{(isClear ? "02" : "01")}";

        for (int i = 0; i < memberSprites.Length; i++)
        {
            if (memberSprites[i].name == memberName)
            {
                return memberSprites[i];
            }
        }

        return null;
    }
}
