/*
 * Base class for song select scenes. It holds the speed text, option hook, info panel and preview
 * video, and runs the start of play. IEPlayMusic locks input, stores the bundle in User.Instance,
 * fades out, shows the loading screen and fades back in. It then waits for the audio to load plus
 * 1.5 s, and loads StoryGame or Game depending on User.Instance.isStoryMode.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class MusicSelectRoot : MonoBehaviour
{
    protected const string GAME_SCENE = "Game";
    protected const string STORY_GAME_SCENE = "StoryGame";

    [Header("Select")]
    [SerializeField] protected OptionHandler optionHandler;
    [SerializeField] protected VideoPlayer previewVideo;
    [SerializeField] private MainMusicInfo musicInfo;
    [SerializeField] private TMP_Text speedText;

    protected string sceneName;
    protected bool isLockInput;

    protected void OnChangeSpeed(float direction)
    {
        var user = User.Instance;
        // Each unit of direction is 0.1, clamped to the User limits; 1.0 with +1 becomes 1.1,
        // shown as x1.1.
        user.UserSpeed = Mathf.Clamp(user.UserSpeed + direction * 0.1f, User.MIN_USER_SPEED, User.MAX_USER_SPEED);
        speedText.text = "x" + user.UserSpeed.ToString("F1");
    }

    protected void SetupMusicInfo(PlayMusicBundle bundle)
    {
        musicInfo.SetupMusicInfo(bundle);
    }

    public void OnCloseOption(string command)
    {
        if (command == "goTitle")
        {
            isLockInput = true;
            Fader.Instance.FadeOut(() => SceneManager.LoadScene("Title"));
        }
    }

    protected void PlayMusic(PlayMusicBundle bundle)
    {
        StartCoroutine(IEPlayMusic(bundle));
    }

    private IEnumerator IEPlayMusic(PlayMusicBundle bundle)
    {
        // Locks this scene's key input and switches on the option handler's lock, so no key acts
        // during the change.
        isLockInput = true;
        OptionHandler.SwitchLock(true);
        User.Instance.selectedBundle = bundle;
        bundle.UpdateHidden();
        previewVideo.Pause();

        // The fade reports its end through a callback; the loop yields one frame at a time until
        // then, and the audio load below waits the same way.
        bool isEndFade = false;
        Fader.Instance.FadeOut(() => isEndFade = true);
        while (!isEndFade)
        {
            yield return null;
        }

        // 로딩 화면을 띄우고 음악을 불러온다.
        LoadingFader.Instance.Setup();
        LoadingFader.Instance.Active();
        Fader.Instance.FadeIn();

        bool isLoaded = false;
        bundle.LoadAudioClip(() => isLoaded = true);
        while (!isLoaded)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        SceneManager.LoadScene(User.Instance.isStoryMode ? STORY_GAME_SCENE : GAME_SCENE);
    }
}
