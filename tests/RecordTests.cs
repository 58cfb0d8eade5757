/*
 * Checks UserRecordBundle.OnRecord against the bundle selected on User.Instance. OnRecord returns
 * true when the play raises the best score or the best rate, and it sets the old best and the
 * new-record flags on the ResultData. Records are kept per song, mode and plus flag. Load reads
 * the saved records back.
 */
using UnityEngine;
using Xunit;

/// <summary>Best records per song, mode and plus mode, and the new-record flags the result screen shows.</summary>
public class RecordTests
{
    /// <summary>
    /// Only score, rate and rank are set; OnRecord reads these fields.
    /// </summary>
    private static ResultData Play(int score, float rate, RANK rank)
    {
        var result = ScriptableObject.CreateInstance<ResultData>();
        result.score = score;
        result.rate = rate;
        result.rank = rank;
        return result;
    }

    [Fact]
    public void NewRecordsAreFlaggedAgainstTheOldBestAndKeptPerMode()
    {
        using var folder = new GameFolder();
        // Two sheets let ChangeMode switch to Angel later.
        var sheets = new[] { new MusicSheet(new MusicSheet.SheetData { mode = MODE.Messi }), new MusicSheet(new MusicSheet.SheetData { mode = MODE.Angel }) };
        User.Instance.selectedBundle = new PlayMusicBundle("INE_01", "INE_01", "", "", new MusicInfo(), "", "", "", null, sheets);
        var records = ScriptableObject.CreateInstance<UserRecordBundle>();
        records.Load();

        var first = Play(200000, 80f, RANK.Chicken);
        Assert.True(records.OnRecord(first, false));
        Assert.Equal((0, true, true), (first.oldHighScore.score, first.isNewScore, first.isNewRate));

        var lower = Play(100000, 90f, RANK.Pro);
        Assert.True(records.OnRecord(lower, false));
        Assert.Equal((200000, false, true), (lower.oldHighScore.score, lower.isNewScore, lower.isNewRate));

        // 150000 and 85 beat neither the best score of 200000 nor the best rate of 90, so nothing
        // is recorded as new.
        var same = Play(150000, 85f, RANK.Chicken);
        Assert.False(records.OnRecord(same, false));
        Assert.Equal(90f, same.oldHighScore.rate);

        Assert.True(records.OnRecord(Play(250000, 85f, RANK.Chicken), false));

        // The plus flag keeps a separate record, so even a score of 1 is a first record there.
        Assert.True(records.OnRecord(Play(1, 1f, RANK.Noob), true));
        User.Instance.selectedBundle.ChangeMode(MODE.Angel);
        Assert.True(records.OnRecord(Play(1, 1f, RANK.Noob), false));

        var reloaded = ScriptableObject.CreateInstance<UserRecordBundle>();
        reloaded.Load();
        var best = reloaded.GetRecord("INE_01", MODE.Messi, false);
        // The best score comes from the fourth play and the best rate from the second, with the
        // rank of that 90% play. The play count of 4 includes the play that set nothing new.
        Assert.Equal((250000, 90f, RANK.Pro, 4), (best.bestScore.score, best.bestScore.rate, best.rank, best.playCount));
        Assert.Null(reloaded.GetRecord("INE_02", MODE.Messi, false));
    }
}
