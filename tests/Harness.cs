using System.Diagnostics;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game folder for one test: the data folder the game and PlayerPrefs use, songs copied in on request.</summary>
public sealed class GameFolder : IDisposable
{
    /// <summary>
    /// Rewrites the patch server's address to a loopback port, so update checks fail and the game
    /// takes its no-server path.
    /// </summary>
    public const string NO_SERVER = "https://patchserver.example/=http://127.0.0.1:1/";

    public static readonly string Repo = FindRepo();
    public static readonly string Patches = Path.Combine(Repo, "stubs", "PatchServer", "www", "patches");

    /// <summary>
    /// A new GUID per folder keeps tests from sharing saves. Dispose deletes the whole tree.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "wjmax-test-" + Guid.NewGuid().ToString("N"));
    public string Data => Path.Combine(Root, "Data");
    public string Music => Path.Combine(Data, "Music");
    public string SaveData => Path.Combine(Data, "SaveData");

    public GameFolder(bool songs = false)
    {
        Directory.CreateDirectory(Data);
        // This is a process-wide variable, which is why the assembly turns off parallel tests.
        // Dispose clears it.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Data);
        Paths.defaultPath = Application.dataPath + "/Music";
        if (songs)
            CopySongs();
    }

    public void CopySongs()
    {
        // Patches holds bundle folders that each hold song folders, and every song lands directly
        // under Music. File.Copy does not overwrite, so a song folder name repeated across bundles
        // throws.
        foreach (var song in Directory.GetDirectories(Patches).SelectMany(Directory.GetDirectories))
        {
            var target = Directory.CreateDirectory(Path.Combine(Music, Path.GetFileName(song))).FullName;
            foreach (var file in Directory.GetFiles(song))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }
    }

    /// <summary>A story save as the game writes it: the stages of the members given, then ISEDOL and WAKGOOD; tutorials already seen.</summary>
    public StorySaveData WriteStory(STORY_DIFFICULT difficult, int level, int hp, int life, STORY_CATEGORY[] members, params CARD[] cards)
    {
        // Members before ISEDOL get three stages, while ISEDOL and WAKGOOD get one. For example,
        // INE gives INE_01, INE_02 and INE_03.
        var save = new StorySaveData
        {
            difficult = difficult, storyLevel = level, isReadStory = true, isExistData = true, maxHp = hp, hp = hp, life = life,
            haveCards = cards.Select(id => new HaveCard { id = id, name = id.ToString(), level = 1, maxLevel = 3 }).ToList(),
            stages = members.Concat(new[] { STORY_CATEGORY.ISEDOL, STORY_CATEGORY.WAKGOOD }).Select(member =>
                new Stage(member, Enumerable.Range(1, member < STORY_CATEGORY.ISEDOL ? 3 : 1).Select(i => $"{member}_0{i}").ToArray())).ToArray(),
        };
        // Replaces PlayerPrefs.json outright with every tutorial marked seen, so any other prefs
        // are lost.
        File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), "{" + string.Join(",",
            Enum.GetNames(typeof(TutorialData.TUTORIAL)).Select(name => $"\"Tutorial_{name}\":1")) + "}");
        return WriteStory(save);
    }

    public StorySaveData WriteStory(StorySaveData save)
    {
        Directory.CreateDirectory(SaveData);
        File.WriteAllText(Path.Combine(SaveData, "Story.wak"), CryptManager.Encrypt(JsonUtility.ToJson(save, true)));
        return save;
    }

    /// <summary>
    /// Matches the pretty-printed form with a space after the colon. A missing key makes int.Parse
    /// fail.
    /// </summary>
    public int Pref(string key) =>
        int.Parse(System.Text.RegularExpressions.Regex.Match(File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json")), $"\"{key}\": (-?\\d+)").Groups[1].Value);

    public StorySaveData ReadStory() => JsonUtility.FromJson<StorySaveData>(Decrypt("SaveData", "Story.wak"));

    /// <summary>Reads a file the game wrote with CryptManager.</summary>
    public string Decrypt(params string[] path) => CryptManager.Decrypt(File.ReadAllText(Path.Combine(new[] { Data }.Concat(path).ToArray())).Trim());

    /// <summary>
    /// Starts the Player on this folder as a player would, feeds it the commands (one a line) and returns what it printed.
    /// </summary>
    public string Play(string commands, string server = NO_SERVER, string scene = null, int seed = 7)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // A null scene is dropped, so no scene argument is passed.
        foreach (var arg in new[] { "exec", PlayerDll, Data, scene }.Where(a => a != null))
            info.ArgumentList.Add(arg);
        info.Environment["UNITY_URL_REWRITE"] = server;
        // A fixed seed keeps the Player's random choices repeatable between runs.
        info.Environment["UNITY_RANDOM_SEED"] = seed.ToString();

        using var process = Process.Start(info);
        // Both streams are read asynchronously before input is written, so a full output pipe
        // cannot stall the Player while the test is still writing.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        try
        {
            // Each ";" becomes a line, and the trailing quit ends the Player once the commands run
            // out.
            process.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
            process.StandardInput.Close();
        }
        catch (IOException)
        {
            // 게임이 먼저 종료했다.
        }
        // The limit is two minutes. Kill(true) also ends child processes before the timeout is
        // reported.
        if (!process.WaitForExit(120_000))
        {
            process.Kill(true);
            throw new TimeoutException("Player did not finish:\n" + output.Result);
        }
        return output.Result + error.Result;
    }

    /// <summary>
    /// Uses the test build's configuration: a base directory of .../bin/Debug/net10.0/ gives
    /// "Debug".
    /// </summary>
    private static string PlayerDll => Path.Combine(Repo, "example", "Player", "bin",
        Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/'))), "net10.0", "Player.dll");

    private static string FindRepo()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // With no Program.sln above, Parent runs out to null and this throws.
        while (!File.Exists(Path.Combine(dir.FullName, "Program.sln")))
            dir = dir.Parent;
        return dir.FullName;
    }

    public void Dispose()
    {
        // Cleared first, so later code in this process does not point at a deleted folder.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        Directory.Delete(Root, true);
    }
}
