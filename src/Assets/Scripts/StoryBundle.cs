/*
 * Holds the story mode's save state and its dialogue scripts, and maps that state to the script
 * section to show. Dialogue comes from comma-separated text assets parsed into Story objects keyed
 * by asset name. The save is a serializable StorySaveData, written as JSON through CryptManager to
 * a file under the data folder. Init must run first: it loads the save (creating an Easy one when
 * no file exists), builds the story dictionary, then saves. storyLevel drives the rest: it gives
 * the stage and wave, the Story* methods turn the wave into a STORY_STATE, and GetStory uses both
 * to pick the rows to play.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Uses each enum's integer value as an index into these tables, so the enum order must match them.
/// ToKey covers only the first eight values.
/// </summary>
public static class MemberConvert
{
    static string[] memberKorea = { "아이네", "징버거", "릴파", "주르르", "고세구", "비챤", "이세돌", "우왁굳", "왁타버스", "팬메이드", "쇼츠" };
    public static string ToKorea(this STORY_CATEGORY member)
    {
        if (member == STORY_CATEGORY.DontShow)
            return "등장하지 않음";

        return memberKorea[(int)member];
    }
    static char[] memberKey = { 'i', 'b', 'l', 'j', 'g', 'v', 'd', 'w' };
    public static char ToKey(this STORY_CATEGORY member) => memberKey[(int)member];

    public static string ToKorea(this MUSIC_CATEGORY member)
    {
        if (member == MUSIC_CATEGORY.None)
            return "???";
        return memberKorea[(int)member];
    }
}

[System.Serializable]
public class StoryRow
{
    public string name;
    public string talk;
    public bool isLeft;
    public string sprite1;
    public string sprite2;
    public string bg;
    public string voice;

    /// <summary>
    /// Parses one comma-separated line and needs at least eight columns; commas inside a field are
    /// not supported. Column 0, the section marker, is ignored here because Story reads it. '@' in
    /// the talk column becomes a line break, and the side is left when the column is empty or "L"
    /// and right otherwise.
    /// </summary>
    public StoryRow(string row)
    {
        string[] r = row.Trim().Split(',');
        name = r[1];
        talk = r[2].Replace("@", "\n");
        if (string.IsNullOrEmpty(r[3]))
            isLeft = true;
        else
            isLeft = r[3] == "L";
        sprite1 = r[4];
        sprite2 = r[5];
        bg = r[6];
        voice = r[7];
    }
}

[System.Serializable]
public class Story
{
    public Dictionary<STORY_STATE, StoryRow[]> storyRows;

    /// <summary>
    /// Skips the first line as a header. Each line whose first column is not empty names a new
    /// STORY_STATE through Enum.Parse, and the rows gathered so far are stored under the previous
    /// state. Rows before the first marker therefore land under STORY_STATE.None, as an empty array
    /// if there are none. The marker line also becomes the first row of its own section. A repeated
    /// state name makes Add throw, and an unknown name makes Enum.Parse throw.
    /// </summary>
    public Story(string text)
    {
        string[] datas = text.Split('\n');

        storyRows = new Dictionary<STORY_STATE, StoryRow[]>();
        List<StoryRow> list = new List<StoryRow>();
        STORY_STATE state = STORY_STATE.None;
        for (int i = 1; i < datas.Length; i++)
        {
            var item = datas[i].Split(',');
            if (!string.IsNullOrEmpty(item[0]))
            {
                storyRows.Add(state, list.ToArray());
                state = (STORY_STATE)System.Enum.Parse(typeof(STORY_STATE), item[0]);
                list.Clear();
            }

            list.Add(new StoryRow(datas[i]));
        }
        // Stores the last section, which has no following marker to trigger its Add.
        storyRows.Add(state, list.ToArray());
    }
}

[System.Serializable]
public class Stage
{
    public STORY_CATEGORY category;
    public List<string> readyList;

    public string currentMusicName;

    public Stage(STORY_CATEGORY category, params string[] readyList)
    {
        this.category = category;
        this.readyList = readyList.ToList();
    }
}

[System.Serializable]
public class HaveCard
{
    public string name;
    public CARD id;
    public int level;
    public int maxLevel;

    public HaveCard()
    {
        name = string.Empty;
        id = CARD.None;
        level = 0;
        maxLevel = 0;
    }
    public HaveCard(Card card)
    {
        name = card.name;
        id = card.id;
        level = card.level;
        maxLevel = card.maxLevel;
    }

    /// <summary>
    /// Also true for a default HaveCard, where level and maxLevel are both 0.
    /// </summary>
    public bool isMaxLevel { get => maxLevel <= level; }
}

[System.Serializable]
public class StorySaveData
{
    public List<HaveCard> haveCards;

    public Stage[] stages;
    [Header("Stage")]
    public STORY_STATE storyState;
    public MUSIC_STATE musicState;
    public STORY_DIFFICULT difficult;
    public bool isBeforeFail;
    public int storyLevel;   //스테이지 레벨 index. 0, 1, 2 = 스테이지1, 3, 4, 5 = 스테이지 2, 6, 7, 8 = 스테이지 3
    public bool isReadStory;

    [Header("Status")]
    public int maxHp;
    public int hp;
    public int life;

    [Header("Exist")]
    public bool isExistData;
}


public class StoryBundle : ScriptableObject
{
    public int MAXHP_EASY = 150;
    public int MAXHP_NORMAL = 100;
    public int MAXHP_HARD = 80;
    public int MAXHP_HELL = 50;

    /// <summary>
    /// storyLevel / 3, truncated toward zero: level 4 gives stage 1 and wave 1. Level -1 (the
    /// intro) gives stage 0 and, because the C# remainder keeps the sign, wave -1, which none of
    /// the Story* switches handle.
    /// </summary>
    public int stageIndex { get => (int)(save.storyLevel / 3f); }
    public int waveIndex { get => (save.storyLevel % 3); }

    public TextAsset[] storys;
    public StorySaveData save;
    public Dictionary<string, Story> memberStory;

    const string FILENAME = "Story.wak";

    /// <summary>
    /// 스토리 레벨에 맞는 스테이지를 얻는다.
    /// </summary>
    public Stage GetCurrentStage()
    {
        return save.stages[stageIndex];
    }

    #region 스토리
    public void StoryInvite()
    {
        save.storyState = STORY_STATE.Invite;
    }
    public void StoryMain()
    {
        // Any waveIndex other than 0, 1 or 2 leaves storyState unchanged; the same holds in
        // StoryWin and StoryDefeat.
        switch (waveIndex)
        {
            case 0:
                save.storyState = STORY_STATE.Main1;
                break;
            case 1:
                save.storyState = STORY_STATE.Main2;
                break;
            case 2:
                save.storyState = STORY_STATE.Main3;
                break;
        }
    }
    public void StoryWin()
    {
        switch (waveIndex)
        {
            case 0:
                save.storyState = STORY_STATE.Win1;
                break;
            case 1:
                save.storyState = STORY_STATE.Win2;
                break;
            case 2:
                save.storyState = STORY_STATE.Win3;
                break;
        }
    }
    public void StoryDefeat()
    {
        switch (waveIndex)
        {
            case 0:
                save.storyState = STORY_STATE.Defeat1;
                break;
            case 1:
                save.storyState = STORY_STATE.Defeat2;
                break;
            case 2:
                save.storyState = STORY_STATE.Defeat3;
                break;
        }
    }
    public void StoryClear()    //스토리 전체 클리어
    {
        save.storyState = STORY_STATE.Clear;
    }
    /// <summary>
    /// A negative storyLevel reads the "intro" story. Otherwise the stage's lowercased category
    /// name must match a text asset name, and that story must have a section for the current
    /// storyState, or the dictionary lookup throws.
    /// </summary>
    public StoryRow[] GetStory()
    {
        string key = string.Empty;

        if (save.storyLevel < 0)
            key = "intro";
        else
            key = save.stages[stageIndex].category.ToString().ToLower();

        return memberStory[key].storyRows[save.storyState];
    }
    #endregion

    #region 카드
    public bool IsExistCard(CARD id)
    {
        for (int i = 0; i < save.haveCards.Count; i++)
        {
            if (save.haveCards[i].id == id)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the first card with a matching id, or null when there is none.
    /// </summary>
    public HaveCard GetHaveCard(CARD id)
    {
        for (int i = 0; i < save.haveCards.Count; i++)
        {
            if (save.haveCards[i].id == id)
                return save.haveCards[i];
        }
        return null;
    }
    /// <summary>
    /// Removes by reference, so pass the instance that GetHaveCard returned.
    /// </summary>
    public void RemoveHaveCard(HaveCard card)
    {
        save.haveCards.Remove(card);
    }
    #endregion

    #region 초기화 / Save&Load
    public void Init()
    {
        Load();
        InitStory();

        Save();
    }

    /// <summary>
    /// 새로운 세이브 파일 생성
    /// </summary>
    /// <param name="difficult"></param>
    /// <param name="isExist"> True = 스테이지 0~2는 무작위 멤버, 3은 이세돌, 4는 우왁굳 스토리로 스테이지 구성</param>
    public void NewSaveFile(STORY_DIFFICULT difficult, bool isExist)
    {
        // Starts a fresh run. Difficulty sets lives and HP, and Easy also grants two level-1
        // cards. storyLevel -1 marks the intro, and five stage slots are created; with isExist
        // false they stay null.
        save.haveCards = new List<HaveCard>();

        save.difficult = difficult;
        switch (save.difficult)
        {
            case STORY_DIFFICULT.Easy:
                save.life = 5;
                save.maxHp = save.hp = MAXHP_EASY;

                save.haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Tree, 1)));
                save.haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Snail, 1)));
                break;
            case STORY_DIFFICULT.Normal:
                save.life = 3;
                save.maxHp = save.hp = MAXHP_NORMAL;
                break;
            case STORY_DIFFICULT.Hard:
                save.life = 2;
                save.maxHp = save.hp = MAXHP_HARD;
                break;
            case STORY_DIFFICULT.Hell:
                save.life = 1;
                save.maxHp = save.hp = MAXHP_HELL;
                break;
        }
        save.storyLevel = -1;
        save.isBeforeFail = false;

        save.stages = new Stage[5];

        save.isReadStory = false;
        save.isExistData = isExist;

        if (isExist)
        {
            STORY_CATEGORY[] members = new STORY_CATEGORY[]
            {
                STORY_CATEGORY.INE,
                STORY_CATEGORY.JINGBURGER,
                STORY_CATEGORY.LILPA,
                STORY_CATEGORY.JURURU,
                STORY_CATEGORY.GOSEGU,
                STORY_CATEGORY.VIICHAN
            };

            // Shuffles with 400 to 899 random pair swaps. The first three members afterwards
            // become stages 0 to 2, so those three stages always get different members.
            int size = Random.Range(400, 900);
            for (int i = 0; i < size; i++)
            {
                int a = Random.Range(0, members.Length);
                int b = Random.Range(0, members.Length);

                STORY_CATEGORY t = members[a];
                members[a] = members[b];
                members[b] = t;
            }

            for (int i = 0; i < 3; i++)
            {
                var category = members[i];
                var musics = BundlePackage.allBundles.Where(b => b.info.storyCategory == category).Select(b => b.folder).ToList();

                // Removes random folders until three remain, with at most 100 removals. A member
                // with three or fewer songs keeps all of them.
                for (int j = 0; j < 100; j++)
                {
                    if (musics.Count > 3)
                        musics.RemoveAt(Random.Range(0, musics.Count));
                }

                save.stages[i] = new Stage(category, musics.ToArray());
            }

            var isedol = BundlePackage.allBundles.Where(b => b.info.storyCategory == STORY_CATEGORY.ISEDOL).Select(b => b.folder).ToArray();
            // Stages 3 and 4 each get a single random song from their category.
            save.stages[3] = new Stage(STORY_CATEGORY.ISEDOL, isedol[Random.Range(0, isedol.Length)]);

            var wakgood = BundlePackage.allBundles.Where(b => b.info.storyCategory == STORY_CATEGORY.WAKGOOD).Select(b => b.folder).ToArray();
            save.stages[4] = new Stage(STORY_CATEGORY.WAKGOOD, wakgood[Random.Range(0, wakgood.Length)]);
        }

        // Saved straight away so Load can read the file back.
        Save();
    }

    /// <summary>
    /// Keys are text asset names, which GetStory looks up by lowercased category name or "intro".
    /// </summary>
    void InitStory()
    {
        memberStory = new Dictionary<string, Story>();
        foreach (var item in storys)
        {
            memberStory.Add(item.name, new Story(item.text.Trim()));
        }
    }

    private string GetFolderName()
    {
        return "SaveData";
    }

    public void Save()
    {
        using (System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(Application.dataPath, GetFolderName(), FILENAME)))
        {
            string saveString = JsonUtility.ToJson(save, true);
            file.Write(CryptManager.Encrypt(saveString));
        }
    }
    public void Load()
    {
        // The folder is created first because Save, reached through NewSaveFile when no file
        // exists, opens a StreamWriter, and StreamWriter does not create directories.
        var path = System.IO.Path.Combine(Application.dataPath, GetFolderName());
        if (!System.IO.Directory.Exists(path))
            System.IO.Directory.CreateDirectory(path);

        var filePath = System.IO.Path.Combine(Application.dataPath, GetFolderName(), FILENAME);
        if (!System.IO.File.Exists(filePath))
            NewSaveFile(global::STORY_DIFFICULT.Easy, false);

        using (System.IO.StreamReader file = new System.IO.StreamReader(filePath))
        {
            string loadData = file.ReadToEnd().Trim();
            loadData = CryptManager.Decrypt(loadData);
            save = JsonUtility.FromJson<StorySaveData>(loadData);
            // Clamps the difficulty into the enum's range in case the stored number is outside it.
            save.difficult = (global::STORY_DIFFICULT)Mathf.Clamp((int)save.difficult, 0, (int)global::STORY_DIFFICULT.Count - 1);
        }
    }
    public void Remove()
    {
        // Deletes only the file; the save already in memory is untouched.
        string path = System.IO.Path.Combine(Application.dataPath, GetFolderName(), FILENAME);
        if (System.IO.File.Exists(path))
            System.IO.File.Delete(path);
    }
    #endregion
}
