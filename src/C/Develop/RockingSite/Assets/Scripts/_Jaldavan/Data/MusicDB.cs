/*
 * Reads songs from disk: each subfolder holding an .ogg file is a song, and its files are sorted
 * by extension into album art, encrypted JSON charts and info, videos and audio. Paths builds
 * every folder and file path from one base folder under the application data path. The loaders are
 * async void, so results arrive only through callbacks. Image and audio files are fetched one at a
 * time through UnityWebRequest, yielding with Task.Yield until each request finishes. The static
 * constructor makes sure the base folder exists before any member runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public static class Paths
{
    /// <summary>
    /// Paths under this base use forward slashes: GetFilePath("A", "song", "info") gives base +
    /// "/A/song.info".
    /// </summary>
    public static string defaultPath = Application.dataPath + "/Music";
    public static string defaultPatchPath = @"C:\Develop\WJMAX_Patch";
    public static string GetFolderPath(string directory) => defaultPath + "/" + directory;
    public static string GetFilePath(string directory, string fileName, string extention) => GetFolderPath(directory) + "/" + fileName + "." + extention;
}

public class MusicDB : MonoBehaviour
{
    /// <summary>
    /// Runs once, before the first use of MusicDB, so later directory listings start from a folder
    /// that exists.
    /// </summary>
    static MusicDB()
    {
        if(!Directory.Exists(Paths.defaultPath))
            Directory.CreateDirectory(Paths.defaultPath);
    }

    /// <summary>
    /// Deletes the base folder and every song in it, then recreates it empty.
    /// </summary>
    public static void ClearMusicFolder()
    {
        if(Directory.Exists(Paths.defaultPath))
            Directory.Delete(Paths.defaultPath, true);

        Directory.CreateDirectory(Paths.defaultPath);
    }

    #region Directory 가져오기

    public static string[] GetFolderNames()
    {
        if(!Directory.Exists(Paths.defaultPath))
            Directory.CreateDirectory(Paths.defaultPath);

        // Keeps only subfolders that hold at least one .ogg file and returns their bare names, not
        // full paths.
        return Directory.GetDirectories(Paths.defaultPath).Where(directory => Directory.GetFiles(directory, "*.ogg").Count() > 0).Select(path => Path.GetFileName(path)).ToArray();
    }

    public static string[] GetSheetNames(string folder)
    {
        // Lists chart files by their .txt extension, skips any whose path contains "_$info", and
        // returns names without the extension.
        return Directory.GetFiles(Paths.GetFolderPath(folder), "*.txt").Where(file => !file.Contains("_$info")).Select(path => Path.GetFileNameWithoutExtension(path)).ToArray();
    }

    #endregion

    /// <summary>
    /// For each song folder that also exists under the patch path, lists its .ogg files by name
    /// without the extension. Folders missing there are skipped.
    /// </summary>
    public static string[] GetPatchList()
    {
        var allDirectories = GetFolderNames();
        List<string> patchList = new List<string>();

        for(int i = 0; i < allDirectories.Length; ++i)
        {
            var patchFolder = Paths.defaultPatchPath + "/" + allDirectories[i];
            if(!Directory.Exists(patchFolder))
                continue;

            var allFile = Directory.GetFiles(patchFolder);

            for(int j = 0; j < allFile.Length; ++j)
            {
                var ext = Path.GetExtension(allFile[j]);

                switch(ext)
                {
                    case ".ogg":
                        patchList.Add(Path.GetFileName(allFile[j]).Replace(".ogg", string.Empty));
                        break;
                }
            }
        }

        return patchList.ToArray();
    }

    #region 파일 불러오기
    public static async void LoadEditBundle(string folder, System.Action<EditMusicBundle> callback)
    {
        // A null or empty folder reports null through the callback without touching the disk.
        if(string.IsNullOrEmpty(folder))
        {
            callback?.Invoke(null);
            return;
        }

        var filePathes = Directory.GetFiles(Paths.GetFolderPath(folder));

        MusicInfo info = new MusicInfo();
        AudioClip audioClip = null;
        var rootFileName = string.Empty;

        for(int i = 0; i < filePathes.Length; ++i)
        {
            var ext = Path.GetExtension(filePathes[i]);

            // Files named with "_hidden" are ignored for both info and audio, and when several
            // files match, the last one listed wins. With no .info file, info stays a default
            // MusicInfo; with no .ogg file, the clip is null and the root name is empty.
            switch(ext)
            {
                case ".info":
                    if(filePathes[i].Contains("_hidden"))
                        continue;
                    info = LoadJsonFile<MusicInfo>(filePathes[i]);
                    break;
                case ".ogg":
                    if(filePathes[i].Contains("_hidden"))
                        break;
                    audioClip = await LoadAudioHandler(filePathes[i]);
                    rootFileName = Path.GetFileName(filePathes[i]).Replace(".ogg", string.Empty);
                    break;
            }
        }

        callback?.Invoke(new EditMusicBundle(folder, rootFileName, info, audioClip));
    }

    /// <summary>
    /// onProgress is called after every folder with no null check, so it must be supplied. With 4
    /// folders it reports 0.25, 0.5, 0.75 and 1.0, and the flag is true only on the last call. With
    /// no folders it is never called, and callback receives an empty array.
    /// </summary>
    public static async void LoadPlaybundles(System.Action<PlayMusicBundle[]> callback, System.Action<float, bool> onProgress)
    {
        List<PlayMusicBundle> bundleList = new List<PlayMusicBundle>();

        // Folders are processed in name order, so the bundle array comes out in folder-name order.
        var folders = GetFolderNames().OrderBy(name => name).ToArray();

        int current = 0;
        float max = folders.Length;

        foreach(var folder in folders)
        {
            var filePathes = Directory.GetFiles(Paths.GetFolderPath(folder));

            Sprite album = null;
            MusicInfo info = null;
            List<MusicSheet> sheetList = new List<MusicSheet>();

            var audioPath = string.Empty;
            var hiddenAudioPath = string.Empty;
            var videoUrl = string.Empty;
            var hiddenUrl = string.Empty;
            var previewUrl = string.Empty;
            var rootFileName = string.Empty;

            bool isAudio = false;

            for(int i = 0; i < filePathes.Length; ++i)
            {
                var ext = Path.GetExtension(filePathes[i]);

                switch(ext)
                {
                    case ".jpg": case ".jpeg": case ".png":
                        album = await LoadSpriteHandler(filePathes[i]);
                        break;
                    case ".txt":
                        var sheetData = LoadJsonFile<MusicSheet.SheetData>(filePathes[i]);
                        // A chart file that deserializes to null is skipped.
                        if(sheetData == null)
                            continue;

                        sheetList.Add(new MusicSheet(sheetData));
                        break;
                    case ".info":
                        info = LoadJsonFile<MusicInfo>(filePathes[i]);
                        break;
                    case ".mp4":
                        var lowerVideoPath = filePathes[i].ToLower();
                        // "preview" is tested before "hidden", so a file whose path contains both
                        // becomes the preview. Lowering the path first makes both tests
                        // case-insensitive.
                        if(lowerVideoPath.Contains("preview"))
                        {
                            previewUrl = filePathes[i];
                        }
                        else if(lowerVideoPath.Contains("hidden"))
                        {
                            hiddenUrl = filePathes[i];
                        }
                        else
                        {
                            videoUrl = filePathes[i];
                        }
                        break;
                    case ".ogg":
                        var lowerAudioPath = filePathes[i].ToLower();
                        if(lowerAudioPath.Contains("hidden"))
                        {
                            hiddenAudioPath = filePathes[i];
                        }
                        else
                        {
                            isAudio = true;
                            audioPath = filePathes[i];
                            rootFileName = Path.GetFileName(filePathes[i]).Replace(".ogg", string.Empty);
                        }
                        break;
                }
            }

            // A folder becomes a bundle only with an info file, a main .ogg and at least one
            // chart. Charts are sorted by their mode's integer value, so sheets[0] is the lowest
            // mode.
            if(info != null && isAudio && sheetList.Count > 0)
                bundleList.Add(new PlayMusicBundle(folder, rootFileName, audioPath, hiddenAudioPath, info, videoUrl, hiddenUrl, previewUrl, album, sheetList.OrderBy(sheet => (int)sheet.mode).ToArray()));

            current++;
            onProgress(current / max, current >= max);

            info = null;
        }

        callback?.Invoke(bundleList.ToArray());
    }
    #endregion

    #region 파일 로드 함수들

    private static async Task<Sprite> LoadSpriteHandler(string path)
    {
        Sprite sprite = null;

        // Loads the local file through a texture request. On failure it logs a message and returns
        // null, which leaves the song without album art.
        using(var www = UnityWebRequestTexture.GetTexture(path))
        {
            www.SendWebRequest();

            while(!www.isDone)
            {
                await Task.Yield();
            }
            
            if(www.result == UnityWebRequest.Result.Success)
            {
                var downloadTexture = DownloadHandlerTexture.GetContent(www);
                // The sprite spans the whole texture and has a centered pivot.
                sprite = Sprite.Create(downloadTexture, new Rect(0, 0, downloadTexture.width, downloadTexture.height), new Vector2(0.5f, 0.5f));
                sprite.name = "Album";
            }
            else
            {
                Debug.Log("이미지 파일이 없습니다!!");
            }
        }
        return sprite;
    }

    /// <summary>
    /// Reads the whole file, trims surrounding whitespace, decrypts it and deserializes it. This
    /// reverses the steps of EditMusicBundle.SaveMusicInfo.
    /// </summary>
    private static T LoadJsonFile<T>(string path) where T : class
    {
        using(StreamReader sr = new StreamReader(path))
        {
            var json = sr.ReadToEnd().Trim();
            json = CryptManager.Decrypt(json);
            return JsonUtility.FromJson<T>(json);
        }
    }

    /// <summary>
    /// callback is invoked without a null check, so it must be supplied; it receives null when
    /// loading fails.
    /// </summary>
    public static async void LoadAudioClip(string audioPath, System.Action<AudioClip> callback)
    {
        var audioClip = await LoadAudioHandler(audioPath);
        callback(audioClip);
    }

    /// <summary>
    /// Decodes the file as Ogg Vorbis, and the using declaration disposes the request when the
    /// method ends. A failure logs the path and returns null.
    /// </summary>
    private static async Task<AudioClip> LoadAudioHandler(string path)
    {
        AudioClip audioClip = null;

        using var www = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.OGGVORBIS);
        www.SendWebRequest();

        while(!www.isDone)
        {
            await Task.Yield();
        }

        if(www.result == UnityWebRequest.Result.Success)
        {
            audioClip = DownloadHandlerAudioClip.GetContent(www);
            audioClip.name = "Audio";
        }
        else
        {
            Debug.Log("오디오 파일이 없습니다!! : " + path);
        }

        return audioClip;
    }
    #endregion
}
