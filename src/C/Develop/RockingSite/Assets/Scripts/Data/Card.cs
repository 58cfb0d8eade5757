/*
 * Card data whose effect number comes from a per-level table: Value picks the entry for the
 * current level, Description formats it into the text, and LevelUp stops at the table length.
 */
using UnityEngine;

[System.Serializable]
public class Card
{
    public CARD id;
    public CARD_TYPE type;
    public Sprite sprite;
    public bool isHave;         // true : 소지하는 카드, false : 즉시 사용하는 카드
    public float weight;        // 가챠 가중치
    public string name;
    public string description;  // {0} 자리에 현재 레벨의 수치
    public int[] values;        // 레벨별 수치
    public int level;

    public Card(CARD id, CARD_TYPE type, Sprite sprite, bool isHave, float weight, string name, string description, int[] values)
    {
        this.id = id;
        this.type = type;
        this.sprite = sprite;
        this.isHave = isHave;
        this.weight = weight;
        this.name = name;
        this.description = description;
        this.values = values;
        this.level = 1;
    }

    public int maxLevel => values.Length;

    /// <summary>
    /// Level is clamped into the table. With values {10, 20, 30}, level 1 gives 10, level 5 gives
    /// 30 and level 0 gives 10; an empty table gives 0.
    /// </summary>
    public int Value => values.Length == 0 ? 0 : values[Mathf.Clamp(level - 1, 0, values.Length - 1)];

    public string Description => string.Format(description, Value);

    public void LevelUp()
    {
        if (level < maxLevel)
            level++;
    }

    public Card GetCopy()
    {
        // Shallow copy: level is copied by value, but the values array and the sprite are shared
        // with the original.
        return (Card)MemberwiseClone();
    }
}
