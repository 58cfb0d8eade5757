/// <summary>
/// Small enums for a plus, equal or minus sign and for the top menu's File and Edit entries.
/// </summary>
public enum NUMSIGN
{
    Plus,
    Equal,
    Minus
}

public enum TOP_MENU
{
    File,
    Edit,
}
