/// <summary>
/// Enums for music category, song result, story step, normal-mode tab, skin and story category.
/// Several reserve -1 for none and end in Count, which equals the number of real entries.
/// </summary>
public enum MUSIC_CATEGORY
{
    None = -1,

    INE,
    JINGBURGER,
    LILPA,
    JURURU,
    GOSEGU,
    VIICHAN,
    ISEDOL,
    WAKGOOD,
    WAKTAVERSE,
    REMIX,
    Short,

    Count
}

public enum MUSIC_STATE
{
    Challenge,
    Clear,
    Fail
}

public enum STORY_STATE
{
    None = -1,

    Invite,
    Main1, Main2, Main3,
    Win1, Win2, Win3,
    Defeat1, Defeat2, Defeat3,
    Clear
}

public enum NORMAL_CATEGORY
{
    All,

    Isedol,
    Wakgood,
    Waktaverse,
    Remix,
    Short,
    New,

    Count
}

/// <summary>
/// DEFAULT takes 0, so each member here is one above its MUSIC_CATEGORY value: INE is 1 here and 0
/// there.
/// </summary>
public enum SKIN_MEMBER
{
    DEFAULT,
    INE,
    JINGBURGER,
    LILPA,
    JURURU,
    GOSEGU,
    VIICHAN,
    ISEDOL,
    WAKGOOD
}

public enum STORY_CATEGORY
{
    DontShow = -1,
    INE,
    JINGBURGER,
    LILPA,
    JURURU,
    GOSEGU,
    VIICHAN,
    ISEDOL,
    WAKGOOD,

    Count,

}
