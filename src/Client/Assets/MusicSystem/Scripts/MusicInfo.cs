/*
 * Describes a song's metadata with constructor defaults; url, version and time keep their type
 * defaults.
 */
using System;

[Serializable]
public class MusicInfo
{
    public string title;
    public string artist;
    public MUSIC_CATEGORY musicCategory;
    public STORY_CATEGORY storyCategory;
    public int bpm;
    public BEAT_METER beatMeter;
    public string url;
    public string version;
    public int time;

    public MusicInfo()
    {
        title = string.Empty;
        artist = string.Empty;
        musicCategory = MUSIC_CATEGORY.INE;
        storyCategory = STORY_CATEGORY.DontShow;
        bpm = 0;
        beatMeter = BEAT_METER.BEAT4;
    }

    #region Editor
    public bool IsSetInfo()
    {
        // Info counts as set only with a non-empty title and a bpm above zero, so the default bpm
        // of 0 never passes.
        return !string.IsNullOrEmpty(title) && bpm > 0;
    }
    #endregion
}
