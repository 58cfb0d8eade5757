/*
 * Shows the latest judgement text with a colour gradient and an animation, then hides it 1.5 s
 * after the last judgement. The countdown does not advance while the game is paused.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class JudgeUI : Singleton<JudgeUI>
{
    [SerializeField] private TMP_Text judgeText;
    [SerializeField] private Animation anim;
    [SerializeField] private JudgeColor[] judgeColors;

    /// <summary>
    /// Indexed by (int)judge, so the order must match Perfect, Great, Good, Bad, Miss. judgeColors
    /// uses the same order, and OnJudge expects a value in that range.
    /// </summary>
    private string[] judgeKorea = new string[]
    {
        "레게노",
        "킹아",
        "굳",
        "수듄",
        "응 아니야",
    };

    private float showTime;

    private void Start()
    {
        StartCoroutine(ShowTime());
    }

    IEnumerator ShowTime()
    {
        while(true)
        {
            if(!Generator.isPauseGame)
            {
                // Frame time only counts down while not paused; the text hides when the count
                // reaches 0.
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0.0f, 10.0f);
                judgeText.enabled = showTime > 0.0f;
            }
            yield return null;
        }
    }

    public void OnJudge(Judgement.JUDGE judge)
    {
        int intJudge = (int)judge;
        judgeText.text = judgeKorea[intJudge];
        judgeText.enabled = true;
        anim.Play();

        JudgeColor color = judgeColors[intJudge];
        // Top corners take upColor and bottom corners downColor, giving a vertical gradient.
        judgeText.colorGradient = new VertexGradient(color.upColor, color.upColor,
            color.downColor, color.downColor);

        showTime = 1.5f;
    }


    [System.Serializable]
    public struct JudgeColor
    {
        public Color upColor;
        public Color downColor;
    }
}
