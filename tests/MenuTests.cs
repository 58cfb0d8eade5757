/*
 * Runs the built game through GameFolder.Play, giving it a script of key and wait commands, and
 * checks the log it returns. The log holds [scene], [popup] and [screen] markers. The tests also
 * check what the game saved: story data through ReadStory and settings through Pref. Saved state
 * carries from one Play call to the next in the same folder.
 */
using Xunit;
using static Keys;

/// <summary>Played in the Player: the title menu, the options and the sync room.</summary>
public class MenuTests
{
    /// <summary>
    /// Down from the selected 일반 모드 moves to the options entry.
    /// </summary>
    private const string OPTION = TITLE + ";key Down;key Return;wait 1";

    [Fact]
    public void TitleMenuStartsTheModesAndTheFirstEntryGoesThroughTheSyncRoom()
    {
        using var folder = new GameFolder(songs: true);
        // Up moves to the story entry, and the first new story passes through the Timming scene
        // before StoryMain.
        var story = folder.Play($"{TITLE};screen;key Up;key Return;wait 0.2;screen;key Return;key Return;wait 1;key Return;key Return;key Return;wait 2");
        Assert.Contains("> 일반 모드", story);
        Assert.Contains("> 새로하기", story);
        Assert.Contains("[scene] Timming\n[scene] StoryMain", story);
        Assert.True(folder.ReadStory().isExistData);

        // The seeded story is Normal, so reading Easy afterwards shows that the new start replaced
        // it.
        folder.WriteStory(STORY_DIFFICULT.Normal, 5, 100, 3, new[] { STORY_CATEGORY.INE, STORY_CATEGORY.LILPA, STORY_CATEGORY.GOSEGU });
        var again = folder.Play($"{TITLE};key Up;key Return;wait 0.2;screen;key Up;key Return;key Return;wait 0.2;key Right;key Return;wait 0.2;key Return;wait 0.2;key Return;wait 2");
        Assert.Contains("> 이어하기", again);
        Assert.Contains("[popup] <size=40>경고</size> / 기존 플레이 데이터가 있습니다. / 삭제 후 새로 시작하시겠습니까?", again);
        Assert.Contains("[scene] StoryMain", again);
        Assert.Equal((STORY_DIFFICULT.Easy, 5), (folder.ReadStory().difficult, folder.ReadStory().life));

        // Three Downs from the title reach the credits entry.
        var credit = folder.Play($"{TITLE};key Down;key Down;key Down;key Return;wait 0.2;screen;key Return;wait 0.2;key Down;key Down;key Down;key Down;key Return;wait 2;screen");
        Assert.Contains("WJMAX 제작진", credit);
        Assert.Single(credit.Split("[screen]").Skip(1));   // 종료하면 마지막 명령은 받지 않는다
    }

    [Fact]
    public void OptionsMoveWithinRangeAreKeptAndDeletingStoryDataAsksFirst()
    {
        using var folder = new GameFolder(songs: true);
        folder.WriteStory(STORY_DIFFICULT.Normal, 5, 100, 3, new[] { STORY_CATEGORY.INE, STORY_CATEGORY.LILPA, STORY_CATEGORY.GOSEGU });
        // One long run sets master volume to 0, BGM to 8 and fullscreen mode to 1. It rebinds key
        // 0 of the 4-key layout to K and deletes the story data after the confirm popup.
        folder.Play($"{OPTION};key Up;key Up;key Up;key Up;key Up;key Return;wait 0.3;key Left;key Left;key Left;key Left;key Down;key Right;"
            + "key Down;key Down;key Down;key Down;key Return;wait 0.3;key Up;key Up;key Up;key Up;key Return;wait 0.3;key Right;key Right;"
            + "key Down;key Down;key Down;key Return;wait 0.3;key Up;key Up;key Return;wait 0.3;key Return;wait 0.2;key K;wait 0.5;"
            + "key Down;key Down;key Down;key Down;key Return;wait 0.3;key Up;key Return;wait 0.3;key Return;wait 0.2;screen;key Return;wait 0.5");

        Assert.Equal((0, 8, 1), (folder.Pref("VOLUMN_MASTER"), folder.Pref("VOLUMN_BGM"), folder.Pref("FULLSCREEN_MODE")));
        // Giving key 0 the K that key 3 had moves key 0's D to key 3.
        Assert.Equal(((int)UnityEngine.KeyCode.K, (int)UnityEngine.KeyCode.D), (folder.Pref("KEY_4_0"), folder.Pref("KEY_4_3")));
        Assert.False(folder.ReadStory().isExistData);

        // The second run reads the saved options back from the screens: ten empty cells for master
        // 0, eight filled for BGM 8, and K on the rebound key.
        var kept = folder.Play($"{OPTION};key Up;key Up;key Up;key Up;key Up;key Return;wait 0.3;screen;key Down;key Down;key Down;key Down;key Down;key Return;"
            + "key Up;key Up;key Return;wait 0.3;screen");
        Assert.Contains("□□□□□□□□□□", kept);
        Assert.Contains("■■■■■■■■□□", kept);
        Assert.Contains("> K\n", kept);
    }

    [Fact]
    public void SyncRoomGuidesTheFirstVisitChangesSyncAndGoesBack()
    {
        using var folder = new GameFolder(songs: true);
        // The first entry asks for confirmation and shows the guide, and the two Right presses
        // raise the sync.
        var first = folder.Play($"{OPTION};key Return;wait 0.6;key Return;wait 1.5;screen;key Return;key Return;key Right;key Right;wait 0.1;screen;key Return;wait 2");
        Assert.Contains("[popup] 싱크 조절 룸으로 입장할까요?", first);
        Assert.Contains("싱크 조절 룸입니다.", first);
        Assert.Contains("+10ms", first);
        Assert.EndsWith("[scene] Title\n[quit]\n", first);
        Assert.Equal(10, folder.Pref("SYNC_MILLISEC"));

        // On a later entry into normal mode, the sync room shows no guide, and Escape there opens
        // the Option scene.
        var again = folder.Play($"{TITLE};key Return;wait 1.5;screen;key Escape;wait 0.5;screen;key Return;wait 0.5;key Left;key Return;wait 2");
        Assert.DoesNotContain("싱크 조절 룸입니다.", again);
        Assert.Contains("←/→ 싱크 조절  Return: 나가기", again);
        Assert.Contains("> 계속하기", PlayTests.ScreenAfter(again, "[scene] Option"));
        Assert.EndsWith("[scene] Main\n[quit]\n", again);
        // The two Rights gave 10 and one Left gives 5, so each press moves the sync by 5 ms.
        Assert.Equal(5, folder.Pref("SYNC_MILLISEC"));
    }
}
