/*
 * Lists cards by name and level in a fixed set of texts, by default the closet's equipped cards,
 * refreshed whenever the panel is switched on from hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CardPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text[] cardTexts;

    /// <summary>
    /// 장착한 카드 목록.
    /// </summary>
    public virtual void UpdateCardPanel()
    {
        var equipCards = BundlePackage.closet.equipCard;
        SetupCardList(equipCards, equipCards.Count);
    }

    public void SetupCardList(List<HaveCard> haveCards, int maxCount)
    {
        for (int i = 0; i < cardTexts.Length; i++)
        {
            // With 12 texts and 3 cards, texts 0 to 2 are filled and texts 3 to 11 are hidden.
            bool isShow = i < maxCount && i < haveCards.Count;
            cardTexts[i].gameObject.SetActive(isShow);
            if (isShow)
            {
                cardTexts[i].text = $"{haveCards[i].name} Lv.{haveCards[i].level}";
            }
        }
    }

    public void SwitchPanel(bool isOn)
    {
        if (isOn && !panel.activeSelf)
        {
            UpdateCardPanel();
        }
        panel.SetActive(isOn);
    }
}
