/*
 * Serializable per-song tally of highest combo, hit count and the count of each judgement grade.
 */
using System;

[Serializable]
public struct NoteScore
{
    public int highCombo;
    public int hitCount;

    public int perfect;
    public int great;
    public int good;
    public int bad;
    public int miss;
}
