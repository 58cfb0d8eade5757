/*
 * Draws a hold note as head, connecting line and tail images that share one RectTransform, built
 * on the single-note behaviour in Note. Each override calls the base first and then keeps the
 * three images in step: masking turns on only after a successful head hit, a grey tint marks a
 * failed or released hold, and HitEnd hides the line and tail.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongNote : Note
{
    [Header("Long Note")]
    [SerializeField] protected Image tailNoteImage;
    [SerializeField] protected Image lineImage;
    [SerializeField] protected Sprite outSideLineSprite;
    [SerializeField] protected Sprite inSideLineSprite;

    /// <summary>
    /// Grey at 70% alpha, applied to all three images by SwitchColor(false); white restores them.
    /// </summary>
    private Color disableColor = new Color(0.6f, 0.6f, 0.6f, 0.7f);

    public override void SetNote(KEY key, NoteData data, bool isEditMode = false)
    {
        base.SetNote(key, data, isEditMode);

        SwitchMaskable(false);

        // Lanes 1 and 2 take the inSide sprites, matching how Note.SetNote picks the head sprite.
        tailNoteImage.sprite = (data.index == 1 || data.index == 2)
            ? inSideNoteSprite : outSideNoteSprite;

        lineImage.sprite = (data.index == 1 || data.index == 2)
            ? inSideLineSprite : outSideLineSprite;

        SwitchColor(true);
    }

    public override void UpdatePosition()
    {
        base.UpdatePosition();

        // The rect spans from head to tail in the same units as Note.UpdatePosition: a head at 320
        // and a tail at 480 give a height of 160. The base runs first so that the head y is
        // current.
        float headY = transform.localPosition.y;
        float tailY = Music.Instance.MilliSecToHeight(data.tailMilliSec);
        rectTransform.sizeDelta
            = new Vector2(rectTransform.sizeDelta.x, tailY - headY);
    }

    public override void HitSuccess()
    {
        base.HitSuccess();

        SwitchMaskable(true);
    }

    public override void HitFail()
    {
        base.HitFail();

        SwitchMaskable(false);
        SwitchColor(false);
    }

    public override void OneAwayLongNote()
    {
        SwitchColor(false);
    }

    /// <summary>
    /// Does not call the base, so the head image keeps whatever HitSuccess or HitFail set. The null
    /// checks let this run when the images are unassigned.
    /// </summary>
    public override void HitEnd()
    {
        if (lineImage != null)
            lineImage.enabled = false;

        if (tailNoteImage != null)
            tailNoteImage.enabled = false;
    }

    public override void ResetNote()
    {
        base.ResetNote();

        tailNoteImage.enabled = true;
        lineImage.enabled = true;

        SwitchMaskable(false);
        SwitchColor(true);
    }

    private void SwitchMaskable(bool isOn)
    {
        noteImage.maskable = isOn;
        tailNoteImage.maskable = isOn;
        lineImage.maskable = isOn;
    }

    private void SwitchColor(bool isAlive)
    {
        noteImage.color = isAlive ? Color.white : disableColor;
        tailNoteImage.color = isAlive ? Color.white : disableColor;
        lineImage.color = isAlive ? Color.white : disableColor;
    }
}
