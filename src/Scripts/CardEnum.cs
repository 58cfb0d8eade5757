/// <summary>
/// Card, mode and card-type ids; CARD and MODE start None at -1, so Break and Messi are 0 and
/// MODE.Count is 4.
/// </summary>
public enum CARD
{
    None = -1,
    Break,
    Tree,
    Noobpro,
    Snail,
    TrueEye,
    FalseEye,
    Penchi,
    Tool,
    Bmw,
    Water,
    Gomem,
    Subscribe,
    Pop,
    Thief,
    Drops,
    Wakcho,

    Tree2,
    Snail2,
    Break2,
    Tool2,
    Bmw2,
    Noobpro2,
    TrueEye2,
    Wakcho2
}

public enum MODE
{
    None = -1,
    Messi, Angel, Wakgood, Minsu,
    Count

}

public enum CARD_TYPE
{
    Passive1, Passive2, Passive3,
    Debuff, Item, Equip, Nothing
}
