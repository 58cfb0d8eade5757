/*
 * Parses story text into rows grouped by story state, then builds new saves for two difficulties
 * and checks their lives, hit points, starting cards and stage lists. It also checks how the story
 * level maps to stage and wave, and that Save and Load keep a save intact. The second test depends
 * on static bundle data that it sets up before the StoryBundle is created.
 */
using UnityEngine;
using Xunit;

/// <summary>Story texts, the new save of each difficulty with its stages, and the save round trip.</summary>
public class StoryTests
{
    [Fact]
    public void StoryTextsSplitIntoSectionsOfRows()
    {
        // The first row holds the column names. A row whose state cell is empty goes under the
        // state above it, so Invite gets two rows. An @ in the talk column becomes a line break.
        // Side R gives isLeft false, and an empty side gives isLeft true.
        var story = new Story("state,name,talk,side,s1,s2,bg,voice\nInvite,아이네,안녕@반가워,R,i01,,b01,i01\n,우왁굳,어서와,,w01,i01,,\nMain1,아이네,시작,L,i02,,,");
        var invite = story.storyRows[STORY_STATE.Invite];
        Assert.Equal(2, invite.Length);
        Assert.Equal(("안녕\n반가워", false, "b01", "i01"), (invite[0].talk, invite[0].isLeft, invite[0].bg, invite[0].voice));
        Assert.Equal(("우왁굳", true, "i01"), (invite[1].name, invite[1].isLeft, invite[1].sprite2));
        Assert.Equal("시작", story.storyRows[STORY_STATE.Main1].Single().talk);
    }

    [Fact]
    public void NewSaveOfEachDifficultyHasItsLivesHpCardsAndStages()
    {
        using var folder = new GameFolder(songs: true);
        PlayMusicBundle[] bundles = null;
        // The progress callback is ignored, and bundles is captured when loading finishes.
        MusicDB.LoadPlaybundles(b => bundles = b, (p, done) => { });
        var resource = ScriptableObject.CreateInstance<ResourceBundle>();
        resource.Init();
        // These static properties are filled through reflection before StoryBundle.Init runs.
        typeof(BundlePackage).GetProperty("allBundles").SetValue(null, bundles);
        typeof(BundlePackage).GetProperty("resourceBundle").SetValue(null, resource);
        var story = ScriptableObject.CreateInstance<StoryBundle>();
        story.Init();

        story.NewSaveFile(STORY_DIFFICULT.Easy, true);
        var save = story.save;
        // A storyLevel of -1 means no stage has started, and hp begins at maxHp.
        Assert.Equal((5, 150, 150, -1, true), (save.life, save.maxHp, save.hp, save.storyLevel, save.isExistData));
        Assert.Equal(new[] { CARD.Tree, CARD.Snail }, save.haveCards.Select(c => c.id));
        // Each of the first three stages has a different category, and each lists three entries
        // named after that category.
        Assert.Equal(3, save.stages.Take(3).Select(s => s.category).Distinct().Count());
        Assert.All(save.stages.Take(3), s => Assert.Equal(3, s.readyList.Count));
        Assert.All(save.stages.Take(3), s => Assert.All(s.readyList, name => Assert.StartsWith(s.category.ToString(), name)));
        Assert.Equal((STORY_CATEGORY.ISEDOL, "ISEDOL_01"), (save.stages[3].category, save.stages[3].readyList.Single()));
        Assert.Equal((STORY_CATEGORY.WAKGOOD, "WAKGOOD_01"), (save.stages[4].category, save.stages[4].readyList.Single()));

        save.storyLevel = 7;
        // Both level checks agree with three waves per stage: 7 = 2×3+1, and 12 = 4×3 lands on
        // stages[4], the WAKGOOD one.
        Assert.Equal((2, 1), (story.stageIndex, story.waveIndex));
        save.storyLevel = 12;
        Assert.Equal(STORY_CATEGORY.WAKGOOD, story.GetCurrentStage().category);

        story.NewSaveFile(STORY_DIFFICULT.Hell, true);
        Assert.Equal((1, 50, 0), (story.save.life, story.save.maxHp, story.save.haveCards.Count));
        story.save.hp = 20;
        story.Save();
        // Setting hp to 0 before Load shows that 20 comes back from storage, not from the object
        // in memory.
        story.save.hp = 0;
        story.Load();
        Assert.Equal((20, STORY_DIFFICULT.Hell), (story.save.hp, story.save.difficult));
    }
}
