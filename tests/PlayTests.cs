/*
 * Plays song select, loading, normal play, pause and result in the built game, and reads the
 * screens and popups from the log. After returns the text from a marker's last appearance, and
 * ScreenAfter returns the first screen block that follows a marker's first appearance. The tests
 * also check what the game saves: PlayerPrefs.json and the encrypted UserRecord.wak.
 */
using Xunit;
using static Keys;

/// <summary>Played in the Player: song select, loading, normal play, pause and result.</summary>
public class PlayTests
{
    /// <summary>
    /// LastIndexOf returns -1 when the marker is absent, and Substring then throws.
    /// </summary>
    private static string After(string output, string marker) => output.Substring(output.LastIndexOf(marker));

    /// <summary>The first screen printed after the marker.</summary>
    internal static string ScreenAfter(string output, string marker)
    {
        // The text keeps the opening [screen] tag but stops before [/screen].
        var rest = output.Substring(output.IndexOf(marker));
        rest = rest.Substring(rest.IndexOf("[screen]"));
        return rest.Substring(0, rest.IndexOf("[/screen]"));
    }

    [Fact]
    public void SongSelectChoosesSongModeAndSpeedThenLoadsTheGame()
    {
        using var folder = new GameFolder(songs: true);
        // Down picks the next song, Right picks the next mode and key 2 raises the speed before
        // the screen is taken.
        var output = folder.Play($"{TITLE};{NORMAL_FIRST};screen;key Down;key Right;key 2;wait 0.2;screen;key Return;wait 3");

        var first = ScreenAfter(output, "[scene] Main");
        Assert.Contains("Pixel Heart", first);
        Assert.Contains("Messi Lv.1", first);
        Assert.Contains("일반", first);
        var chosen = ScreenAfter(output, "Messi Lv.1");
        Assert.Contains("초록 신호", chosen);
        Assert.Contains("Angel Lv.", chosen);
        Assert.Contains("x3.1", chosen);
        Assert.EndsWith("[scene] Game\n[quit]\n", output);
        // The speed shown as x3.1 is saved as 31.
        Assert.Contains("\"USER_SPEED\": 31", File.ReadAllText(Path.Combine(folder.Data, "PlayerPrefs.json")));
    }

    [Fact]
    public void LoadingScreenShowsWhileTheSongLoadsThenFades()
    {
        using var folder = new GameFolder(songs: true);
        // Screens are taken 1 s, 2.5 s and 4.5 s after Return; the first two still show the
        // loading tip.
        var output = folder.Play($"{TITLE};{NORMAL_FIRST};key Return;wait 1;screen;wait 1.5;screen;wait 2;screen");

        var loading = ScreenAfter(output, "[scene] Main");
        Assert.Contains("TIP:", loading);
        Assert.Contains("GOSEGU test", loading);
        Assert.Contains("TIP:", ScreenAfter(output, "[scene] Game"));
        Assert.DoesNotContain("TIP:", output.Substring(output.LastIndexOf("[screen]")));
    }

    [Fact]
    public void NormalPlayJudgesKeysOnTimeAndEndsOnTheResult()
    {
        using var folder = new GameFolder(songs: true);
        // The play screen is taken 0.1 s after the last key, and the result screen comes after two
        // more waits.
        var output = folder.Play($"{TITLE};{NORMAL_FIRST};{PlayMessi(ALL_HITS)};wait 0.1;screen;wait 4;wait 6;screen");

        var play = ScreenAfter(output, "[scene] Game");
        Assert.Contains("350000", play);
        Assert.Contains("PERFECT / PLAY", play);
        Assert.Contains("100.00%", play);
        var result = After(output, "[scene] Result");
        // The result formats the score with a thousands separator, unlike the play screen.
        Assert.Contains("350,000", result);
        Assert.Contains("리카게", result);
        Assert.Contains("대박~~ 진짜 레게노네요!!", result);
        Assert.Contains("INE_01", Directory.GetDirectories(folder.Music).Select(Path.GetFileName));
        Assert.Contains("\"score\": 350000", folder.Decrypt("SaveData", "UserRecord.wak"));
    }

