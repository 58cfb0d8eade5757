/*
 * Contract for UI items that expose their RectTransform and a settable edit index.
 */
using UnityEngine;

public interface IEditIndex
{
    RectTransform rect        { get; set; }
    int           editIndex   { get; set; }
}
