/// <summary>
/// Shared enums for closet options, note kinds, ranks, story difficulty, beat meter, key count,
/// display mode and refresh rates.
/// </summary>
public enum CLOSET
{
    MODE,
    PATTERN,
    RATE,
    CIRCLE_NOTE
}

public enum NOTE
{
    Single,
    Long
}

public enum RANK
{
    /// <summary>
    /// Mark at -2 puts None at -1 and Noob at 0.
    /// </summary>
    Mark = -2,
    None,
    Noob,
    Chicken,
    Pro,
    Bob,
    Hacker,
    Kagae
}

public enum STORY_DIFFICULT
{
    Easy,
    Normal,
    Hard,
    Hell,

    Count,
}

public enum BEAT_METER
{
    None = -1,
    BEAT3,
    BEAT4
}

public enum KEY
{
    Key4,
    Key5
}

public enum DISPLAY_MODE
{
    FullScreen,
    Window,
    Count,
}

public enum REFRESH_RATE
{
    RATE60,
    RATE90,
    RATE120,
    RATE144,
    RATE165,
    RATE180,
    RATE200,
    RATE240,
    COUNT
}
