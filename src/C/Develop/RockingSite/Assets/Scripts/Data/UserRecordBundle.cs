/*
 * Keeps per-song play records and the story clear count in one SaveData object, written as
 * encrypted JSON to a file under the game's data folder. Results go to the record for the selected
 * bundle's folder, sheet mode and plus flag, which is created on first use. Each recording method
 * saves the whole file at once. Load replaces data wholesale, so any records added before it are
 * discarded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UserRecordBundle : ScriptableObject
{
    [System.Serializable]
    public class Record
    {
        public string musicName;
        public MODE mode;
        public bool isPlus;

        public CompareScore bestScore;
        public RANK rank = RANK.None;
        public bool isFullCombo;

        public int playCount;
        public int failCount;
        public int equipCount;
    }

    [System.Serializable]
    private class SaveData
    {
        public List<Record> records = new List<Record>();
        public int storyClearCount;
    }

    private const string FILE_NAME = "UserRecord.wak";

    [SerializeField] private SaveData data = new SaveData();

    public int storyClearCount
    {
        get { return data.storyClearCount; }
        set { data.storyClearCount = value; }
    }

    private string FilePath => Path.Combine(Application.dataPath, "SaveData", FILE_NAME);

    /// <summary>
    /// 곡, 모드, 플러스 모드별 기록. 없으면 null.
    /// </summary>
    public Record GetRecord(string musicName, MODE mode, bool isPlus)
    {
        // There is one record per song, mode and plus-flag combination; Find returns the first
        // match.
        return data.records.Find(r => r.musicName == musicName && r.mode == mode && r.isPlus == isPlus);
    }

    private Record GetSelectedRecord(bool isPlus)
    {
        var bundle = User.Instance.selectedBundle;
        var record = GetRecord(bundle.folder, bundle.sheet.mode, isPlus);
        if (record == null)
        {
            // A new record is only added in memory; it reaches disk when the caller saves.
            record = new Record { musicName = bundle.folder, mode = bundle.sheet.mode, isPlus = isPlus };
            data.records.Add(record);
        }
        return record;
    }

    /// <summary>
    /// 결과를 기록하고 이전 최고 기록과 비교한다.
    /// </summary>
    /// <returns>점수나 정확도의 최고 기록을 갱신했는지 여부</returns>
    public bool OnRecord(ResultData result, bool isPlus)
    {
        var record = GetSelectedRecord(isPlus);
        result.oldHighScore = record.bestScore;
        result.isNewRate = result.rate > record.bestScore.rate;
        result.isNewScore = result.score > record.bestScore.score;

        // Example: the stored best is 900 points at 80%, and this play scores 950 at 75%. The
        // score part becomes this play's, but the rate is put back to 80, so best score and best
        // rate are tracked separately and may come from different plays.
        if (result.isNewScore)
        {
            record.bestScore = result.ConvertCompare();
            record.bestScore.rate = result.oldHighScore.rate;
        }
        if (result.isNewRate)
        {
            record.bestScore.rate = result.rate;
        }
        // Rank is replaced only by a higher enum value, and a full combo stays set once earned.
        if (result.rank > record.rank)
        {
            record.rank = result.rank;
        }
        record.isFullCombo |= result.isFullCombo;
        record.playCount++;
        Save();

        return result.isNewRate || result.isNewScore;
    }

    public void OnFailRecord(bool isPlus)
    {
        // Failures in story mode leave no trace in the records.
        if (User.Instance.isStoryMode)
            return;

        GetSelectedRecord(isPlus).failCount++;
        Save();
    }

    public void OnRecordEquip(bool isPlus)
    {
        GetSelectedRecord(isPlus).equipCount++;
        Save();
    }

    public void Save()
    {
        // CreateDirectory does nothing if the folder already exists, so Save also works on the
        // first run.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        using (StreamWriter sw = new StreamWriter(FilePath))
        {
            sw.Write(CryptManager.Encrypt(JsonUtility.ToJson(data, true)));
        }
    }

    public void Load()
    {
        if (!File.Exists(FilePath))
        {
            // A missing file starts a fresh save and writes it at once, so the file exists after
            // the first Load.
            data = new SaveData();
            Save();
            return;
        }

        using (StreamReader sr = new StreamReader(FilePath))
        {
            // Surrounding whitespace is trimmed before decrypting, and the parsed object replaces
            // data entirely.
            data = JsonUtility.FromJson<SaveData>(CryptManager.Decrypt(sr.ReadToEnd().Trim()));
        }
    }
}
