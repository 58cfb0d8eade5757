/*
 * Keyboard menu over a fixed set of UIButtons. Enabling it picks a starting button. While the
 * window is topmost, Update moves the highlight with the arrow keys and submits on Return, and
 * ChangeCurrent keeps one button highlighted and plays a move sound.
 */
using System.Linq;
using UnityEngine;

public class MenuWindow : MonoBehaviour
{
    [SerializeField] private UIButton[] buttons;

    public int firstIndex;

    protected bool isLockUpdate;

    private UIButton current;

    protected virtual void OnEnable()
    {
        var actives = buttons.Where(button => button.gameObject.activeSelf).ToArray();
        foreach (var button in buttons)
        {
            button.Select(false);
        }

        // firstIndex is used only if it is in range and that button is active. Otherwise the first
        // active button in array order is used, or null, in which case Update ignores all input.
        current = firstIndex >= 0 && firstIndex < buttons.Length && buttons[firstIndex].gameObject.activeSelf
            ? buttons[firstIndex] : actives.FirstOrDefault();
        current?.Select(true);
    }

    protected void Update()
    {
        // 이 메뉴 위에 팝업 같은 다른 창이 열려 있으면 입력을 받지 않는다.
        if (isLockUpdate || current == null || !Windows.IsTop(transform))
            return;

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            Move(KeyCode.UpArrow, -1);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            Move(KeyCode.DownArrow, 1);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            // Left and right move only where the current button's OnArrow names a target; there is
            // no fallback.
            var key = Input.GetKeyDown(KeyCode.LeftArrow) ? KeyCode.LeftArrow : KeyCode.RightArrow;
            ChangeCurrent(current.OnArrow(key));
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            current.Submit();
        }
    }

    // 지정된 이동이 없으면 배열 순서대로 다음 활성 버튼으로 이동.
    private void Move(KeyCode key, int direction)
    {
        var next = current.OnArrow(key);
        if (next == null)
        {
            // The fallback follows hierarchy order, not array order, and does not wrap: Down on
            // the last active button gives an index past the end, so nothing moves.
            var actives = buttons.Where(button => button.gameObject.activeSelf)
                .OrderBy(button => button.transform.GetSiblingIndex()).ToList();
            int index = actives.IndexOf(current) + direction;
            next = index >= 0 && index < actives.Count ? actives[index] : null;
        }
        ChangeCurrent(next);
    }

    private void ChangeCurrent(UIButton next)
    {
        if (next == null || next == current)
            return;

        current.Select(false);
        current = next;
        current.Select(true);
        // The sound is not forced, so it is skipped if another effect is still playing.
        AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
    }

    public void OnClosing()
    {
        // From now on, Update returns early; subclasses can also read the protected flag.
        isLockUpdate = true;
    }
}
