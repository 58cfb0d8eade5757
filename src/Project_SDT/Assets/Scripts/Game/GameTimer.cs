/*
 * Runs a three-second on-screen countdown while registered with Windows, then calls the given
 * action once the count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameTimer : Singleton<GameTimer> {

    [SerializeField]
    private GameObject timerPanel;
    [SerializeField]
    private TMP_Text timerText;

    private void Start() {
        timerPanel.SetActive(false);
    }

    public void StartTimer(System.Action onEndTimer) {
        Windows.OpenWindow(gameObject);

        StartCoroutine(IEStartTimer(onEndTimer));
    }

    private IEnumerator IEStartTimer(System.Action onEndTimer) {
        float maxTime = 3.0f;
        float time = maxTime;

        timerPanel.SetActive(true);

        while((time = Mathf.Clamp(time - Time.deltaTime, 0.0f, maxTime)) > 0.0f) {
            // The ceiling makes 2.4 seconds show as 3, so the digits read 3, 2, 1.
            timerText.text = Mathf.CeilToInt(time).ToString();
            
            // The fractional part shrinks each digit from full size to nothing over its second;
            // for example, 2.3 seconds left gives scale 0.3.
            float scale = (time % 1.0f) / 1.0f;

            timerText.transform.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }

        timerPanel.SetActive(false);

        Windows.CloseWindow(gameObject);

        // Invoked after the window is closed; a null action is allowed.
        onEndTimer?.Invoke();
    }
}
