/*
 * Scrolls the credit text up from the origin until its local y reaches its own height. It then
 * waits for Return, fades the BGM out over one second while the fader runs, and waits for the
 * fader's callback. A second coroutine, after 7 seconds, shows the speed button and sets a 4x
 * multiplier on every frame that Escape is held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndingCredit : MonoBehaviour
{
    [SerializeField] private RectTransform textRect;
    [SerializeField] private GameObject speedButton;
    [SerializeField] private GameObject confirmButton;
    [SerializeField] private AudioSource bgmSource;

    private float speed = 80f;
    private float accel = 1f;

    private void Start()
    {
        StartCoroutine(StartCredit());
    }

    public IEnumerator StartCredit()
    {
        textRect.localPosition = Vector3.zero;
        // The target is the rect's own height, so the text moves up by exactly that much. At 80
        // units per second, a 2000-unit text takes 25 s at normal speed.
        float destination = textRect.sizeDelta.y;

        speedButton.SetActive(false);
        confirmButton.SetActive(false);

        StartCoroutine(IEFast());

        yield return new WaitForSeconds(1.5f);

        while(textRect.localPosition.y != destination)
        {
            Vector3 pos = textRect.localPosition;

            // MoveTowards never overshoots, so the exact equality check in the loop ends once the
            // text lands on the target.
            pos.y = Mathf.MoveTowards(pos.y, destination, speed * accel * Time.deltaTime);

            textRect.localPosition = pos;

            yield return null;
        }

        confirmButton.SetActive(true);
        speedButton.SetActive(false);

        while(!Input.GetKeyDown(KeyCode.Return))
        {
            yield return null;
        }

        bool isEndCredit = false;
        Fader.Instance.FadeOut(() => isEndCredit = true);

        float fadeTime = 1f;

        // fadeTime counts down from 1 and is used directly as the volume, so the volume falls
        // linearly over one second. It is set to 0 afterwards because the last frame of the loop
        // stops above zero.
        while ((fadeTime -= Time.deltaTime) > 0f)
        {
            bgmSource.volume = fadeTime;

            yield return null;
        }
        
        bgmSource.volume = 0;

        while (!isEndCredit)
        {
            yield return null;
        }
    }

    private IEnumerator IEFast()
    {
        yield return new WaitForSeconds(7f);

        speedButton.SetActive(true);

        while(true)
        {
            accel = Input.GetKey(KeyCode.Escape) ? 4f : 1f;

            yield return null;
        }
    }
}
