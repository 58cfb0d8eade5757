/*
 * Normal mode song select: Start clears story mode, loads the closet, shows the speed and the
 * first song, and fades in. Update handles one key group per frame: it moves index through
 * BundlePackage.allBundles or changes difficulty, play mode or speed, and Return passes the song
 * to MusicSelectRoot.PlayMusic. Input is ignored while a window is showing or after PlayMusic
 * locks it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// 일반 모드 곡 선택. 위아래로 곡, 좌우로 난이도, Z/X로 플레이 모드, 1/2로 속도, Return으로 시작.
/// </summary>
public class MainMusicSelect : MusicSelectRoot
{
    [SerializeField] private TMP_Text gameModeText;

    private int index;

    private void Start()
    {
        sceneName = "Main";
        User.Instance.isStoryMode = false;
        BundlePackage.closet.Load();
        // A step of 0 only clamps the stored speed and displays it.
        OnChangeSpeed(0f);
        SetupMusic();
        Fader.Instance.FadeIn();
    }

    private void SetupMusic()
    {
        var bundle = BundlePackage.allBundles[index];
        SetupMusicInfo(bundle);
        gameModeText.text = BundlePackage.closet.GetOptionStr(CLOSET.MODE);
        previewVideo.url = bundle.previewUrl;
        previewVideo.Prepare();
    }

    private void Update()
    {
        if (Windows.isShowing || isLockInput)
            return;

        int count = BundlePackage.allBundles.Length;
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            // Up adds count - 1 instead of subtracting 1, which keeps the sum non-negative; with
            // 10 songs, up from 0 gives 9 and down from 9 gives 0.
            index = (index + (Input.GetKeyDown(KeyCode.UpArrow) ? count - 1 : 1)) % count;
            SetupMusic();
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (BundlePackage.allBundles[index].ChangeMode(Input.GetKeyDown(KeyCode.LeftArrow)))
                SetupMusic();
        }
        else if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.X))
        {
            if (BundlePackage.closet.ChangeOption(CLOSET.MODE, Input.GetKeyDown(KeyCode.Z)))
            {
                BundlePackage.closet.Save();
                SetupMusic();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Alpha2))
        {
            OnChangeSpeed(Input.GetKeyDown(KeyCode.Alpha1) ? -1 : 1);
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            PlayMusic(BundlePackage.allBundles[index]);
        }
    }
}
