/*
 * Shows a blind overlay that fades in over one second and back out over one second by driving a
 * CanvasGroup's alpha. Both fades hold their timer while Generator.isPauseGame is true, and
 * NoteGenerator's pause events also freeze the "JururuBlind" clip. StartBlind activates the panel
 * and plays the clip; EndBlind hides the panel and stops the clip once alpha reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JururuBlind : MonoBehaviour
{
    [SerializeField] private Animation anim;
    [SerializeField] private CanvasGroup group;
    [SerializeField] private GameObject panel;

    private void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPuaseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPuaseGame()
    {
        anim["JururuBlind"].speed = 0f;
    }

    private void OnUnpauseGame()
    {
        anim["JururuBlind"].speed = 1f;
    }

    public void StartBlind()
    {
        StartCoroutine(FadeIn());
    }

    public void EndBlind()
    {
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeIn()
    {
        group.alpha = 0f;
        anim.Play();
        panel.SetActive(true);

        float timer = 0f;

        while (true)
        {
            if (!Generator.isPauseGame)
            {
                // Clamping holds the timer at exactly 1, so the break below is reached. Alpha
                // equals the timer, e.g. 0.25 s of unpaused time gives alpha 0.25.
                timer = Mathf.Clamp(timer + Time.deltaTime, 0, 1f);
                group.alpha = timer / 1f;
            }

            if (timer >= 1f)
            {
                break;
            }

            yield return null;
        }
    }

    private IEnumerator FadeOut()
    {
        float timer = 1f;

        while (true)
        {
            if (!Generator.isPauseGame)
            {
                // Counts down from 1 to exactly 0 through the clamp. The panel is deactivated only
                // after the loop ends.
                timer = Mathf.Clamp(timer - Time.deltaTime, 0, 1f);
                group.alpha = timer / 1f;
            }

            if (timer <= 0f)
            {
                break;
            }

            yield return null;
        }

        panel.SetActive(false);
        anim.Stop();
    }
}
