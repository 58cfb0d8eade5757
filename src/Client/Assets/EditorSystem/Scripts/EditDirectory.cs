/*
 * Modal picker for the chart editor. Open rebuilds the list from MusicDB (song folders or one
 * folder's sheets), sets the starting selection and registers the window. Update then drives
 * selection and confirmation from the keyboard while the window is on top. In Save mode, a name
 * field follows the selected entry. Confirm validates the chosen name, and Close passes it to
 * onEnd at most once per Open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// 에디터의 파일 창. 곡 폴더 안의 시트 파일이나 곡 폴더 목록을 보여주고, 고르거나 입력한 이름을 돌려준다.
/// 위/아래로 고르고, Enter로 확인, Esc로 취소한다. (취소하면 빈 문자열)
/// </summary>
public class EditDirectory : Singleton<EditDirectory>
{
    public enum TYPE { Save, Load }

    // 목록에 보일 것. File: 곡 폴더 안의 시트, Folder: 곡 폴더.
    public enum EXTENTION { File, Folder }

    [SerializeField] private GameObject window;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text buttonText;

    [Header("List")]
    [SerializeField] private Transform listParent;
    [SerializeField] private UIButton itemPrefab;

    [Header("Name")]
    [SerializeField] private TMP_InputField nameInput;
    [SerializeField] private TMP_Text nameText;

    private readonly List<UIButton> items = new List<UIButton>();
    private string[] names = Array.Empty<string>();
    private int index;

    private TYPE type;
    private bool isCheck;
    private Action<string> onEnd;
    private int lockFrame;

    protected new void Awake()
    {
        base.Awake();

        window.SetActive(false);
        nameInput.onEndEdit.AddListener(OnEndEditName);
    }

    public void Open(string title, string button, string folder, TYPE type, EXTENTION extention, bool isCheck, Action<string> onEnd)
    {
        // Shorthand that starts with an empty file name.
        Open(title, button, folder, string.Empty, type, extention, isCheck, onEnd);
    }

    /// <param name="isCheck">저장할 때 같은 이름의 파일이 있으면 덮어쓸지 묻는다.</param>
    public void Open(string title, string button, string folder, string fileName, TYPE type, EXTENTION extention, bool isCheck, Action<string> onEnd)
    {
        this.type = type;
        this.isCheck = isCheck;
        this.onEnd = onEnd;

        titleText.text = title;
        buttonText.text = button;

        // An ordinal sort orders names by code point, so "B" comes before "a".
        names = (extention == EXTENTION.Folder ? MusicDB.GetFolderNames() : MusicDB.GetSheetNames(folder)).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        // Old rows are destroyed before new ones are made, so reopening never stacks entries.
        foreach(var item in items)
        {
            Destroy(item.gameObject);
        }
        items.Clear();
        foreach(var name in names)
        {
            var item = Instantiate(itemPrefab, listParent);
            item.GetComponentInChildren<TMP_Text>(true).text = name;
            items.Add(item);
        }

        // 저장은 이름을 입력받는다.
        nameInput.gameObject.SetActive(type == TYPE.Save);
        SetName(fileName);
        if(type == TYPE.Save)
        {
            // In Save mode, the row matching fileName is highlighted; an empty or unknown name
            // gives -1, leaving no row selected.
            Select(Array.IndexOf(names, fileName));
            nameInput.ActivateInputField();
        }
        else
        {
            // Load mode starts on the first entry, or on -1 for an empty list, in which case
            // Confirm returns without closing.
            Select(names.Length > 0 ? 0 : -1);
        }

        lockFrame = Time.frameCount;
        window.SetActive(true);
        Windows.OpenWindow(gameObject);
    }

    private void Update()
    {
        // 연 프레임과 위에 팝업이 있을 때는 입력을 받지 않는다.
        if(!window.activeSelf || lockFrame == Time.frameCount || !Windows.IsTop(transform))
            return;

        if(Input.GetKeyDown(KeyCode.UpArrow) && names.Length > 0)
        {
            // Clamping stops at the ends without wrapping; from -1, both Up and Down land on entry
            // 0.
            Select(Mathf.Clamp(index - 1, 0, names.Length - 1));
        }
        else if(Input.GetKeyDown(KeyCode.DownArrow) && names.Length > 0)
        {
            Select(Mathf.Clamp(index + 1, 0, names.Length - 1));
        }
        else if(Input.GetKeyDown(KeyCode.Return))
        {
            Confirm();
        }
        else if(Input.GetKeyDown(KeyCode.Escape))
        {
            Close(string.Empty);
        }
    }

    private void Select(int index)
    {
        this.index = index;
        for(int i = 0; i < items.Count; i++)
        {
            items[i].Select(i == index);
        }

        // In Save mode, picking a row copies its name into the input, replacing whatever was
        // typed.
        if(type == TYPE.Save && index >= 0)
        {
            SetName(names[index]);
        }
    }

    private void SetName(string name)
    {
        nameInput.text = name;
        nameText.text = name;
    }

    private void OnEndEditName(string name)
    {
        SetName(name.Trim());
        // Highlights the row whose name exactly equals the trimmed text, or clears the highlight
        // with -1.
        Select(Array.IndexOf(names, nameInput.text));
    }

    private void Confirm()
    {
        var result = type == TYPE.Save ? nameInput.text : (index >= 0 ? names[index] : string.Empty);
        // An empty result keeps the window open instead of closing it.
        if(string.IsNullOrEmpty(result))
            return;

        // Names containing characters the OS forbids in file names are rejected with a popup, and
        // the window stays open.
        if(result.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            Singleton<Popup>.Instance.Show("파일 이름에 쓸 수 없는 문자가 있습니다.");
            return;
        }

        // Only Save with isCheck asks about overwriting. Button 0 closes with the name; cancelling
        // leaves the window open. While that popup is on top, IsTop fails and Update ignores keys.
        if(type == TYPE.Save && isCheck && names.Contains(result))
        {
            Singleton<Popup>.Instance.Show($"{result}\n이미 있는 파일입니다. 덮어쓰시겠습니까?", "덮어쓰기", "취소", button =>
            {
                if(button == 0)
                {
                    Close(result);
                }
            });
            return;
        }

        Close(result);
    }

    private void Close(string result)
    {
        nameInput.DeactivateInputField();
        window.SetActive(false);
        Windows.CloseWindow(gameObject);

        // onEnd is cleared before the call, so a callback that reopens this window keeps its new
        // callback, and a later Close cannot fire the old one again.
        var callback = onEnd;
        onEnd = null;
        callback?.Invoke(result);
    }
}