    [Fact]
    public void MissesTakeHpUntilGameOverAndAutoModePlaysItself()
    {
        using var folder = new GameFolder(songs: true);
        // 마지막 곡(WAKGOOD_01)의 Minsu: 14개를 모두 놓치면 체력 1000이 80씩 깎인다.
        var over = folder.Play($"{TITLE};{NORMAL_FIRST};key Up;key Right;key Right;key Right;key Return;wait 16;screen");
        var screen = After(over, "[screen]");
        Assert.Contains("GAME OVER", screen);
        Assert.Contains("다시하기", screen);
        Assert.DoesNotContain("[scene] Result", over);

        // The option changed with X carries into the next run, whose song select shows 오토.
        folder.Play($"{TITLE};key Return;wait 1;key X;key X");
        var auto = folder.Play($"{TITLE};key Return;wait 1;screen;key Return;wait 12.5;screen;wait 4");
        Assert.Contains("오토", After(auto, "[scene] Main"));
        var play = After(auto, "[screen]");
        Assert.Contains("AUTO PLAY", play);
        Assert.Contains("350000", play);
        Assert.Contains("[scene] Result", auto);
    }

    [Fact]
    public void EscapePausesContinueCountsDownAndRetryRestarts()
    {
        using var folder = new GameFolder(songs: true);
        // Escape at 5 s pauses. Return continues with a countdown, and a second pause followed by
        // Down and Return retries.
        var output = folder.Play($"{TITLE};{NORMAL_FIRST};key Return;wait 5;key Escape;wait 0.5;screen;key Return;wait 0.5;screen;wait 3;"
            + "key Escape;wait 0.5;key Down;key Return;wait 2");

        Assert.Contains("[scene] Option (additive)", output);
        Assert.Contains("> 계속하기", ScreenAfter(output, "[scene] Option"));
        // The countdown lines are two spaces and one digit from 1 to 3.
        Assert.Matches(@"(?m)^  [123]$", ScreenAfter(output, "> 계속하기"));
        // The retry loads Game a second time.
        Assert.Equal(2, output.Split("[scene] Game").Length - 1);
    }

    [Fact]
    public void ResultComparesWithTheOldBestAndTabOpensTheSongUrl()
    {
        using var folder = new GameFolder(songs: true);
        // The same song is played with all hits and then with only the first four. A Tab on the
        // second result shows a popup, and after returning to the list, Down picks the next song,
        // which plays. The colour tag is removed so the compared text reads plainly.
        var output = folder.Play($"{TITLE};{NORMAL_FIRST};{PlayMessi(ALL_HITS)};wait 10;key Return;wait 2;{PlayMessi("D F J K - - - -")};wait 10;screen;"
            + "key Tab;wait 0.2;key Return;key Return;wait 2;key Down;key Return;wait 20;key Tab;wait 0.5").Replace("<color=#E62828>", string.Empty);

        // The first screen command in the script comes after the second play, so the first
        // [screen] block is that result.
        var second = output.Substring(output.IndexOf("[screen]"));
        second = second.Substring(0, second.IndexOf("[/screen]"));
        // Four of the eight notes give half of 350000, and the rate is compared against the old
        // best's 100%.
        Assert.Contains("175,000", second);
        Assert.Contains("▼ 50.00%", second);
        Assert.DoesNotContain("NEW", second);
        Assert.Contains("[popup] 동영상 URL이 존재하지 않습니다.", output);
        // Main is entered after the first setup, after the first result and after the second
        // result.
        Assert.Equal(3, output.Split("[scene] Main").Length - 1);
        Assert.Contains("OpenURL https://www.youtube.com/watch?v=wjmaxTest13", output);
    }
}
