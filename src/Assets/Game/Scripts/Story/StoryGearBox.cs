/*
 * Places world-space effects over UI pivots. After base Awake, it waits until the end of the first
 * frame, then maps each pivot's screen position to the world with z set to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryGearBox : GearBox
{
    [SerializeField]
    private RectTransform[] effectPivot;
    [SerializeField]
    private Transform[] effects;

    protected void Awake()
    {
        base.Awake();
        StartCoroutine(IESetupPosition());
    }

    private IEnumerator IESetupPosition()
    {
        yield return new WaitForEndOfFrame();
        var mainCamera = Camera.main;
        for (int i = 0; i < effectPivot.Length; i++)
        {
            // Index i pairs a pivot with an effect, so effects needs at least as many entries as
            // effectPivot.
            Vector3 position = mainCamera.ScreenToWorldPoint(effectPivot[i].position);
            position.z = 0;
            effects[i].position = position;
        }
    }
}
