/*
 * A recyclable bar in the scrolling beat grid that caches its RectTransform and shows its line
 * only on measure boundaries.
 */
using UnityEngine;

public class BeatBar : MonoBehaviour {

    //Public Variables =========================
    [System.NonSerialized]
    public RectTransform rect;
    [System.NonSerialized]
    public int index;

    //Inspector ================================
    [SerializeField]
    private BeatBarLine barLine;

    //Public Methods ===================================
    public virtual void Init() {
        rect = GetComponent<RectTransform>();
    }

    public virtual void UpdateBeat() {
        // Index 8 with beatMeter 4 shows the line and index 6 hides it. Negative multiples such as
        // -4 also leave remainder 0, so they show it too.
        bool isLine = (index % Music.Instance.beatMeter == 0);

        barLine.gameObject.SetActive(isLine);
    }

    public virtual void UpdateKey() {
    }
}
