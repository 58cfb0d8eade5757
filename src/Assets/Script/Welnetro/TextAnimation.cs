/*
 * Types a string into a TMP text at charPerSecond, a few characters per frame, then calls the end
 * callback. Starting new text stops the running one first, so only one typing runs, and the
 * stopped one's callback is never called.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class TextAnimation : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private float charPerSecond = 40.0f;

    private Coroutine textRoutine;

    /// <summary>
    /// 글자를 한 자씩 출력하고 끝나면 onEnd를 호출한다.
    /// </summary>
    public void PlayText(string text, Action onEnd = null)
    {
        if (textRoutine != null)
        {
            StopCoroutine(textRoutine);
        }
        textRoutine = StartCoroutine(IEPlayText(text ?? string.Empty, onEnd));
    }

    private IEnumerator IEPlayText(string content, Action onEnd)
    {
        float count = 0.0f;
        text.text = string.Empty;
        // Null or empty text skips the loop, and onEnd is called at once.
        while (text.text.Length < content.Length)
        {
            count += charPerSecond * Time.deltaTime;
            text.text = content.Substring(0, Mathf.Clamp((int)count, 0, content.Length));
            yield return null;
        }

        textRoutine = null;
        onEnd?.Invoke();
    }
}
