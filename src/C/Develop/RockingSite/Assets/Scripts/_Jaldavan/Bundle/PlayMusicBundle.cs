/*
 * Holds one playable song with all of its charts. activeModes is taken from the sheets at
 * construction, so index i in ActiveModes names the mode of sheets[i]. Mode switching relies on
 * that match to pick the current sheet.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayMusicBundle : MusicBundle
{
    #region 플레이 모드 프로퍼티

    [SerializeField] private MusicSheet[] sheets;
    [SerializeField] private MODE[] activeModes;

    /// <summary>
    /// Returns a fresh array on each call, so callers cannot alter the stored modes.
    /// </summary>
    public MODE[] ActiveModes
    {
        get
        {
            List<MODE> modeList = new List<MODE>();

            for(int i = 0; i < activeModes.Length; ++i)
                modeList.Add(activeModes[i]);

            return modeList.ToArray();
        }
    }

    public MusicSheet[] MusicSheets => sheets;

    #endregion

    #region 생성자

    public PlayMusicBundle(string folder, string rootFileName, string audioPath, string hiddenAudioPath, MusicInfo info, string videoUrl, string hiddenUrl, string previewUrl, Sprite album, MusicSheet[] sheets) : base(folder, rootFileName, audioPath, hiddenAudioPath, info, videoUrl, hiddenUrl, previewUrl, album)
    {
        this.sheets = sheets;
        activeModes = sheets.Select(sheet => sheet.mode).ToArray();
        // Requires at least one sheet. MusicDB builds a bundle only with one or more sheets,
        // sorted by mode, so the first sheet is the lowest mode.
        sheet = sheets[0];
    }

    #endregion

    #region 모드 관련 기능 함수

    public bool IsContains(MODE mode) => ActiveModes.Contains(mode);

    /// <summary>
    /// 모드 변경
    /// </summary>
    /// <param name="isLeft">true : 한단계 왼쪽 false : 한단계 오른쪽</param>
    /// <returns>변경 되었을 경우 true하지 않았을 경우 false</returns>
    public bool ChangeMode(bool isLeft)
    {
        var currentIndex = System.Array.IndexOf(ActiveModes, sheet.mode);
        // The clamp keeps the index in range. At index 0, moving left stays at 0 and the method
        // returns false; with 3 modes, moving right from index 2 stays at 2.
        var newIndex = Mathf.Clamp(currentIndex + (isLeft ? -1 : 1), 0, ActiveModes.Length - 1);

        sheet = sheets[newIndex];

        return currentIndex != newIndex ? true : false;
    }
    
    /// <summary>
    /// 입력받은 모드로 변경합니다.
    /// </summary>
    /// <param name="mode">입력할 모드</param>
    /// <returns></returns>
    public bool ChangeMode(MODE mode)
    {
        if(!ActiveModes.Contains(mode))
            return false;

        var newIndex = System.Array.IndexOf(ActiveModes, mode);
        sheet = sheets[newIndex];

        return true;
    }
    #endregion
}
