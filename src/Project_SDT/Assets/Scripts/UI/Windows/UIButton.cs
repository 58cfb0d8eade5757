/*
 * Holds one button's selected and locked state plus its arrow-key neighbours, so a menu controller
 * can ask OnArrow which button to move to and call Submit on the current one. Left and right go
 * through virtual hooks that subclasses can override, while every other key is a plain lookup in
 * the neighbour map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIButton : MonoBehaviour
{
    [SerializeField] private GameObject selectObject;
    [SerializeField] private GameObject lockObject;
    [SerializeField] private UnityEvent onClick;

    /// <summary>
    /// One neighbour per key; setting a key again replaces the earlier button.
    /// </summary>
    private readonly Dictionary<KeyCode, UIButton> navigation = new Dictionary<KeyCode, UIButton>();

    public bool isLock { get; private set; }
    public bool isSelected { get; private set; }

    public void SetNavigation(UIButton button, KeyCode key)
    {
        navigation[key] = button;
    }

    public UIButton GetNavigation(KeyCode key)
    {
        // A key with no neighbour gives null, which OnArrow passes on to mean no move.
        return navigation.TryGetValue(key, out var button) ? button : null;
    }

    protected virtual UIButton OnArrowLeft()
    {
        return GetNavigation(KeyCode.LeftArrow);
    }

    protected virtual UIButton OnArrowRight()
    {
        return GetNavigation(KeyCode.RightArrow);
    }

    /// <summary>
    /// 방향키 입력. 다음에 선택될 버튼을 반환한다. (없으면 null)
    /// </summary>
    public UIButton OnArrow(KeyCode key)
    {
        switch (key)
        {
            case KeyCode.LeftArrow:
                return OnArrowLeft();
            case KeyCode.RightArrow:
                return OnArrowRight();
            default:
                return GetNavigation(key);
        }
    }

    public void SwitchLock(bool isLock)
    {
        this.isLock = isLock;
        if (lockObject != null)
        {
            lockObject.SetActive(isLock);
        }
    }

    public void Select(bool isSelected)
    {
        this.isSelected = isSelected;
        if (selectObject != null)
        {
            selectObject.SetActive(isSelected);
        }
    }

    public void Submit()
    {
        // A locked button does nothing here: it plays no confirm sound and does not invoke
        // onClick.
        if (isLock)
        {
            return;
        }

        AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
        onClick?.Invoke();
    }
}
