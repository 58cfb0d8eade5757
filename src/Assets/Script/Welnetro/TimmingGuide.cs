/*
 * Runs the sync room: Return steps through the guide panels, and on the last panel left and right
 * move User.SyncMilliSec by 5 ms. Return there fades back to beforeScene, and isExit blocks input
 * while leaving.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TimmingGuide : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads; it defaults to Title.
    /// </summary>
    public static string beforeScene = "Title";

    [SerializeField] private TimmingBGM bgm;
    [SerializeField] private GameObject[] guidePanels;
    [SerializeField] private TMP_Text syncText;

    private const int SYNC_STEP = 5;
    private bool isExit;

    private void Start()
    {
        UpdateSync(0);
        bgm.OnFadeIn();
        Fader.Instance.FadeIn();
    }

    private void Update()
    {
        if (Windows.isShowing || isExit)
            return;

        // 안내 패널은 Return으로 넘긴다. 마지막 패널에서 싱크를 조절한다.
        int page = System.Array.FindIndex(guidePanels, panel => panel.activeSelf);
        // With no panel active, page is -1 and the sync keys work at once, just as on the last
        // panel.
        if (page >= 0 && page < guidePanels.Length - 1)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                guidePanels[page].SetActive(false);
                guidePanels[page + 1].SetActive(true);
            }
            return;
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            UpdateSync(-SYNC_STEP);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            UpdateSync(SYNC_STEP);
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            isExit = true;
            bgm.OnFadeOut();
            Fader.Instance.FadeOut(() => SceneManager.LoadScene(beforeScene));
        }
    }

    private void UpdateSync(int add)
    {
        User.SyncMilliSec += add;
        User.Instance.Check();
        // Always shows the sign: 5 as +5ms, -10 as -10ms, and 0 as 0ms.
        syncText.text = string.Format("{0:+0;-0;0}ms", User.SyncMilliSec);
    }
}
