/*
 * Copies serialized data assets into static properties and initializes them in a fixed order, then
 * loads every play bundle through MusicDB and switches to the Title scene when they arrive. The
 * static properties stay null until StartInitialize runs, and allBundles stays null until the load
 * callback fires. onProgress is passed straight through to MusicDB.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BundlePackage : MonoBehaviour
{
    [Header("Asset")]
    [SerializeField] private ClosetBundle closetBundle;
    [SerializeField] private ResultData result;
    [SerializeField] private UserRecordBundle record;
    [SerializeField] private StoryBundle story;
    [SerializeField] private ResourceBundle resource;

    public static Closet closet { get; private set; }
    public static ResultData resultData { get; private set; }
    public static UserRecordBundle userRecord { get; private set; }
    public static StoryBundle storyBundle { get; private set; }
    public static ResourceBundle resourceBundle { get; private set; }
    public static PlayMusicBundle[] allBundles { get; private set; }

    public void StartInitialize(Action<float, bool> onProgress)
    {
        // 스토리의 새 세이브가 카드를 요구하므로 리소스가 먼저.
        resourceBundle = resource;
        resourceBundle.Init();

        storyBundle = story;
        storyBundle.Init();

        closetBundle.Init();
        // closet is read only after closetBundle.Init has run.
        closet = closetBundle.closet;

        resultData = result;
        resultData.Init();

        userRecord = record;
        userRecord.Load();

        MusicDB.LoadPlaybundles(bundles =>
        {
            allBundles = bundles;
            SceneManager.LoadScene("Title");
        }, onProgress);
    }
}
