/*
 * Collects, for each song that has a category, the modes whose chart level falls within an
 * inclusive range, producing a list of song and mode pairs.
 */
using System.Collections.Generic;
using System.Linq;

public class RandomMusicBundle
{
    public string rootFileName;
    public MODE[] mode;

    public RandomMusicBundle(string rootFileName, MODE [] mode)
    {
        this.rootFileName = rootFileName;
        this.mode = mode;
    }
}

public static class BundleHandler
{
    /// <summary>
    /// Both bounds are inclusive: with minLevel 5 and maxLevel 7, charts at levels 4, 6 and 8 yield
    /// only the level-6 mode. Songs with category None or with no matching chart are left out.
    /// </summary>
    public static List<RandomMusicBundle> Extract(PlayMusicBundle[] allBundles, int minLevel, int maxLevel)
    {
        List<RandomMusicBundle> result = new List<RandomMusicBundle>();

        foreach(var bundle in allBundles)
        {
            if(bundle.info.musicCategory == MUSIC_CATEGORY.None)
                continue;

            List<MODE> modes = new List<MODE>();

            foreach(var sheet in bundle.MusicSheets)
            {
                if(minLevel <= sheet.level && sheet.level <= maxLevel)
                {
                    modes.Add(sheet.mode);
                }
            }

            if(modes.Count > 0)
            {
                result.Add(new RandomMusicBundle(bundle.rootFileName, modes.ToArray()));
            }
        }

        return result;
    }
}
