/*
 * Wraps one editable chart folder. It starts with an empty MusicSheet and a clip that is already
 * loaded, and its methods run popups and file dialogs to create, save, rename and load sheets.
 * Creating and loading first check sheet.IsChange and offer save, discard or cancel; after a save
 * they go on only if it reported success. Each save path checks maker and notes before writing. A
 * successful save refreshes EditInfoUI, and a new or loaded sheet also re-runs EditGenerator
 * setup. Because the dialogs answer later, results come back through optional callbacks with a
 * success flag.
 */
using UnityEngine;
using System.IO;

public class EditMusicBundle : MusicBundle
{
    #region 생성자
    /// <summary>
    /// Passes an empty audio path to the base, since the clip arrives already loaded.
    /// </summary>
    public EditMusicBundle(string folder, string rootFileName, MusicInfo info, AudioClip audioClip) : base(folder, rootFileName, string.Empty, info)
    {
        this.audioClip = audioClip;
        this.sheet = new MusicSheet();
    }

    /// <summary>
    /// Serializes info as indented JSON, encrypts it through CryptManager and overwrites the .info
    /// file named after rootFileName in this folder. MusicDB reads it back with Decrypt and
    /// FromJson.
    /// </summary>
    private void SaveMusicInfo()
    {
        using (StreamWriter sw = new StreamWriter(Paths.GetFilePath(folder, rootFileName, "info"), false))
        {
            string json = JsonUtility.ToJson(info, true);
            json = CryptManager.Encrypt(json);
            sw.Write(json);
        }
    }
    #endregion

    #region 음악 정보 관련 기능
    public void CreateNewSheet()
    {
        if(sheet.IsChange)
        {
            // Button index 0 saves first and goes on only when the save callback reports true, so
            // a failed check or a cancelled save-as dialog leaves the current sheet untouched.
            // Index 1 discards the changes, and index 2 cancels.
            Singleton<Popup>.Instance.Show("새로 만들기\n변경 내용을 저장하시겠습니까?", "저장", "저장 안 함", "취소",
            index =>
            {
                switch(index)
                {
                    case 0:
                        SaveSheet(isSave => 
                        {
                            if(isSave)
                            {
                                CreateNewSheetHandler();
                            }
                        });
                        
                        break;
                    case 1:
                        CreateNewSheetHandler();
                        break;
                    case 2:
                        break;
                }
            });
        }
        else
        {
            CreateNewSheetHandler();
        }
    }

    private void CreateNewSheetHandler()
    {
        sheet.NewSheet();
        Singleton<EditInfoUI>.Instance.Setup(this);
        EditGenerator.Instance.SetupGenerator(this);
        Singleton<SystemPopup>.Instance.Show("파일을 새로 만들었습니다.");
    }

    /// <summary>
    /// onEnd runs whether or not the dialog was confirmed. For a new bundle only the info file is
    /// written, while an existing bundle also updates the generator and the info panel.
    /// </summary>
    public void ChangeMusicInfo(bool isNew, System.Action onEnd = null)
    {
        Singleton<EditMusicInfo>.Instance.Show(isNew, this, (isConfirm) =>
        {
            if(isConfirm)
            {
                SaveMusicInfo();

                if(!isNew)
                {
                    EditGenerator.Instance.UpdateGenerator();
                    Singleton<EditInfoUI>.Instance.Setup(this);
                    Singleton<SystemPopup>.Instance.Show("기본 정보를 성공적으로 변경했습니다.");
                }
            }
            onEnd?.Invoke();
        });
    }

