/*
 * Loads the song library from a GameFolder of songs through MusicDB.LoadPlaybundles, whose
 * callbacks deliver the bundles and the progress. One bundle's modes and mode changes are then
 * checked, and BundleHandler.Extract filters bundles by level range. Each DB.Handler loader
 * coroutine is run to its end through reflection.
 */
using System.Collections;
using Xunit;

/// <summary>The song library: bundles from the Music folder, modes, level ranges and the loaders by file type.</summary>
public class LibraryTests
{
    [Fact]
    public void MusicFolderGivesABundlePerSongWithSheetsByModeAndLoadersByType()
    {
        using var folder = new GameFolder(songs: true);
        // The empty NO_AUDIO folder sits beside the songs, and the bundle count below is still 20.
        Directory.CreateDirectory(Path.Combine(folder.Music, "NO_AUDIO"));
        PlayMusicBundle[] bundles = null;
        var progress = new List<float>();
        // The progress callback is called repeatedly, and the last value reported must be 1.
        MusicDB.LoadPlaybundles(b => bundles = b, (p, done) => progress.Add(p));

        Assert.Equal(20, bundles.Length);
        Assert.Equal(1f, progress.Last());
        var ine = bundles.Single(b => b.folder == "INE_01");
        Assert.Equal(("INE_01", STORY_CATEGORY.INE, 120), (ine.rootFileName, ine.info.storyCategory, ine.info.bpm));
        Assert.Equal(4, ine.album.texture.width);
        Assert.Equal(new[] { MODE.Messi, MODE.Angel, MODE.Wakgood }, ine.ActiveModes);
        Assert.Equal(MODE.Messi, ine.sheet.mode);
        // From the first mode, ChangeMode(true) fails and keeps Messi, while ChangeMode(false)
        // moves on to Angel.
        Assert.False(ine.ChangeMode(true));
        Assert.True(ine.ChangeMode(false));
        Assert.Equal(MODE.Angel, ine.sheet.mode);
        // Minsu is not among the bundle's active modes, so the change is refused.
        Assert.False(ine.ChangeMode(MODE.Minsu));
        Assert.Equal(10, ine.sheet.notes.Length);

        // Levels 1 to 3 keep all 20 bundles, and for each one only its Messi sheet falls in that
        // range.
        var easy = BundleHandler.Extract(bundles, 1, 3);
        Assert.Equal(20, easy.Count);
        Assert.All(easy, b => Assert.Equal(new[] { MODE.Messi }, b.mode));
        Assert.Equal("WAKGOOD_01", BundleHandler.Extract(bundles, 13, 15).Single().rootFileName);

        // Download returns an IEnumerator, and MoveNext is called until it ends without any frame
        // loop; the callback's value is then returned.
        object Load(string handler)
        {
            var type = typeof(MusicDB).Assembly.GetType("DB.Handler." + handler);
            var loader = Activator.CreateInstance(type, "INE_01");
            object loaded = null;
            var routine = (IEnumerator)type.GetMethod("Download").Invoke(loader, new object[] { (Action<object>)(o => loaded = o) });
            while (routine.MoveNext()) { }
            return loaded;
        }
        Assert.Equal(10f, ((UnityEngine.AudioClip)Load("AudioHandler")).length, 1);
        Assert.Equal("Album", ((UnityEngine.Sprite)Load("SpriteHandler")).name);
        // The info and sheet loaders return encrypted text, so it is decrypted before it is
        // checked.
        Assert.Contains("\"bpm\":120", CryptManager.Decrypt((string)Load("InfoHandler")));
        // Splitting on quotes makes piece 3 the value of the first JSON string field.
        Assert.StartsWith("INE_01 ", CryptManager.Decrypt((string)Load("SheetHandler")).Split('"')[3]);
    }
}
