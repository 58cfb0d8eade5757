using System;
using System.Collections;
using UnityEngine;

public class Fader : Singleton<Fader>
{
    [SerializeField] private CanvasGroup group;
    [SerializeField] private float fadeTime = 0.5f;

    private Coroutine fadeRoutine;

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
        StartFade(0.0f, null);
    }

    public void FadeOut(Action onEnd)
    {
        StartFade(1.0f, onEnd);
    }

    public void ChangeFadeTime(float fadeTime)
    {
        this.fadeTime = fadeTime;
    }

    private void StartFade(float destination, Action onEnd)
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }
        fadeRoutine = StartCoroutine(IEFade(destination, onEnd));
    }

    private IEnumerator IEFade(float destination, Action onEnd)
    {
        while (group.alpha != destination)
        {
            group.alpha = Mathf.MoveTowards(group.alpha, destination, Time.deltaTime / fadeTime);
            yield return null;
        }

        fadeRoutine = null;
        onEnd?.Invoke();
    }
}
