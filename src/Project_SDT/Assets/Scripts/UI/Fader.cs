/*
 * Scene-persistent overlay that moves a CanvasGroup's alpha to 0 (FadeIn) or 1 (FadeOut) over
 * fadeTime seconds, starting from its current alpha.
 */
using System;
using System.Collections;
using UnityEngine;

public class Fader : Singleton<Fader>
{
    [SerializeField] private CanvasGroup group;
    [SerializeField] private float fadeTime = 0.5f;

    protected new void Awake()
    {
        base.Awake();
        if (Instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public void FadeIn()
    {
        StartCoroutine(IEFade(0.0f, null));
    }

    public void FadeOut(Action onEnd)
    {
        StartCoroutine(IEFade(1.0f, onEnd));
    }

    public void ChangeFadeTime(float fadeTime)
    {
        this.fadeTime = fadeTime;
    }

    // 페이드는 각자 fadeTime 동안 진행되고 끝나면 콜백을 부른다.
    private IEnumerator IEFade(float destination, Action onEnd)
    {
        float start = group.alpha;
        float time = 0.0f;
        while (time < fadeTime)
        {
            // For example, with fadeTime 0.5 and a fade from 1 to 0, alpha is 0.5 after 0.25 s.
            // With fadeTime 0 or less, the loop never runs, alpha is unchanged and onEnd fires at
            // once. fadeTime is reread each frame, so ChangeFadeTime affects fades already
            // running.
            time = Mathf.Clamp(time + Time.deltaTime, 0.0f, fadeTime);
            group.alpha = start + (destination - start) * (time / fadeTime);
            yield return null;
        }

        onEnd?.Invoke();
    }
}
