/*
 * Holds one play's result, plus the previous best as a CompareScore. CompareScore's minus operator
 * subtracts field by field, so ConvertCompare of the new result minus oldHighScore gives the
 * change in every count, rate and score.
 */
using UnityEngine;

[System.Serializable]
public struct CompareScore
{
    public NoteScore noteScore;
    public float rate;
    public int score;

    /// <summary>
    /// Each field is new minus old: a score of 900000 against 850000 gives 50000, and a negative
    /// value means a drop.
    /// </summary>
    public static CompareScore operator -(CompareScore newScore, CompareScore oldScore)
    {
        var result = new CompareScore();

        result.noteScore.highCombo = newScore.noteScore.highCombo - oldScore.noteScore.highCombo;
        result.noteScore.hitCount = newScore.noteScore.hitCount - oldScore.noteScore.hitCount;
        result.noteScore.perfect = newScore.noteScore.perfect - oldScore.noteScore.perfect;
        result.noteScore.great = newScore.noteScore.great - oldScore.noteScore.great;
        result.noteScore.good = newScore.noteScore.good - oldScore.noteScore.good;
        result.noteScore.bad = newScore.noteScore.bad - oldScore.noteScore.bad;
        result.noteScore.miss = newScore.noteScore.miss - oldScore.noteScore.miss;
        result.rate = newScore.rate - oldScore.rate;
        result.score = newScore.score - oldScore.score;

        return result;
    }
}

public class ResultData : ScriptableObject
{
    public RANK rank;

    public int maxCombo;

    public NoteScore noteScore;

    public float rate;

    public int score;

    public bool isFullCombo;

    public bool isNewRate;
    public bool isNewScore;

    [Header("Compare Note Score")]
    public CompareScore oldHighScore;

    /// <summary>
    /// Auto play keeps no result; this only resets fields as Init does, leaving rank Noob.
    /// </summary>
    public void AutoClear()
    {
        Init();
    }

    public void Init()
    {
        this.rank = RANK.Noob;
        this.noteScore = new NoteScore();
        this.rate = 0f;
        this.score = 0;
        this.isFullCombo = false;
        this.isNewRate = false;
        this.isNewScore = false;
        this.oldHighScore = new CompareScore();
    }

    /// <summary>
    /// Only noteScore, rate and score go into the comparison; rank, maxCombo and the flags are left
    /// out.
    /// </summary>
    public CompareScore ConvertCompare()
    {
        return new CompareScore()
        {
            noteScore = noteScore,
            rate = rate,
            score = score,
        };
    }
}
