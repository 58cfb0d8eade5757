/*
 * Holds one player's play options and equipped cards as a serializable value, with left/right
 * stepping for option screens. ChangeOption moves a setting one step within its bounds,
 * GetOptionArrow reports which arrows those same bounds allow, and GetOptionStr gives the label
 * for the current value. Cards are kept in equipCard and matched by id, and isApplyCardModes holds
 * one flag per MODE; IsEquipMode needs both a set flag and at least one card. Save and Load do no
 * I/O themselves but call the delegates passed to RegestedEvent, so that call must come first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Closet
{
    public GAMEMODE gameMode;
    public PATTERN pattern;
    public bool isShowRate;
    public bool isCircleNote;   // 미구현.
    public SKIN_MEMBER skinType;
    public SKIN_MEMBER noteType;
    public int randomLevelMin;
    public int randomLevelMax;
    /// <summary>
    /// Cards are matched by id. EquipCard does not check for an existing entry, so the same id can
    /// appear twice.
    /// </summary>
    public List<HaveCard> equipCard;
    /// <summary>
    /// Indexed by (int)MODE. Reset sizes it to MODE.Count.
    /// </summary>
    public bool[] isApplyCardModes;

    /// <summary>
    /// These are set only through RegestedEvent and are not part of Copy, so a copied Closet keeps
    /// its own callbacks.
    /// </summary>
    private Action onSave;
    private Action onLoad;

    public bool isPlusMode
    {
        get { return gameMode == GAMEMODE.PLUS; }
    }

    public bool IsEquipMode(MODE mode)
    {
        // True only when this mode's flag is set and at least one card is equipped. An empty list
        // turns card effects off for every mode.
        return isApplyCardModes[(int)mode] && equipCard.Count > 0;
    }

    public Closet()
    {
        Reset();
    }
    public void Copy(Closet closet)
    {
        gameMode = closet.gameMode;
        pattern = closet.pattern;
        isShowRate = closet.isShowRate;
        isCircleNote = closet.isCircleNote;
        skinType = closet.skinType;
        noteType = closet.noteType;
        randomLevelMin = closet.randomLevelMin;
        randomLevelMax = closet.randomLevelMax;
        // A new list, so adding or removing cards here leaves the source list untouched. The
        // HaveCard entries themselves are shared with the source.
        equipCard = new List<HaveCard>(closet.equipCard);
        // Clone gives an independent flag array.
        isApplyCardModes = (bool[])closet.isApplyCardModes.Clone();
    }
    public void RegestedEvent(Action onSave, Action onLoad)
    {
        this.onSave = onSave;
        this.onLoad = onLoad;
    }
    public void Reset()
    {
        gameMode = GAMEMODE.OFF;
        pattern = PATTERN.OFF;
        isShowRate = true;
        isCircleNote = false;
        skinType = SKIN_MEMBER.DEFAULT;
        noteType = SKIN_MEMBER.DEFAULT;
        randomLevelMin = 1;
        randomLevelMax = 15;
        equipCard = new List<HaveCard>();
        isApplyCardModes = new bool[(int)MODE.Count];
        // Writing indices 0 to 3 needs MODE.Count to be at least 4. Of those, only index 3 starts
        // enabled.
        isApplyCardModes[0] = false;
        isApplyCardModes[1] = false;
        isApplyCardModes[2] = false;
        isApplyCardModes[3] = true;
    }

    #region Option
    /// <summary>
    /// 옵션 변경 함수.
    /// </summary>
    /// <param name="type">옵션 종류.</param>
    /// <param name="isLeft">false는 Right방향.</param>
    /// <returns>변경이 이루어졌는지 반환합니다.</returns>
    public bool ChangeOption(CLOSET type, bool isLeft)
    {
        switch(type)
        {
            case CLOSET.MODE:
            {
                // gameMode is kept within 0..2. Left steps down and right steps up, and a step
                // past either end returns false with no change; for example, at 2 with isLeft
                // false nothing happens.
                if((int)gameMode > 0 && isLeft)
                {
                    // 앞으로.
                    gameMode = (GAMEMODE)((int)gameMode - 1);
                    return true;
                }
                if((int)gameMode < 2 && !isLeft)
                {
                    // 뒤로.
                    gameMode = (GAMEMODE)((int)gameMode + 1);
                    return true;
                }
                break;
            }
            case CLOSET.PATTERN:
            {
                // Same bounded stepping as MODE, over PATTERN values 0..2.
                if((int)pattern > 0 && isLeft)
                {
                    // 앞으로.
                    pattern = (PATTERN)((int)pattern - 1);
                    return true;
                }
                if((int)pattern < 2 && !isLeft)
                {
                    // 뒤로.
                    pattern = (PATTERN)((int)pattern + 1);
                    return true;
                }
                break;
            }
            case CLOSET.RATE:
            {
                // Left always means off and right means on, so pressing toward the current state
                // returns false.
                if(isShowRate && isLeft)
                {
                    isShowRate = false;
                    return true;
                }
                if(!isShowRate && !isLeft)
                {
                    isShowRate = true;
                    return true;
                }
                break;
            }
            case CLOSET.CIRCLE_NOTE:
            {
                if(isCircleNote && isLeft)
                {
                    isCircleNote = false;
                    return true;
                }
                if(!isCircleNote && !isLeft)
                {
                    isCircleNote = true;
                    return true;
                }
                break;
            }
        }
        // Also reached for any CLOSET value not handled above.
        return false;
    }
    public string GetOptionStr(CLOSET type)
    {
        string output = string.Empty;
        switch(type)
        {
            case CLOSET.MODE:
            {
                // Indexed by gameMode, so this relies on ChangeOption keeping it within 0..2.
                string[] tempStr = new string[3] { "일반", "플러스", "오토" };
                output = tempStr[(int)gameMode];
                break;
            }
            case CLOSET.PATTERN:
            {
                // A fixed label regardless of the stored pattern value.
                output = "LOCK";
                break;
            }
            case CLOSET.RATE:
            {
                output = isShowRate ? "출력" : "미출력";
                break;
            }
            case CLOSET.CIRCLE_NOTE:
            {
                output = "LOCK";
                break;
            }
        }
        return output;
    }
    /// <summary>
    /// 옵션 화살표.
    /// </summary>
    /// <param name="type">옵션 타입.</param>
    /// <param name="isLeft">화살표가 나타날지 여부</param>
    /// <param name="isRight">화살표가 나타날지 여부.</param>
    public void GetOptionArrow(CLOSET type, out bool isLeft, out bool isRight)
    {
        switch(type)
        {
            case CLOSET.MODE:
            {
                // Mirrors the bounds in ChangeOption, so an arrow shows exactly when a step in
                // that direction would succeed.
                isLeft = ((int)gameMode > 0);
                isRight = ((int)gameMode < 2);
                return;
            }
            case CLOSET.PATTERN:
            {
                // Both arrows are hidden here even though ChangeOption can still change this
                // value.
                isLeft = false;
                isRight = false;
                return;
            }
            case CLOSET.RATE:
            {
                isLeft = isShowRate;
                isRight = !isShowRate;
                return;
            }
            case CLOSET.CIRCLE_NOTE:
            {
                isLeft = false;
                isRight = false;
                return;
            }
        }
        // Types not listed fall through with both arrows hidden.
        isLeft = false;
        isRight = false;
    }
    #endregion

    #region Card
    // 카드 장착 해제 함수.
    public void EquipCard(Card card)
    {
        equipCard.Add(new HaveCard(card));
    }
    public void UnEquipCard(Card card)
    {
        for(int i = 0; i < equipCard.Count; i++)
        {
            // Only the first entry with a matching id is removed, and nothing happens if none
            // matches.
            if(equipCard[i].id == card.id)
            {
                equipCard.RemoveAt(i);
                return;
            }
        }
        return;
    }
    public bool IsEquipCard(Card card)
    {
        for(int i = 0; i < equipCard.Count; i++)
        {
            if(equipCard[i].id == card.id)
            {
                return true;
            }
        }
        return false;
    }
    public HaveCard GetHaveCard(CARD id)
    {
        for(int i = 0; i < equipCard.Count; i++)
        {
            if(equipCard[i].id == id)
            {
                return equipCard[i];
            }
        }
        // Null means the id is not equipped, so callers must check before use.
        return null;
    }
    public void SwitchApplyMode(int index)
    {
        // The index is not range-checked against MODE.Count.
        isApplyCardModes[index] = !isApplyCardModes[index];
    }
    public bool IsApplyMode(MODE mode)
    {
        return isApplyCardModes[(int)mode];
    }
    #endregion

    /// <summary>
    /// Calls the delegate given to RegestedEvent; if none was registered, the call throws.
    /// </summary>
    public void Save()
    {
        // 이벤트 실행.
        onSave();
    }
    public void Load()
    {
        // 이벤트 실행.
        onLoad();
    }
}
