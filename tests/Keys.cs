/// <summary>Player commands for the paths the Player tests share (";" separates commands).</summary>
public static class Keys
{
    /// <summary>The no-server popup confirmed, any key pressed: the title menu, "일반 모드" selected.</summary>
    public const string TITLE = "wait 2;key Return;wait 2.5;key Return;wait 0.2";

    /// <summary>From the title menu into normal mode; the first time passes the sync room's three pages.</summary>
    public const string NORMAL_FIRST = "key Return;wait 1;key Return;key Return;key Return;wait 1";

    /// <summary>Return on the song select, then the keys of the Messi sheet's eight notes (every 750 ms from 2000 ms) on time.</summary>
    public static string PlayMessi(string keys, double start = 7.1) =>
        $"key Return;wait {start};" + string.Join(";wait 0.7167;", keys.Split(' ').Select(key => key == "-" ? "wait 0.0333" : "key " + key));

    /// <summary>
    /// This is one key per note. In PlayMessi, 0.7167 s between keys plus the 0.0333 s that a "-"
    /// waits make up the 0.75 s note spacing.
    /// </summary>
    public const string ALL_HITS = "D F J K D F J K";
    /// <summary>
    /// Each "-" waits instead of pressing, so no note is hit while the timing of the rest stays
    /// unchanged.
    /// </summary>
    public const string NO_HITS = "- - - - - - - -";

    /// <summary>Return through as many rows of a story talk.</summary>
    public static string Talk(int rows) => string.Join(";", Enumerable.Repeat("wait 2.5;screen;key Return", rows));
}
