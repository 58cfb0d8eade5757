/*
 * Checks the scoring and timing of Judgement. Judgement.Record is built with the judge that breaks
 * the combo and two counts, then fed pairs of judges through AddJudge, either read directly or
 * copied into a ResultData by SetupResult. The window tests follow a fixed order. Judge builds a
 * component for a game mode, then Setup runs, then TryJudgeAt reaches the private TryJudge by
 * reflection after the shared Music instance is pointed at an AudioSource whose time stands for
 * the key press.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using JUDGE = Judgement.JUDGE;

/// <summary>Scoring, rate and rank of a play, and the judgement windows of each play mode.</summary>
public class JudgementTests
{
    /// <summary>
    /// Each call gives SetupResult a new ResultData, so no values carry over from an earlier
    /// assertion.
    /// </summary>
    private static ResultData Result(Judgement.Record record)
    {
        var result = ScriptableObject.CreateInstance<ResultData>();
        record.SetupResult(result);
        return result;
    }

    [Fact]
    public void AllPerfectGivesMaxScoreFullComboAndTopRank()
    {
        // Miss is the judge that breaks the combo here, and both counts are 4, matching the four
        // AddJudge calls below.
        var record = new Judgement.Record(JUDGE.Miss, 4, 4);
        for (int i = 0; i < 4; i++)
            record.AddJudge(JUDGE.Perfect, JUDGE.Perfect);

        var result = Result(record);
        // Four Perfects give the full 350000, a rate of 100 and a high combo equal to the note
        // count.
        Assert.Equal((350000, 100f, 4), (result.score, result.rate, result.noteScore.highCombo));
        Assert.True(result.isFullCombo);
        Assert.Equal(RANK.Kagae, result.rank);
    }

    [Fact]
    public void MixedJudgesWeightScoreAndRateAndMissBreaksCombo()
    {
        // Weights are Perfect 10, Great 7, Good 4, Bad 1 and Miss 0, so the rate is
        // (10+7+1+0+4)/50 = 44%.
        var record = new Judgement.Record(JUDGE.Miss, 5, 5);
        foreach (var judge in new[] { JUDGE.Perfect, JUDGE.Great, JUDGE.Bad, JUDGE.Miss, JUDGE.Good })
            record.AddJudge(judge, judge);

        var result = Result(record);
        Assert.Equal(44f, result.rate, 2);
        // InRange allows for float rounding around 70000 * 2.2 = 154000.
        Assert.InRange(result.score, 153999, 154001);   // 350000 / 5 * (1 + 0.7 + 0.1 + 0.4)
        // Perfect, Great and Bad build a combo of 3 before the Miss, Good restarts it at 1, and
        // the four non-Miss judges are the hit count.
        Assert.Equal((3, 4, 1), (result.noteScore.highCombo, result.noteScore.hitCount, result.noteScore.miss));
        Assert.False(result.isFullCombo);
        // A rate of 44 is far below the 75 that gives Chicken.
        Assert.Equal(RANK.Noob, result.rank);
    }

    [Theory]
    [InlineData(74.99f, RANK.Noob)]
    [InlineData(75f, RANK.Chicken)]
    [InlineData(90.99f, RANK.Pro)]
    [InlineData(96f, RANK.Bob)]
    [InlineData(99.5f, RANK.Hacker)]
    public void RankFollowsRateThresholds(float rate, RANK rank)
    {
        // 정확도만 맞춘 기록: Perfect(10)와 Great(7) 비율로 원하는 정확도를 만든다.
        int total = 10000, perfect = (int)System.Math.Round((rate * total / 10 - 7 * total) / 3);
        // The formula above solves (3p + 7t) * 10 / t = rate for p; for 75 it gives p = 1667 and a
        // rate of 75.001, and for 74.99 it gives 1663 and 74.989, so each case lands on the
        // intended side of its rank.
        var record = new Judgement.Record(JUDGE.Miss, total, total);
        for (int i = 0; i < total; i++)
            record.AddJudge(i < perfect ? JUDGE.Perfect : JUDGE.Great, i < perfect ? JUDGE.Perfect : JUDGE.Great);
        Assert.Equal(rank, Result(record).rank);
    }

    [Fact]
    public void PlusModeCutsComboAtBadAndLongNoteTicksCountComboWithoutScore()
    {
        // Plus mode passes Bad as the combo-breaking judge; the tests show 2 counted for score and
        // 4 for combo.
        var record = new Judgement.Record(JUDGE.Bad, 2, 4);
        // None as the second judge adds to the combo but not to the score, as the next assertion
        // shows.
        record.AddJudge(JUDGE.Perfect, JUDGE.None);
        record.AddJudge(JUDGE.Perfect, JUDGE.None);
        Assert.Equal((2, 0), (record.Combo, record.Score));
        record.AddJudge(JUDGE.Perfect, JUDGE.Perfect);
        record.AddJudge(JUDGE.Bad, JUDGE.Bad);
        // Bad resets the combo in this mode, where in normal mode only Miss does.
        Assert.Equal(0, record.Combo);
        // Only the two scored judges count: (10 + 1) / 20 = 55%.
        Assert.Equal(55f, record.Rate, 2);
    }

    /// <summary>
    /// The ClosetBundle carries the game mode, and Build.Set hands it to the new component as
    /// closetBundle before Setup reads it.
    /// </summary>
    private static Judgement Judge(GAMEMODE mode)
    {
        var closet = ScriptableObject.CreateInstance<ClosetBundle>();
        closet.closet.gameMode = mode;
        var judgement = new GameObject("Judgement").AddComponent<Judgement>();
        return Build.Set(judgement, new { closetBundle = closet });
    }

    /// <summary>
    /// The press is expressed as audio time: Music.SYNC_MILLISEC is added to the press milliseconds
    /// and the sum is turned into seconds. startDelayTime is zeroed so nothing else shifts that
    /// time. Every call re-initialises the shared Music.Instance with a new AudioSource.
    /// </summary>
    private static JUDGE TryJudgeAt(Judgement judgement, double noteMilliSec, double pressMilliSec)
    {
        var audio = new GameObject("Audio").AddComponent<AudioSource>();
        Music.Instance.InitMusic(audio, null);
        Music.Instance.startDelayTime = 0;
        audio.time = (float)((pressMilliSec + Music.SYNC_MILLISEC) / 1000.0);
        Build.Set(judgement, new { music = Music.Instance });
        var tryJudge = typeof(Judgement).GetMethod("TryJudge", BindingFlags.Instance | BindingFlags.NonPublic);
        return (JUDGE)tryJudge.Invoke(judgement, new object[] { noteMilliSec, 1.0 });
    }

    [Fact]
    public void WindowsNarrowInPlusModeAndWidenWithTrueEye()
    {
        using var folder = new GameFolder();
        var normal = Judge(GAMEMODE.OFF);
        normal.Setup();
        var plus = Judge(GAMEMODE.PLUS);
        plus.Setup();
        var minus = Judge(GAMEMODE.MINUS);
        minus.Setup();
        // Plus narrows the Perfect window by 25.005 ms and minus widens it by the same amount.
        Assert.Equal((66.68, 41.675, 91.685), (normal.GetPerfectJudgeMilliSec(), plus.GetPerfectJudgeMilliSec(), minus.GetPerfectJudgeMilliSec()));

        // 60 ms late is inside the 66.68 ms normal window.
        Assert.Equal(JUDGE.Perfect, TryJudgeAt(normal, 1000, 1060));
        // 50 ms late is beyond plus mode's 41.675 ms, so it falls to Great.
        Assert.Equal(JUDGE.Great, TryJudgeAt(plus, 1000, 1050));
        Assert.Equal(JUDGE.Great, TryJudgeAt(normal, 1000, 920));
        // 160 ms late still counts as Miss in normal mode, but 200 ms gives None, meaning no
        // judgement at all.
        Assert.Equal(JUDGE.Miss, TryJudgeAt(normal, 1000, 1160));
        Assert.Equal(JUDGE.None, TryJudgeAt(normal, 1000, 1200));
        // Plus gives None at 120 ms, so its outer window is narrower as well.
        Assert.Equal(JUDGE.None, TryJudgeAt(plus, 1000, 1120));

        // A 10% rate widens the window to 66.68 * 1.1 = 73.348 ms, which now takes a press 70 ms
        // late as Perfect.
        normal.UpdateJudgeMillSecRate(10);
        Assert.Equal(66.68 * 1.1, normal.GetPerfectJudgeMilliSec(), 3);
        Assert.Equal(JUDGE.Perfect, TryJudgeAt(normal, 1000, 1070));
    }
}
