using UnityEngine;
using Xunit;

/// <summary>Card levels and values, and the gacha of three cards that leaves out maxed and barred ones.</summary>
public class CardTests
{
    private static ResourceBundle Resource()
    {
        var resource = ScriptableObject.CreateInstance<ResourceBundle>();
        resource.Init();
        return resource;
    }

    [Fact]
    public void LevelsRaiseValueUpToTheLastAndCopiesAreIndependent()
    {
        var resource = Resource();
        var tree = resource.GetCard(CARD.Tree, 1);
        Assert.Equal((1, 3, 1), (tree.level, tree.maxLevel, tree.Value));
        Assert.Equal(2, resource.GetCard(CARD.Tree, 2).Value);
        Assert.Equal((3, 3), (resource.GetCard(CARD.Tree, 9).level, resource.GetCard(CARD.Tree, 9).Value));
        Assert.Equal(1, resource.GetCard(CARD.Tree, 1).level);
        Assert.Equal(0, resource.GetCard(CARD.Water, 1).Value);
        Assert.Contains("20%", resource.GetCard(CARD.Noobpro, 2).Description);
        Assert.Equal(10, resource.GetCardEquip(CARD.Noobpro2).Value);
    }

    [Fact]
    public void GachaDrawsThreeDistinctCardsAndLeavesOutMaxedAndBarredOnes()
    {
        var resource = Resource();
        var story = ScriptableObject.CreateInstance<StoryBundle>();
        typeof(BundlePackage).GetProperty("storyBundle").SetValue(null, story);
        story.save.haveCards = new List<HaveCard>
        {
            new HaveCard(resource.GetCard(CARD.Tree, 3)),      // 최대 레벨
            new HaveCard(resource.GetCard(CARD.Snail, 1)),
            new HaveCard(resource.GetCard(CARD.Wakcho, 1)),
        };
        story.save.hp = story.save.maxHp = 100;

        for (int i = 0; i < 300; i++)
        {
            var cards = resource.GetCardGacha();
            Assert.Equal(3, cards.Select(c => c.id).Distinct().Count());
            Assert.DoesNotContain(cards, c => c.id == CARD.Tree || c.id == CARD.Wakcho || c.id == CARD.Water);
            Assert.All(cards.Where(c => c.id == CARD.Snail), c => Assert.Equal(2, c.level));
        }

        story.save.haveCards.Clear();
        story.save.hp = 50;
        var drawn = Enumerable.Range(0, 300).SelectMany(_ => resource.GetCardGacha()).Select(c => c.id).ToHashSet();
        Assert.Contains(CARD.Water, drawn);
        Assert.Contains(CARD.Wakcho, drawn);
        story.save.storyLevel = 9;
        Assert.DoesNotContain(Enumerable.Range(0, 300).SelectMany(_ => resource.GetCardGacha()), c => c.id == CARD.Wakcho);
    }
}
