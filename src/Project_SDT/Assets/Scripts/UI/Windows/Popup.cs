/*
 * Persistent message box with one to three buttons. Each Show overload calls Open, which labels
 * and activates that many buttons, selects the first and registers the window. Left and Right move
 * the selection. Return hides the panel, then on the next frame unregisters the window and passes
 * the chosen index to the callback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class Popup : Singleton<Popup>
{
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text contentText;
    [SerializeField] private UIButton[] buttons;
    [SerializeField] private TMP_Text[] buttonTexts;

    private Action<int> onClose;
    private int buttonCount;
    private int index;
    private int openFrame;

    protected new void Awake()
    {
        base.Awake();
        if (Instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
        panel.SetActive(false);
    }

    public void Show(string text)
    {
        Show(text, null);
    }

    public void Show(string text, Action onEnd)
    {
        // The single-button form ignores the index and calls onEnd with no argument; a null onEnd
        // is allowed.
        Open(text, index => onEnd?.Invoke(), "확인");
    }

    public void Show(string text, string button1, string button2, Action<int> onClose)
    {
        Open(text, onClose, button1, button2);
    }

    public void Show(string text, string button1, string button2, string button3, Action<int> onClose)
    {
        Open(text, onClose, button1, button2, button3);
    }

    private void Open(string text, Action<int> onClose, params string[] buttonNames)
    {
        this.onClose = onClose;
        contentText.text = text;
        buttonCount = buttonNames.Length;
        for (int i = 0; i < buttons.Length; i++)
        {
            // Buttons beyond the requested count are hidden, and their labels are left unchanged.
            buttons[i].gameObject.SetActive(i < buttonCount);
            if (i < buttonCount)
                buttonTexts[i].text = buttonNames[i];
        }

        openFrame = Time.frameCount;
        panel.SetActive(true);
        Select(0);
        Windows.OpenWindow(gameObject);
    }

    private void Select(int index)
    {
        // The index is clamped without wrapping: with two buttons, Right on index 1 stays on 1.
        this.index = Mathf.Clamp(index, 0, buttonCount - 1);
        for (int i = 0; i < buttonCount; i++)
            buttons[i].Select(i == this.index);
    }

    private void Update()
    {
        // 팝업을 연 키 입력이 바로 닫지 않도록 연 프레임은 무시한다.
        if (!panel.activeSelf || openFrame == Time.frameCount)
            return;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Select(index - 1);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Select(index + 1);
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
            // Hiding the panel now makes Update ignore further keys until the popup is reopened.
            panel.SetActive(false);
            StartCoroutine(IEClose(onClose, index));
            // The coroutine already holds the callback, so clearing the field does not cancel it.
            // Because the callback runs next frame, a popup it opens sets onClose after this line
            // and keeps it.
            onClose = null;
        }
    }

    // 닫는 Return 입력이 아래 창에 전달되지 않도록 다음 프레임에 창을 닫고 콜백을 부른다.
    private IEnumerator IEClose(Action<int> callback, int index)
    {
        yield return null;
        Windows.CloseWindow(gameObject);
        callback?.Invoke(index);
    }
}
