/*
 * Sets up a timing-adjustment screen and fades its background music in and out. Awake hides every
 * guide panel, resets the closet with the PLUS game mode, and shows panel 0, or panel 2 when the
 * TimmingStart tutorial is reported done. OnFadeIn and OnFadeOut each start a 0.7-second linear
 * ramp of the volume between 0 and 0.8.
 */
using UnityEngine;

public class TimmingBGM : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private ClosetBundle closetBundle;
    [SerializeField]
    private GameObject[] guidPanels;
    private void Awake()
    {
        for (int i = 0; i < guidPanels.Length; i++)
        {
            guidPanels[i].SetActive(false);
        }
        closetBundle.closet.Reset();
        closetBundle.closet.gameMode = GAMEMODE.PLUS;
        if (!TutorialData.Instance.IsTutorial(TutorialData.TUTORIAL.TimmingStart))
        {
            guidPanels[0].SetActive(true);
        }
        else
        {
            // Index 2 is read only on this branch, so guidPanels needs at least three entries when
            // the tutorial is done.
            guidPanels[2].SetActive(true);
        }
    }
    public void OnFadeIn()
    {
        StartCoroutine(IEFadeIn());
    }
    /// <summary>
    /// At 0.35 seconds the volume is 0.35 / 0.7 * 0.8 = 0.4; the final assignment pins the exact
    /// 0.8.
    /// </summary>
    private System.Collections.IEnumerator IEFadeIn()
    {
        float maxTime = 0.7f;
        float time = 0;
        while (true)
        {
            time = Mathf.Clamp(time + Time.deltaTime, 0, maxTime);
            audioSource.volume = time / maxTime * 0.8f;
            if (time >= maxTime)
            {
                break;
            }
            yield return null;
        }
        audioSource.volume = 0.8f;
    }
    public void OnFadeOut()
    {
        StartCoroutine(IEFadeOut());
    }
    /// <summary>
    /// Same ramp run downward from 0.8, ending in silence.
    /// </summary>
    private System.Collections.IEnumerator IEFadeOut()
    {
        float maxTime = 0.7f;
        float time = maxTime;
        while (true)
        {
            time = Mathf.Clamp(time - Time.deltaTime, 0, maxTime);
            audioSource.volume = time / maxTime * 0.8f;
            if (time <= 0)
            {
                break;
            }
            yield return null;
        }
        audioSource.volume = 0;
    }
}
