/*
 * Header panel for the editor. Setup copies the bundle's song and sheet info into text fields.
 * OnChangedEditorTitle refreshes the title with the file name and an unsaved mark, and the maker
 * field writes a trimmed name back to the sheet when editing ends. The other methods return early
 * until Setup has provided a bundle.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 에디터 상단 정보창. 곡과 시트 정보를 보여주고, 제작자 이름을 입력받는다.
/// </summary>
public class EditInfoUI : Singleton<EditInfoUI>
{
    [Header("Sheet")]
    [SerializeField] private TMP_Text editorTitleText;
    [SerializeField] private TMP_Text modeText;
    [SerializeField] private TMP_Text levelText;

    [Header("Music")]
    [SerializeField] private TMP_Text musicTitleText;
    [SerializeField] private TMP_Text artistText;
    [SerializeField] private TMP_Text bpmText;

    [Header("Maker")]
    [SerializeField] private TMP_InputField makerInput;
    [SerializeField] private TMP_Text makerText;

    private const string NEW_FILE_NAME = "새 파일";
    private const string CHANGE_MARK = " *";

    private EditMusicBundle bundle;

    protected new void Awake()
    {
        base.Awake();

        makerInput.onEndEdit.AddListener(OnEndEditMaker);
    }

    public void Setup(EditMusicBundle bundle)
    {
        this.bundle = bundle;

        musicTitleText.text = bundle.info.title;
        artistText.text = bundle.info.artist;
        bpmText.text = $"BPM {bundle.info.bpm}";

        modeText.text = bundle.sheet.mode.ToString();
        levelText.text = $"Lv.{bundle.sheet.level}";

        // A null maker becomes an empty input, while the label shows nothing after the colon.
        makerInput.text = bundle.sheet.Maker ?? string.Empty;
        makerText.text = $"제작자 : {bundle.sheet.Maker}";

        OnChangedEditorTitle();
    }

    /// <summary>
    /// 시트의 변경 여부가 바뀔 때마다 불린다. 저장하지 않은 변경이 있으면 제목에 표시한다.
    /// </summary>
    public void OnChangedEditorTitle()
    {
        // 시트가 만들어질 때도 불리므로 아직 연 곡이 없을 수 있다.
        if(bundle == null)
            return;

        var sheet = bundle.sheet;
        var fileName = string.IsNullOrEmpty(sheet.fileName) ? NEW_FILE_NAME : sheet.fileName;
        // For example, a changed sheet named "hard" shows "hard *", and an unnamed sheet shows the
        // new-file label.
        editorTitleText.text = sheet.IsChange ? fileName + CHANGE_MARK : fileName;
    }

    /// <summary>
    /// 제작자 입력칸에 입력을 받는다.
    /// </summary>
    public void EditMaker()
    {
        if(bundle == null)
            return;

        makerInput.text = bundle.sheet.Maker ?? string.Empty;
        makerInput.ActivateInputField();
    }

    private void OnEndEditMaker(string maker)
    {
        // Focus is dropped even when there is no bundle.
        makerInput.DeactivateInputField();

        if(bundle == null)
            return;

        maker = maker.Trim();
        // Null counts as empty, so finishing a blank edit on a sheet with no maker writes nothing
        // to the sheet.
        if(maker != (bundle.sheet.Maker ?? string.Empty))
        {
            bundle.sheet.Maker = maker;
        }
        // The label is refreshed either way, so it always matches the sheet.
        makerText.text = $"제작자 : {bundle.sheet.Maker}";
    }
}
