/*
 * Plays the story mode in the built game. WriteStory seeds a save with difficulty, level, hp,
 * life, members and cards, and returns it so it can be changed and written again. CONTINUE enters
 * that save from the title. The log is checked for talks, stages, popups and card effects, and
 * ReadStory is checked for the saved level, hp, life and cards.
 */
using Xunit;
using static Keys;

/// <summary>Played in the Player: the story, its songs, their outcome and the cards.</summary>
public class StoryPlayTests
{
    /// <summary>
    /// Up moves to the story entry, and the two Returns enter the existing story.
    /// </summary>
    private const string CONTINUE = TITLE + ";key Up;key Return;key Return;wait 3";
    private static readonly STORY_CATEGORY[] MEMBERS = { STORY_CATEGORY.INE, STORY_CATEGORY.LILPA, STORY_CATEGORY.GOSEGU };

    [Fact]
    public void NewStoryTalksShowsTheStageAndPlaysTheLevelsSong()
    {
        using var folder = new GameFolder(songs: true);
        var output = folder.Play($"{TITLE};key Up;key Return;key Return;key Return;wait 1;key Return;key Return;key Return;wait 1;"
            + "wait 2.5;screen;key Return;wait 2.5;key Return;wait 2.5;screen;wait 5;screen;key Return;wait 2.5;key Return;"
            + "wait 3.5;key Return;wait 1;key Return;wait 1.5;screen;key Return;wait 3");

        // A new story opens with the talk, the next-stage screen and the first level's song.
        Assert.Contains("어서 와 WJMAX의 세계에", output);
        Assert.Contains("NEXT STAGE", output);
        Assert.Contains("세구의 실험실", output);
        Assert.Contains("Level 1 - 고세구 (쉬움)", output);
        Assert.Contains("Messi Lv.1", output);
        Assert.EndsWith("[scene] StoryGame\n[quit]\n", output);
        // The new save starts at level 0 with 5 lives on Easy.
        Assert.Equal((0, 5, STORY_DIFFICULT.Easy), (folder.ReadStory().storyLevel, folder.ReadStory().life, folder.ReadStory().difficult));
    }

    [Fact]
    public void AfterAFailAnEasierModeIsOfferedAndBossStagesAreAnnounced()
    {
        using var folder = new GameFolder(songs: true);
        // Level 8 is a boss stage. The save is written again with isBeforeFail set so that the
        // easier-difficulty offer appears.
        var save = folder.WriteStory(STORY_DIFFICULT.Easy, 8, 150, 5, MEMBERS);
        save.isBeforeFail = true;
        folder.WriteStory(save);
        var output = folder.Play($"{CONTINUE};screen;key Return;wait 1;screen");

        Assert.Contains("[system] <size=150%>BOSS STAGE</size>", output);
        Assert.Contains("[popup] <size=120%>알잘딱</size> / 난이도를 한 단계 내릴까요?", output);
        // The Angel sheet is shown before the difficulty drops, and Messi is shown on the last
        // screen after it.
        Assert.Contains("Angel Lv.", output.Substring(0, output.IndexOf("[system] 난이도가")));
        Assert.Contains("Messi Lv.", output.Substring(output.LastIndexOf("[screen]")));
    }

    [Fact]
    public void StoryPlayTakesDifficultyDamageCardsActAndBossSkillsFire()
    {
        using var folder = new GameFolder(songs: true);
        // The Tree and Snail cards are held on level 0, and no keys are pressed during the song.
        folder.WriteStory(STORY_DIFFICULT.Easy, 0, 150, 5, MEMBERS, CARD.Tree, CARD.Snail);
        var shield = folder.Play($"{CONTINUE};key Return;wait 7.4;screen;wait 12;{Talk(1)};wait 2;key Return;wait 2");
        Assert.Contains("Tree 발동!", shield);
        Assert.Equal(146, folder.ReadStory().hp);   // 참나무가 5초 동안 막고 마지막 하나만 맞는다

        folder.WriteStory(STORY_DIFFICULT.Easy, 2, 150, 5, MEMBERS);
        // On the level 2 boss, all hits avoid note damage, so the boss skill alone halves 150 hp
        // to 75. Play starts at 10.1 s instead of 7.1 s.
        var boss = folder.Play($"{CONTINUE};{PlayMessi(ALL_HITS, 10.1)};wait 12;{Talk(1)};wait 2;key Return;wait 2");
        Assert.Contains("[system] 현재 체력 절반 감소!!", boss);
        Assert.Equal(75, folder.ReadStory().hp);

        folder.WriteStory(STORY_DIFFICULT.Easy, 2, 150, 5, MEMBERS, CARD.Wakcho);
        // Held Wakcho blocks the halving and is removed from the cards once used.
        var blocked = folder.Play($"{CONTINUE};key Return;wait 3.7;screen;wait 17;{Talk(1)};wait 2;key Return;wait 2");
        Assert.DoesNotContain("현재 체력 절반 감소", blocked);
        Assert.Contains("Wakcho 발동!", blocked);
        Assert.DoesNotContain(folder.ReadStory().haveCards, card => card.id == CARD.Wakcho);
    }

