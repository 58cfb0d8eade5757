/*
 * Builds the shared ScriptableObject assets once, the first time the class is used. Static field
 * initializers run in declaration order, so MEMBER_KEYS is ready before story and resource need
 * it. The static constructor body runs after all of them and registers an audio mixer with
 * Resources under "Mixer". The story bundle reads the .csv files under a Story folder beside the
 * running assembly. The resource bundle is filled through Build.Set from one anonymous object of
 * named arrays.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The project's ScriptableObject assets, one instance each, shared by every scene that refers to them.
/// Art and voices are blank placeholders with the names the code looks up.
/// </summary>
public static class GameAssets
{
    /// <summary>The story members' keys, as MemberConvert gives them; 'p' is the hidden boss's.</summary>
    public static readonly char[] MEMBER_KEYS = Enumerable.Range(0, (int)STORY_CATEGORY.Count).Select(i => ((STORY_CATEGORY)i).ToKey()).ToArray();

    public static readonly ClosetBundle closet = ScriptableObject.CreateInstance<ClosetBundle>();
    public static readonly ResultData result = ScriptableObject.CreateInstance<ResultData>();
    public static readonly UserRecordBundle record = ScriptableObject.CreateInstance<UserRecordBundle>();
    public static readonly StoryBundle story = CreateStory();
    public static readonly ResourceBundle resource = CreateResource();

    static GameAssets()
    {
        Resources.Add("Mixer", new AudioMixer { name = "Mixer" });
    }

    private static StoryBundle CreateStory()
    {
        var story = ScriptableObject.CreateInstance<StoryBundle>();
        // Sorting by path keeps the storys order independent of how the file system lists files.
        // Each asset is named by its file name without extension. If the Story folder is missing,
        // Directory.GetFiles throws and the type initializer fails.
        story.storys = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Story"), "*.csv").OrderBy(path => path)
            .Select(path => new TextAsset(File.ReadAllText(path)) { name = Path.GetFileNameWithoutExtension(path) }).ToArray();
        return story;
    }

    /// <summary>
    /// Keys form the outer loop and numbers the inner one, as two digits from 1. With an empty
    /// prefix and count 9, the first key k gives k01 to k09, and the list ends with p01 to p09 from
    /// the appended 'p'.
    /// </summary>
    private static string[] MemberNames(string prefix, int count) =>
        MEMBER_KEYS.Append('p').SelectMany(key => Enumerable.Range(1, count).Select(i => $"{prefix}{key}{i:00}")).ToArray();

    private static ResourceBundle CreateResource()
    {
        var resource = ScriptableObject.CreateInstance<ResourceBundle>();
        return Build.Set(resource, new
        {
            backgrounds = Enumerable.Range(0, 10).Select(i => Build.Sprite($"b{i:00}")).ToArray(),
            characters = MemberNames(string.Empty, 9).Select(Build.Sprite).ToArray(),
            cardSprites = Enum.GetNames(typeof(CARD)).Where(n => n != "None" && !n.EndsWith("2")).Select(n => Build.Sprite(n.ToLower())).ToArray(),
            cardFrames = Enum.GetNames(typeof(CARD_TYPE)).Select(Build.Sprite).ToArray(),
            modeSprites = Enumerable.Range(0, (int)MODE.Count).Select(i => new ResourceBundle.ModeSprite()).ToArray(),
            voices = MemberNames(string.Empty, 9).Concat(Enumerable.Range(1, 6).Select(i => $"a{i:00}")).Select(Build.Sound).ToArray(),
            cardTypeColors = Enumerable.Repeat(Color.white, Enum.GetNames(typeof(CARD_TYPE)).Length).ToArray(),
        });
    }
}
