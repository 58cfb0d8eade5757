/*
 * Plays short UI sound effects on one shared AudioSource; the instance that becomes the singleton
 * survives scene loads, and muting is passed on to Setting.
 */
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    public enum SE
    {
        ConfirmButton,
        OpenOption,
        SlideMove,
    }

    [SerializeField] private AudioSource seSource;
    [SerializeField] private AudioClip[] seClips;

    protected new void Awake()
    {
        base.Awake();
        if (Instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <param name="isForce">true : 재생 중인 효과음을 끊고 재생</param>
    public void PlaySe(SE se, bool isForce = false)
    {
        if (seSource.isPlaying && !isForce)
        {
            return;
        }

        // The enum value indexes seClips, so the array must follow enum order: ConfirmButton 0,
        // OpenOption 1, SlideMove 2.
        seSource.clip = seClips[(int)se];
        seSource.Play();
    }

    public void SwitchMute(bool isMute)
    {
        Setting.Instance.SwitchMute(isMute);
    }
}