    /// <summary>
    /// Rejects an empty maker name or an empty notes array and reports false. A sheet that has
    /// never been named goes to the save-as flow, which then owns the callback.
    /// </summary>
    public void SaveSheet(System.Action<bool> onEndSave = null)
    {
        if(string.IsNullOrEmpty(sheet.Maker))
        {
            Singleton<Popup>.Instance.Show("저장 실패\n제작자 이름이 비었습니다.");
            onEndSave?.Invoke(false);
            return;
        }

        if(sheet.notes.Length == 0)
        {
            Singleton<Popup>.Instance.Show("저장 실패\n노트 정보가 없습니다.");
            onEndSave?.Invoke(false);
            return;
        }

        if(string.IsNullOrEmpty(sheet.fileName))
        {
            AnotherSaveSheet(onEndSave);
            return;
        }

        sheet.Save(folder);
        Singleton<EditInfoUI>.Instance.Setup(this);
        Singleton<SystemPopup>.Instance.Show("파일 저장 완료");
        onEndSave?.Invoke(true);
    }

    /// <summary>
    /// Repeats the same checks because it can be called directly. An empty name from the dialog
    /// counts as a cancel and reports false. The sheet is renamed before Save so that it is written
    /// under the chosen name.
    /// </summary>
    public void AnotherSaveSheet(System.Action<bool> onEndSave = null)
    {
        if(string.IsNullOrEmpty(sheet.Maker))
        {
            Singleton<Popup>.Instance.Show("저장 실패\n제작자 이름이 비었습니다.");
            onEndSave?.Invoke(false);
            return;
        }

        if(sheet.notes.Length == 0)
        {
            Singleton<Popup>.Instance.Show("저장 실패\n노트 정보가 없습니다.");
            onEndSave?.Invoke(false);
            return;
        }

        // The suggested name joins the root file name and the mode with a space, so root "Song"
        // with a mode named X gives "Song X".
        var defaultFileName = $"{rootFileName} {sheet.mode}";
        Singleton<EditDirectory>.Instance.Open("다른 이름으로 저장", "저장", folder, defaultFileName, EditDirectory.TYPE.Save, EditDirectory.EXTENTION.File, true,
        fileName =>
        {
            if(string.IsNullOrEmpty(fileName))
            {
                onEndSave?.Invoke(false);
                return;
            }

            sheet.ChangeFileName(fileName);
            sheet.Save(folder);
            Singleton<EditInfoUI>.Instance.Setup(this);
            Singleton<SystemPopup>.Instance.Show("파일 저장 완료");
            onEndSave?.Invoke(true);
        });
    }

    public void LoadSheet(System.Action<bool> onLoad = null)
    {
        if(sheet.IsChange)
        {
            Singleton<Popup>.Instance.Show("파일 열기\n변경 내용을 저장하시겠습니까?", "저장", "저장 안 함", "취소",
            index =>
            {
                switch(index)
                {
                    case 0:
                        SaveSheet(isSave => 
                        {
                            if(isSave)
                            {
                                LoadSheetHandler(onLoad);
                            }
                        });

                        break;
                    case 1:
                        LoadSheetHandler(onLoad);
                        break;
                    case 2:
                        break;
                }
            });
        }
        else
        {
            LoadSheetHandler(onLoad);
        }
    }

    /// <summary>
    /// An empty file name from the dialog means cancel and reports false. A failed sheet.Load also
    /// reports false and leaves the UI alone. Success rebuilds the info panel and the generator
    /// from this bundle.
    /// </summary>
    private void LoadSheetHandler(System.Action<bool> onLoad = null)
    {
        Singleton<EditDirectory>.Instance.Open("불러오기", "열기", folder, EditDirectory.TYPE.Load, EditDirectory.EXTENTION.File, true,
        fileName => 
        {
            if(string.IsNullOrEmpty(fileName))
            {
                onLoad?.Invoke(false);
                return;
            }
            
            if(sheet.Load(folder, fileName))
            {
                Singleton<SystemPopup>.Instance.Show("파일 열기 완료");
                Singleton<EditInfoUI>.Instance.Setup(this);
                EditGenerator.Instance.SetupGenerator(this);
                onLoad?.Invoke(true);
            }
            else
            {
                onLoad?.Invoke(false);
            }
        });
    }
    #endregion
}
