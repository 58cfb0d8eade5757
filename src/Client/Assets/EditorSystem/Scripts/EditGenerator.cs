/*
 * Edit-mode generator. On start it fades in and asks for a song folder. Once a bundle with
 * complete info is loaded, it passes that bundle to the info panel and the base generator. Each
 * frame, unless a window is showing, it handles reopening a folder and the function-key commands
 * for the open bundle.
 */
using UnityEngine;

/// <summary>
/// 채보 에디터의 노트 필드. 곡 폴더를 열고, 창이 없을 때 단축키로 EditMusicBundle의 명령을 실행한다.
/// </summary>
public class EditGenerator : Generator
{
    public static EditGenerator Instance { get; private set; }

    // 지금 열려 있는 곡 폴더.
    private EditMusicBundle bundle;

    protected new void Awake()
    {
        base.Awake();

        // Instance is overwritten by whichever EditGenerator wakes last.
        Instance = this;
        isEditMode = true;
    }

    protected override void StartGenerator()
    {
        Fader.Instance.FadeIn();

        OpenFolder();
    }

    // 곡 폴더를 고르고 불러온다. 곡 정보가 없는 폴더는 정보부터 입력받는다.
    private void OpenFolder()
    {
        Singleton<EditDirectory>.Instance.Open("곡 폴더 열기", "열기", string.Empty, EditDirectory.TYPE.Load, EditDirectory.EXTENTION.Folder, false,
        folder =>
        {
            // An empty folder name means the picker was cancelled; the current bundle stays open.
            if(string.IsNullOrEmpty(folder))
                return;

            MusicDB.LoadEditBundle(folder, loaded =>
            {
                if(loaded.info.IsSetInfo())
                {
                    OnOpenBundle(loaded);
                    return;
                }

                // The callback checks the info again, so if it is still not set, the loaded bundle
                // is dropped and the previous one stays.
                loaded.ChangeMusicInfo(true, () =>
                {
                    if(loaded.info.IsSetInfo())
                        OnOpenBundle(loaded);
                });
            });
        });
    }

    private void OnOpenBundle(EditMusicBundle loaded)
    {
        bundle = loaded;

        Singleton<EditInfoUI>.Instance.Setup(bundle);
        SetupGenerator(bundle);
        Singleton<SystemPopup>.Instance.Show($"{bundle.folder} 폴더를 열었습니다.");
    }

    /// <summary>
    /// 곡 정보(BPM 등)가 바뀐 뒤 노트와 비트 바를 다시 배치한다.
    /// </summary>
    public void UpdateGenerator()
    {
        music.SetupMusic(bundle);
        OnApplyChangeSpeed();
    }

    private void Update()
    {
        if(Windows.isShowing)
            return;

        if(Input.GetKeyDown(KeyCode.F7))
        {
            // F7 works even with nothing open. If the sheet has unsaved changes, it asks first,
            // and only button 0 reopens the picker.
            if(bundle != null && bundle.sheet.IsChange)
            {
                Singleton<Popup>.Instance.Show("폴더 열기\n저장하지 않은 변경 내용이 사라집니다.", "열기", "취소", index =>
                {
                    if(index == 0)
                        OpenFolder();
                });
            }
            else
            {
                OpenFolder();
            }
            return;
        }

        // Every other shortcut needs an open bundle.
        if(bundle == null)
            return;

        ShowingNote();
        ChangeSpeed();

        // The else-if chain runs at most one command per frame.
        if(Input.GetKeyDown(KeyCode.F1))
            bundle.CreateNewSheet();
        else if(Input.GetKeyDown(KeyCode.F2))
            bundle.LoadSheet();
        else if(Input.GetKeyDown(KeyCode.F3))
            bundle.SaveSheet();
        else if(Input.GetKeyDown(KeyCode.F4))
            bundle.AnotherSaveSheet();
        else if(Input.GetKeyDown(KeyCode.F5))
            bundle.ChangeMusicInfo(false);
        else if(Input.GetKeyDown(KeyCode.F6))
            Singleton<EditInfoUI>.Instance.EditMaker();
    }
}
