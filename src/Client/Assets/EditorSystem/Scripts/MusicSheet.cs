/*
 * Wraps one chart's SheetData for the editor and tracks unsaved edits. Each public setter writes
 * into data and raises IsChange, whose setter also asks the editor info window, when one exists,
 * to refresh its title. Save and Load move the data to and from an encrypted JSON text file in a
 * folder, and both leave IsChange false.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class MusicSheet
{
    #region Sub Type
    [Serializable]
    public class SheetData
    {
        public string fileName;
        public string maker;
        public KEY key;
        public MODE mode;
        public int level;
        public NoteData[] notes;
    }
    #endregion

    // 데이터.
    private SheetData data;
    private bool isChange;
    public bool IsChange
    {
        get => isChange;
        private set
        {
            // The field is set before the notification, so the title refresh sees the new value.
            isChange = value;

            // 에디터 정보창이 존재한다면 데이터 변경 확인.
            EditInfoUI info = EditInfoUI.Instance;
            if(info != null)
            {
                info.OnChangedEditorTitle();
            }
        }
    }

    public string fileName
    {
        // Read-only here. ChangeFileName changes it without marking the sheet as changed.
        get => data.fileName;
    }
    public string Maker
    {
        get => data.maker;
        set
        {
            data.maker = value;
            IsChange = true;
        }
    }
    public KEY key
    {
        get => data.key;
        set
        {
            data.key = value;
            IsChange = true;
        }
    }
    public MODE mode
    {
        get => data.mode;
        set
        {
            data.mode = value;
            IsChange = true;
        }
    }
    public int level
    {
        get => data.level;
        set
        {
            data.level = value;
            IsChange = true;
        }
    }
    public NoteData[] notes
    {
        get
        {
            return data.notes;
        }
        set
        {
            // Null is stored as an empty array, so code iterating notes needs no null check.
            data.notes = value == null ? Array.Empty<NoteData>() : value;
            IsChange = true;
        }
    }
    
    
    public MusicSheet()
    {
        data = new SheetData();
        data.notes = Array.Empty<NoteData>();
        IsChange = false;
    }
    /// <summary>
    /// Uses the given object directly rather than copying it, so later edits show through any other
    /// reference to it.
    /// </summary>
    public MusicSheet(SheetData data)
    {
        this.data = data;
        IsChange = false;
    }

    /// <summary>
    /// Clears the name and notes but keeps maker, key, mode and level.
    /// </summary>
    public void NewSheet()
    {
        data.fileName = string.Empty;
        data.notes = Array.Empty<NoteData>();
        IsChange = false;
    }
    public void ChangeFileName(string fileName)
    {
        data.fileName = fileName;
    }
    public void Save(string folder)
    {
        // The flag is cleared before the file is written.
        IsChange = false;
        
        // Passing false replaces any existing file at the same path.
        using(StreamWriter stream = new StreamWriter(Paths.GetFilePath(folder, data.fileName, "txt"), false))
        {
            string result = JsonUtility.ToJson(data, true);
            result = CryptManager.Encrypt(result);
            stream.Write(result);
        }
    }
    public bool Load(string folder, string fileName)
    {
        string filePath = Paths.GetFilePath(folder, fileName, "txt");
        // Kept so that a failed read leaves the previous sheet in place.
        SheetData temp = data;

        try
        {
            using(StreamReader sr = new StreamReader(filePath))
            {
                string result = sr.ReadToEnd().Trim();
                result = CryptManager.Decrypt(result);

                data = JsonUtility.FromJson<SheetData>(result);
                // The name passed in overrides any name stored in the file.
                data.fileName = fileName;

                IsChange = false;
            }
        }
        catch
        {
            // 시트 로드 실패.
            SystemPopup.Instance.Show($"시트 일기 실패!\n 경로가 잘못되었습니다. {filePath}");
            // Any failure, whether opening, decrypting or parsing, restores the old data after the
            // path is shown in a popup.
            data = temp;
            return false;
        }
        return true;
    }
    public void OnEndLoad()
    {
        // Clears the change flag without touching the data.
        IsChange = false;
    }
}
