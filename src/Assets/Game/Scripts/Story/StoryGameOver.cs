using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryGameOver : GameOver
{
    [Header("Story")]
    [SerializeField]
    private AudioSource confirm;
    [SerializeField]
    private GameObject storyOverPanel;
    [SerializeField]
    private StoryBundle storyBundle;
    [SerializeField]
    private StoryTalker talkerPrefab;

    /// <summary>
    /// The story panel is hidden first, so it only appears after the defeat story when no lives are
    /// left.
    /// </summary>
    public override void OnGameOver()
    {
        storyOverPanel.SetActive(false);
        base.OnGameOver();
    }

    /// <summary>
    /// The defeat is saved at once because HP can still change later. From story level 12 on, no
    /// defeat story runs, so no life is taken here.
    /// </summary>
    protected override void EndGameOver()
    {
        // HACK: HP는 언제든 0으로 변경 가능하므로 세이브 용
        storyBundle.StoryDefeat();

        // HACK: 막캐 생존 모드 패배의 경우 스토리 진행하지 않기
        if (storyBundle.save.storyLevel < 12)
        {
            StartCoroutine(IEStoryDefeat());
        }
    }

    private IEnumerator IEStoryDefeat()
    {
        yield return new WaitForSeconds(0.5f);

        var talker = Instantiate(talkerPrefab);
        var isEndStory = false;
        storyBundle.StoryDefeat();          // HP가 음수 일 수 있으니 다시 세이브
        talker.SetupStory(false, false, () =>
        {
            isEndStory = true;
        });
        yield return new WaitForEndOfFrame();
        talker.StartStory();
        // Waits until the talker calls the SetupStory callback. Until then no life is taken and
        // nothing is saved.
        while (!isEndStory)
        {
            yield return null;
        }
        Destroy(talker.gameObject);
        yield return new WaitForSeconds(0.5f);

        // A life is taken only after the defeat story and its half-second pause.
        storyBundle.save.life--;
        storyBundle.save.isBeforeFail = true;
        storyBundle.save.musicState = MUSIC_STATE.Fail;

        if (storyBundle.save.life <= 0)
        {
            // This relies on the STORY_DIFFICULT ordering, so every level that compares at or
            // above Hard loses its continue data.
            if (storyBundle.save.difficult >= STORY_DIFFICULT.Hard)
            {
                // HACK: 어려움 난이도 이상은 게임 오버시 WaitScene의 이어하기 버튼 사용 못하도록 처리
                storyBundle.save.isExistData = false;
            }
            else
            {
                // HACK: 게임 오버 패널 보고 Wait로 나가게 되면 무한으로 게임 오버 체크를 하므로 꼼수적으로 O
                storyBundle.save.life = 1;
                storyBundle.save.hp = storyBundle.save.maxHp;
            }

            storyBundle.Save();
            storyOverPanel.SetActive(true);
        }
        else
        {
            // Lives remain, so HP is refilled and saved before the retry menu opens.
            storyBundle.save.hp = storyBundle.save.maxHp;
            storyBundle.Save();
            menuWindow.SetActive(true);
            StartCoroutine(IESubmit());
        }
    }

    /// <summary>
    /// Only Return confirms. The fade must finish before StoryMain loads.
    /// </summary>
    private IEnumerator IESubmit()
    {
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                break;
            }
            yield return null;
        }
        confirm.Play();
        Singleton<Fader>.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene("StoryMain");
        });
    }
}
