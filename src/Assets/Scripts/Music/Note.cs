/*
 * Places and shows one note of the sheet in the scroll area and lets notes be sorted by time and
 * lane. SetNote must run after Music.SetupMusic, because it turns the head time into a 64th-of-bar
 * index and a y position using Music's values. The hit and reset hooks only toggle the head image,
 * and LongNote extends them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Note : MonoBehaviour, IComparable<Note>
{
    public RectTransform rectTransform;

    public int comboCount = 0;

    public NoteData data;
    public int noteIndex;

    [Header("Image")]
    [SerializeField] protected Image noteImage;
    [SerializeField] protected Sprite outSideNoteSprite;
    [SerializeField] protected Sprite inSideNoteSprite;

    public NOTE type { get { return data.type; } }

    /// <summary>
    /// Sort key is the 64th index plus the lane, so notes on the same grid step order by lane.
    /// </summary>
    public double Order { get { return noteIndex + data.index; } }

    public int CompareTo(Note other)
    {
        if (Order < other.Order)
            return -1;
        else if (Order > other.Order)
            return 1;
        else
            return 0;
    }

    // =================================================== Method ===================================================

    public virtual void SetNote(KEY key, NoteData data, bool isEditMode = false)
    {
        this.data = data;
        // Example: headMilliSec 1000 with notePerMilliSec 31.25 gives index 32.
        this.noteIndex = Mathf.RoundToInt((float)(data.headMilliSec / Music.Instance.notePerMilliSec));

        this.gameObject.name = data.type == NOTE.Single
            ? string.Format("Note_{0}_{1}", noteIndex, data.index)
            : string.Format("LongNote_{0}_{1}", noteIndex, data.index);

        this.noteImage.sprite = (data.index == 1 || data.index == 2)
            ? inSideNoteSprite : outSideNoteSprite;

        UpdatePosition();

        this.comboCount = data.ComboCount();
    }

    /// <summary>
    /// Rerun whenever BEAT_HEIGHT changes, because y is the head time converted to scroll height; x
    /// comes from Judgement's lane mapping.
    /// </summary>
    public virtual void UpdatePosition()
    {
        var newPosition = Vector3.zero;
        newPosition.x = Judgement.Instance.IndexToLocalX(data.index);
        newPosition.y = (Music.Instance.MilliSecToHeight(data.headMilliSec));
        newPosition.z = 0;

        this.transform.localPosition = newPosition;
    }

    public virtual void HitSuccess()
    {
        noteImage.enabled = false;
    }

    public virtual void HitFail()
    {
        noteImage.enabled = false;
    }

    public virtual void OneAwayLongNote() { }

    public virtual void HitEnd()
    {
        noteImage.enabled = false;
    }

    public virtual void ResetNote()
    {
        noteImage.enabled = true;
    }
}
