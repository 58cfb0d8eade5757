/*
 * Crossfades the game music with white noise. StartLilpa enables and plays three particle systems
 * and the noise source, then starts FadeOut, which over 0.5 s takes Music.Instance's volume from 1
 * to 0 and the noise from 0 to 0.5. EndLilpa's FadeIn runs the same curves backwards. Pause events
 * record which particles and whether the noise were playing and pause them; unpause plays only
 * those again. Both fades hold their timer while Generator.isPauseGame is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LilpaSkill : MonoBehaviour
{
    [SerializeField] private AudioSource whiteNoice;
    [SerializeField] private ParticleSystem lilpaFx;
    [SerializeField] private ParticleSystem bloodLeftFx;
    [SerializeField] private ParticleSystem bloodRightFx;

    private Music music;

    private bool isPlayingLilpaFx;
    private bool isPlayingBloodLeft;
    private bool isplayingBloodRight;
    private bool isPlayingAudio;

    private void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPuaseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPuaseGame()
    {
        isPlayingLilpaFx = lilpaFx.isPlaying;
        if (isPlayingLilpaFx)
        {
            lilpaFx.Pause();
        }

        isPlayingBloodLeft = bloodLeftFx.isPlaying;
        if (isPlayingBloodLeft)
        {
            bloodLeftFx.Pause();
        }

        isplayingBloodRight = bloodRightFx.isPlaying;
        if (isplayingBloodRight)
        {
            bloodRightFx.Pause();
        }

        isPlayingAudio = whiteNoice.isPlaying;

        if (isPlayingAudio)
        {
            whiteNoice.Pause();
        }
    }

    private void OnUnpauseGame()
    {
        if (isPlayingLilpaFx)
        {
            lilpaFx.Play();
        }

        if (isPlayingBloodLeft)
        {
            bloodLeftFx.Play();
        }

        if (isplayingBloodRight)
        {
            bloodRightFx.Play();
        }

        if (isPlayingAudio)
        {
            whiteNoice.Play();
        }
    }

    public void StartLilpa()
    {
        // Music.Instance is cached in both entry points because each fade coroutine reads
        // music.audio every frame.
        music = Music.Instance;
        lilpaFx.gameObject.SetActive(true);
        lilpaFx.Play();
        bloodLeftFx.gameObject.SetActive(true);
        bloodLeftFx.Play();
        bloodRightFx.gameObject.SetActive(true);
        bloodRightFx.Play();
        whiteNoice.Play();
        StartCoroutine(FadeOut());
    }

    public void EndLilpa()
    {
        music = Music.Instance;
        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        float fadeTime = 0f;

        while (fadeTime < 0.5f)
        {
            if (!Generator.isPauseGame)
            {
                fadeTime = Mathf.Clamp(fadeTime + Time.deltaTime, 0, 0.5f);
                // Both volumes follow one timer. At fadeTime 0.2, the noise is (0.3 / 0.5) * 0.5 =
                // 0.3 and the music is 0.4; at 0.5, the noise is 0 and the music is 1.
                whiteNoice.volume = ((.5f - fadeTime) / 0.5f) * 0.5f;
                music.audio.volume = fadeTime / 0.5f;
            }

            yield return null;
        }
    }

    private IEnumerator FadeOut()
    {
        float fadeTime = 0.5f;

        while (fadeTime > 0f)
        {
            if (!Generator.isPauseGame)
            {
                // Starting at 0.5 and clamping at 0 ends the loop with fadeTime exactly 0. That
                // leaves the music at 0 and the noise at 0.5 until EndLilpa.
                fadeTime = Mathf.Clamp(fadeTime - Time.deltaTime, 0, 2f);
                whiteNoice.volume = ((.5f - fadeTime) / 0.5f) * 0.5f;
                music.audio.volume = fadeTime / 0.5f;
            }

            yield return null;
        }
    }
}
