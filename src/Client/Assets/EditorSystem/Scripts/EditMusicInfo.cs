/*
 * Modal form for a song's title, artist and BPM. Each edit is written into bundle.info as soon as
 * its field finishes editing, so Show saves the old values and Escape restores them. Confirm
 * commits the focused field and accepts only when IsSetInfo passes. Either way, Close hides and
 * unregisters the window and reports true for confirm or false for cancel through the one-shot
 * callback.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// 곡 기본 정보(제목, 아티스트, BPM) 입력창.
/// 위/아래로 입력칸을 고르고, Enter로 확인, Esc로 취소한다.
/// </summary>
public class EditMusicInfo : Singleton<EditMusicInfo>
{
    [SerializeField] private GameObject window;
    [SerializeField] private TMP_Text headText;

    // 제목, 아티스트, BPM 순서. 각 줄은 선택 표시용 UIButton과 이름표를 가진다.
    [SerializeField] private TMP_InputField[] inputFields;

    private static readonly string[] FIELD_NAMES = { "제목", "아티스트", "BPM" };

    private EditMusicBundle bundle;
    private Action<bool> onEnd;
    private int index;
    private int lockFrame;

    // 취소하면 되돌릴 값.
    private string oldTitle, oldArtist;
    private int oldBpm;

    protected new void Awake()
    {
        base.Awake();

        window.SetActive(false);
        for(int i = 0; i < inputFields.Length; i++)
        {
            // A fresh copy is needed per iteration: a lambda capturing i would see its final
            // value, inputFields.Length, in every listener.
            int field = i;
            inputFields[i].onEndEdit.AddListener(text => OnEndEdit(field, text));
        }
    }

    public void Show(bool isNew, EditMusicBundle bundle, Action<bool> onEnd)
    {
        this.bundle = bundle;
        this.onEnd = onEnd;

        var info = bundle.info;
        // The snapshot is taken before any field is touched, so cancelling rolls back every edit
        // made while the window was open.
        oldTitle = info.title;
        oldArtist = info.artist;
        oldBpm = info.bpm;

        headText.text = isNew ? $"새 곡 정보 ({bundle.folder})" : "기본 정보 변경";
        for(int i = 0; i < inputFields.Length; i++)
        {
            UpdateField(i);
        }

        lockFrame = Time.frameCount;
        window.SetActive(true);
        Windows.OpenWindow(gameObject);
        Select(0);
    }

    private void Update()
    {
        // 연 프레임과 위에 팝업이 있을 때는 입력을 받지 않는다.
        if(!window.activeSelf || lockFrame == Time.frameCount || !Windows.IsTop(transform))
            return;

        if(Input.GetKeyDown(KeyCode.UpArrow))
        {
            Select(Mathf.Clamp(index - 1, 0, inputFields.Length - 1));
        }
        else if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            Select(Mathf.Clamp(index + 1, 0, inputFields.Length - 1));
        }
        else if(Input.GetKeyDown(KeyCode.Return))
        {
            Confirm();
        }
        else if(Input.GetKeyDown(KeyCode.Escape))
        {
            inputFields[index].DeactivateInputField();
            bundle.info.title = oldTitle;
            bundle.info.artist = oldArtist;
            bundle.info.bpm = oldBpm;
            Close(false);
        }
    }

    private void Select(int index)
    {
        this.index = index;
        for(int i = 0; i < inputFields.Length; i++)
        {
            inputFields[i].GetComponent<UIButton>().Select(i == index);
        }
        inputFields[index].ActivateInputField();
    }

    private void OnEndEdit(int field, string text)
    {
        text = text.Trim();
        switch(field)
        {
            case 0:
                bundle.info.title = text;
                break;
            case 1:
                bundle.info.artist = text;
                break;
            case 2:
                // Unparsable text becomes 0: "120" gives 120, while "12a" or an empty field gives
                // 0.
                bundle.info.bpm = int.TryParse(text, out int bpm) ? bpm : 0;
                break;
        }
        UpdateField(field);
    }

    private void UpdateField(int field)
    {
        var info = bundle.info;
        // A BPM of 0 or less shows as an empty field rather than "0".
        var value = field == 0 ? info.title : field == 1 ? info.artist : (info.bpm > 0 ? info.bpm.ToString() : string.Empty);

        inputFields[field].text = value;
        // This sets both the input text and the first TMP_Text under the field, including inactive
        // ones, as "name : value".
        inputFields[field].GetComponentInChildren<TMP_Text>(true).text = $"{FIELD_NAMES[field]} : {value}";
    }

    private void Confirm()
    {
        // The focused field may not have sent onEndEdit yet, so its current text is committed
        // first.
        OnEndEdit(index, inputFields[index].text);
        if(!bundle.info.IsSetInfo())
        {
            // Only the title is checked to pick the message; any other failure is reported with
            // the BPM message.
            var reason = string.IsNullOrEmpty(bundle.info.title) ? "제목이 비었습니다." : "BPM은 0보다 커야 합니다.";
            Singleton<Popup>.Instance.Show("기본 정보 변경 실패\n" + reason);
            return;
        }
        Close(true);
    }

    private void Close(bool isConfirm)
    {
        inputFields[index].DeactivateInputField();
        window.SetActive(false);
        Windows.CloseWindow(gameObject);

        // onEnd is cleared before the call, so a callback that reopens this window keeps its new
        // callback.
        var callback = onEnd;
        onEnd = null;
        callback?.Invoke(isConfirm);
    }
}
