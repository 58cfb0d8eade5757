/*
 * One judgement lane. It holds the queue of notes that Judgement.SetupNote fills, and the key read
 * from Setting for this lane's index. It also shows the pressed state and plays a hit particle
 * placed under the hit pivot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class JudgeLine : MonoBehaviour
{
    [SerializeField] private Image lineImage;
    [SerializeField] private RectTransform hitPivot;
    [SerializeField] private ParticleSystem hitEffect;
    [SerializeField] private Toggle button;

    [SerializeField] private int index;

    private ParticleSystem effect;

    public KeyCode mainKey { get; private set; }
    public Queue<Note> noteList { get; private set; }

    private void Start()
    {
        noteList = new Queue<Note>();

        // The effect is instantiated without a parent, so UpdateHitEffect must place it in world
        // space.
        effect = Instantiate(hitEffect);	
        UpdateHitEffect();

        button.isOn = false;
        lineImage.enabled = false;
        gameObject.SetActive(true);

        // index selects this lane's binding from the KEY.Key4 set.
        mainKey = Setting.Instance.GetKey(KEY.Key4, index, true);
    }

    public void Press(bool isOn)
    {
        lineImage.enabled = isOn;
        button.isOn = isOn;
    }

    public void HitEffect()
    {
        effect.Play();
    }

    public void UpdateHitEffect()
    {
        // Converts the pivot's screen position to world space with the main camera and flattens z
        // to 0.
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(hitPivot.position);
        worldPos.z = 0.0f;
        effect.transform.position = worldPos;
    }
}
