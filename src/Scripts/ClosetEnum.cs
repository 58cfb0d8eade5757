/// <summary>
/// Closet option enums for game mode and note pattern, each with OFF at zero.
/// </summary>
public enum GAMEMODE
{
    OFF,
    PLUS,
    AUTO,
    MINUS
}

public enum PATTERN
{
    OFF,
    RANDOM_LINE,
    MIRROR
}
