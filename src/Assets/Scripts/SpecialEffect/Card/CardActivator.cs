/*
 * Shows an activated card's name for 1.5 s. ActivateCard shows the panel and restarts the timer,
 * and the loop started in Start counts the timer down and hides the panel at zero.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CardActivator : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text cardText;

    private const float SHOW_TIME = 1.5f;
    private float showTime;

    private void Start()
    {
        panel.SetActive(false);
        StartCoroutine(IEUpdate());
    }

    /// <summary>
    /// 발동한 카드를 잠시 보여준다.
    /// </summary>
    public void ActivateCard(HaveCard card)
    {
        cardText.text = $"{card.name} 발동!";
        panel.SetActive(true);
        showTime = SHOW_TIME;
    }

    private IEnumerator IEUpdate()
    {
        while (true)
        {
            // The countdown stops while Generator.isPauseGame is set.
            if (!Generator.isPauseGame && showTime > 0.0f)
            {
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0.0f, SHOW_TIME);
                panel.SetActive(showTime > 0.0f);
            }
            yield return null;
        }
    }
}
