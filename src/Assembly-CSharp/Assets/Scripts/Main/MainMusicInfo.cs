/*
 * Shows a song's title, artist, mode with level, and album art, plus the player's rank and full
 * combo for that song and mode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMusicInfo : MonoBehaviour
{
    [Header("Info")]
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text artistText;
    [SerializeField] private TMP_Text levelText;
    [SerializeField] private Image albumImage;

    [Header("Record")]
    [SerializeField] protected Image rankImage;
    [SerializeField] protected Image fullComboImage;
    [SerializeField] private Sprite[] rankSprites;

    public virtual void SetupMusicInfo(PlayMusicBundle bundle)
    {
        titleText.text = bundle.info.title;
        artistText.text = bundle.info.artist;
        levelText.text = $"{bundle.sheet.mode} Lv.{bundle.sheet.level}";
        albumImage.sprite = bundle.album;

        // The record is looked up by folder, sheet mode and the closet's isPlusMode flag, so that
        // flag decides which record is read.
        var record = BundlePackage.userRecord.GetRecord(bundle.folder, bundle.sheet.mode, BundlePackage.closet.isPlusMode);
        // With no record, or a rank not above None, the rank image is hidden; the full combo image
        // also needs a record.
        bool isRanked = record != null && record.rank > RANK.None;
        rankImage.enabled = isRanked;
        if (isRanked)
        {
            rankImage.sprite = rankSprites[(int)record.rank];
        }
        fullComboImage.enabled = record != null && record.isFullCombo;
    }
}
