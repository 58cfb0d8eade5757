/*
 * Builds the card panel from a copy of the saved held cards. When none are held, it shows one
 * placeholder made from the level-1 Pop card, so the list passed on always has at least one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurgerCardPanel : CardPanel
{
    public override void UpdateCardPanel()
    {
        List<HaveCard> haveCards = new List<HaveCard>();

        for (int i = 0; i < BundlePackage.storyBundle.save.haveCards.Count; i++)
        {
            haveCards.Add(BundlePackage.storyBundle.save.haveCards[i]);
        }

        int maxCount = haveCards.Count;

        if (maxCount <= 0)
        {
            maxCount = 1;
            haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Pop, 1)));
        }

        SetupCardList(haveCards, maxCount);
    }
}
