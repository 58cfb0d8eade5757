/*
 * Persists a single Closet to an encrypted JSON file under the game's data folder. Init loads it,
 * first writing a default file if none exists. It then hands the Closet this bundle's own Save and
 * Load as callbacks, so the Closet can trigger disk I/O without knowing the path.
 */
using System.IO;
using UnityEngine;


public class ClosetBundle : ScriptableObject
{
    public Closet closet;
    
    private const string FILE_NAME = "UserCloset.wak";
    
    public void Init()
    {
        Load();
    }
    private string GetFolderName()
    {
        return "SaveData";
    }
    public void Save()
    {
        // 암호화하여 저장.
        using(StreamWriter sw = new StreamWriter(Path.Combine(Application.dataPath, GetFolderName(), FILE_NAME)))
        {
            // Pretty-printed JSON is encrypted before writing, and the writer replaces any earlier
            // file.
            string json = JsonUtility.ToJson(closet, true);
            sw.Write(CryptManager.Encrypt(json));
        }
    }


    private void Load()
    {
        string path = Path.Combine(Application.dataPath, GetFolderName());
        if(!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }


        string filePath = Path.Combine(Application.dataPath, GetFolderName(), FILE_NAME);
        // A missing file is first written with default options, so the read below finds a file to
        // open.
        if(!File.Exists(filePath))
        {
            closet = new Closet();
            Save();
        }
        
        using(StreamReader sr = new StreamReader(filePath))
        {
            string json = sr.ReadToEnd().Trim();
            json = CryptManager.Decrypt(json);

            if(closet == null)
            {
                closet = JsonUtility.FromJson<Closet>(json);
            }
            // Copy rebuilds the card list and flag array from a freshly parsed instance while
            // keeping the existing object. That object is then re-wired to this bundle's Save and
            // Load.
            closet.Copy (JsonUtility.FromJson<Closet>(json));
            closet.RegestedEvent(Save, Load);
        }
    }
}