    [Fact]
    public void ClearLeadsToTheCardPickAndTheNextLevelDefeatCostsALife()
    {
        using var folder = new GameFolder(songs: true);
        folder.WriteStory(STORY_DIFFICULT.Easy, 0, 150, 5, MEMBERS);
        // A cleared level 0 leads to the card pick and then the Level 2 stage screen.
        var clear = folder.Play($"{CONTINUE};{PlayMessi(ALL_HITS)};wait 12;{Talk(1)};wait 2;screen;key Return;wait 1.5;key Return;wait 10;screen");
        Assert.Contains("좋았어! 첫 곡 성공이야", clear);
        Assert.Contains("보상 카드를 선택하세요", clear);
        Assert.Contains("Level 2 - 아이네 (쉬움)", clear.Substring(clear.LastIndexOf("[screen]")));

        // On Hard with 80 hp and 2 lives, the two unplayed songs each end in defeat.
        folder.WriteStory(STORY_DIFFICULT.Hard, 0, 80, 2, MEMBERS);
        var defeat = folder.Play($"{CONTINUE};key Return;wait 16;{Talk(1)};wait 1;screen;key Return;wait 4;key Return;wait 16;{Talk(1)};wait 4;screen;key Return;wait 5");
        Assert.Contains("Return: 스토리로", defeat);
        Assert.Contains("아아아아아아아아아아아!!!", defeat);
        Assert.EndsWith("[scene] Title\n[quit]\n", defeat);
        // The second defeat uses the last life, and the story data is removed.
        Assert.Equal((0, false), (folder.ReadStory().life, folder.ReadStory().isExistData));
    }

    [Fact]
    public void TheFinalLevelRollsTheCreditsThenTheHiddenBossThenTheEnd()
    {
        using var folder = new GameFolder(songs: true);
        // A cleared level 9 rolls the credits and then opens the hidden boss stage.
        var save = folder.WriteStory(STORY_DIFFICULT.Easy, 9, 150, 5, MEMBERS);
        save.musicState = MUSIC_STATE.Clear;
        folder.WriteStory(save);
        var output = folder.Play($"{CONTINUE};{Talk(2)};wait 9;screen;key Return;wait 5;screen;wait 3;{Talk(2)};wait 5;screen");
        Assert.Contains("플레이해 주셔서 감사합니다!", output);
        Assert.Contains("NEXT STAGE?", output);
        Assert.Contains("Level ??? (쉬움)", output);
        Assert.Contains("[system] <size=150%>HIDDEN BOSS STAGE</size>", output);

        // Level 13 goes straight to the FinalEnd scene.
        save.storyLevel = 13;
        folder.WriteStory(save);
        Assert.Contains("[scene] FinalEnd", folder.Play(CONTINUE));
    }

    [Fact]
    public void TabShowsTheHeldCardsAndAPickedCardIsKept()
    {
        using var folder = new GameFolder(songs: true);
        folder.WriteStory(STORY_DIFFICULT.Easy, 0, 150, 5, MEMBERS, CARD.Tree, CARD.Snail);
        // Holding Tab shows the held cards. After the clear, Right and Return pick the second card
        // on offer.
        var output = folder.Play($"{CONTINUE};wait 1;hold Tab;wait 0.1;screen;release Tab;{PlayMessi(ALL_HITS)};wait 12;{Talk(1)};wait 2;key Right;key Return;wait 2");
        Assert.Contains("Tree Lv.1", output);
        Assert.Contains("Snail Lv.1", output);
        Assert.Contains("[system] 깜찍이 획득!", output);
        // The picked card is announced, and the Snail card already held is at level 2 afterwards.
        Assert.Equal(2, folder.ReadStory().haveCards.Single(card => card.id == CARD.Snail).level);
    }

    [Fact]
    public void PausedStorySongGoesBackToTheStoryOrToTheTitleLosingALife()
    {
        using var folder = new GameFolder(songs: true);
        folder.WriteStory(STORY_DIFFICULT.Easy, 0, 150, 5, MEMBERS);
        // Down, Return from the pause goes back to StoryMain without losing a life.
        var back = folder.Play($"{CONTINUE};key Return;wait 4;key Escape;wait 0.5;screen;key Down;key Return;wait 2");
        Assert.Contains("> 계속하기", back);
        Assert.EndsWith("[scene] StoryMain\n[quit]\n", back);
        Assert.Equal(5, folder.ReadStory().life);

        // Down, Down, Return goes to the title and costs one life, 5 down to 4.
        var title = folder.Play($"{CONTINUE};key Return;wait 4;key Escape;wait 0.5;key Down;key Down;key Return;wait 2");
        Assert.EndsWith("[scene] Title\n[quit]\n", title);
        Assert.Equal(4, folder.ReadStory().life);
    }
}
