/*
 * Base data for one song entry: folder, file names, metadata, media paths and the chart.
 * UpdateHidden decides on each call whether the hidden variant is used. LoadAudioClip then loads
 * audio from the path matching that choice, so UpdateHidden should run before LoadAudioClip.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MusicBundle
{
    public string folder;
    public string rootFileName;
    public MusicInfo info;
    public AudioClip audioClip;
    public string videoUrl;
    public string hiddenUrl;
    public string previewUrl;
    public string audioPath;
    public string hiddenAudioPath;
    public Sprite album;
    public bool isPlayHidden;
    public MusicSheet sheet;

    protected MusicBundle(string folder, string rootFileName, string audioPath, MusicInfo info) // For Editor
    {
        this.folder = folder;
        this.rootFileName = rootFileName;
        this.audioPath = audioPath;
        this.info = info;
    }
    /// <summary>
    /// Chains to the short constructor, then fills the hidden, video, preview and album fields.
    /// </summary>
    protected MusicBundle(string folder, string rootFileName, string audioPath, string hiddenAudioPath, MusicInfo info, string videoUrl, string hiddenUrl, string previewUrl, Sprite album)
        : this(folder, rootFileName, audioPath, info)
    {
        this.hiddenAudioPath = hiddenAudioPath;
        this.videoUrl = videoUrl;
        this.hiddenUrl = hiddenUrl;
        this.previewUrl = previewUrl;
        this.album = album;
    }

    public void UpdateHidden()
    {
        // If either hidden field is missing, isPlayHidden is forced false.
        if(!string.IsNullOrEmpty(hiddenUrl) && !string.IsNullOrEmpty(hiddenAudioPath))
        {
            // URL, 경로 둘 다 있어야 한다. 둘 중 하나만 있으면 히든을 보여줄 수 없다.
            System.DateTime time = System.DateTime.Now;
            // Re-rolled on every call, so the choice can change between calls.
            isPlayHidden = Random.Range(0, 50) == Random.Range(0, 50); // 1/50
            
            // 만우절 날에는 보여준다.
            if(time.Month == 4 && time.Day == 1)
            {
                isPlayHidden = true;
            }
        }
        else
        {
            isPlayHidden = false;
        }
    }
    public void LoadAudioClip(System.Action callback)
    {
        // audioClip is assigned before the callback runs, so the callback can already use it.
        MusicDB.LoadAudioClip(isPlayHidden ? hiddenAudioPath : audioPath, (returnClip) =>
        {
            audioClip = returnClip;
            callback?.Invoke();
        });
    }
}
