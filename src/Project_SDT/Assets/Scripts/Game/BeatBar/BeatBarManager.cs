/*
 * Keeps a run of pooled BeatBar cells covering a scrolling viewport. Setup returns all visible
 * bars to an inactive queue and lays out a fresh run upward from the viewport bottom. OnMove then
 * moves bars from the trailing edge to the leading edge as the container shifts, using IsInside as
 * the visibility test. The visible deque stays ordered from the lowest index at the front to the
 * highest at the back.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BeatBarManager : MonoBehaviour {

    //Private Variables =================================
    private Queue<BeatBar> storage;             //창고
    private Deque<BeatBar> showing;             //풀에서 나온 애
    /// <summary>
    /// Container Y at the previous OnMove; it is compared with the current Y to pick the scroll
    /// direction.
    /// </summary>
    private float beforePosition;               //이전 prevPosY

    private float cellSize;                     //셀 사이즈
    private float viewSize;                     //뷰포트의 세로 길이
    
    private RectTransform moveRect;             //move의 RectTransform

    //Inspector ==================================
    [SerializeField]
    private RectTransform viewRect;             //뷰포트
    [SerializeField]
    private RectTransform beatParent;           //비트 컨테이너
    [SerializeField]
    private BeatBar beatPrefab;                 //비트바 프리팹

    [SerializeField]
    protected float heightOffset;               //전체 오프셋 Y

    private void Awake() {
        storage = new Queue<BeatBar>();
        showing = new Deque<BeatBar>();

        moveRect = GetComponent<RectTransform>();
    }

    private void CreateBeat() {
        var panel = Instantiate(beatPrefab, beatParent);

        panel.Init();

        storage.Enqueue(panel);
    }

    /// <summary>
    /// Creates a bar when the pool is empty, then activates it before dequeuing.
    /// </summary>
    private BeatBar GetBeat() {
        if(storage.Count <= 0) {
            CreateBeat();
        }

        storage.Peek().gameObject.SetActive(true);

        return storage.Dequeue();
    }


    //초기화 부분
    public void Setup() {
        cellSize = Music.BEAT_HEIGHT;

        viewSize = viewRect.sizeDelta.y;

        foreach(var cell in showing) {
            cell.gameObject.SetActive(false);

            storage.Enqueue(cell);
        }

        showing.Clear();

        // One extra bar covers bars cut off at both edges: a view of 1000 and a cell of 120 give
        // ceil(8.33) + 1 = 10.
        int cellCount = Mathf.CeilToInt(viewSize / Music.BEAT_HEIGHT) + 1;
        // Container Y -500, offset 20 and cell 120 give floor(4.33) = 4, which is the bar at the
        // viewport bottom.
        int beginIndex = Mathf.FloorToInt((-moveRect.localPosition.y + heightOffset) / cellSize);

        for(int i = 0; i < cellCount; i++) {
            var cell = GetBeat();

            int index = (beginIndex + i);

            cell.index = index;
            cell.rect.localPosition = new Vector3(0.0f, index * cellSize);
            cell.rect.sizeDelta = new Vector2(cell.rect.sizeDelta.x, cellSize);

            cell.UpdateBeat();

            showing.AddBack(cell);
        }
    }

    public void OnMove() {
        // A lower or unchanged container Y means the view climbs the content, so bars leave at the
        // front and are reused at the back.
        bool isMoveUp = (beforePosition >= moveRect.localPosition.y);

        // The loop is bounded by the bar count, so one call recycles at most that many bars.
        for(int i = 0, end = showing.Count; i < end; i++) {
            var first = (isMoveUp ? showing.PeekFront() : showing.PeekBack());
            var second = (isMoveUp ? showing.PeekBack() : showing.PeekFront());

            if(IsInside(first.rect)) {
                break;
            }

            Vector3 moveVector = isMoveUp ? Vector3.up : Vector3.down;

            // If the leading bar is still visible, the trailing one stacks just past it. After a
            // jump that leaves both outside, the index is recomputed from the viewport bottom when
            // moving up, or from the top when moving down.
            if(IsInside(second.rect)) {
                first.rect.localPosition = second.rect.localPosition + (moveVector * cellSize);
                first.index = second.index + (isMoveUp ? 1 : -1);
            }
            else {

                int beginIndex = Mathf.FloorToInt((-moveRect.localPosition.y + heightOffset + (isMoveUp ? 0.0f : viewSize)) / cellSize);

                first.rect.localPosition = Vector3.up * (beginIndex * cellSize);
                first.index = beginIndex;
            }

            first.UpdateBeat();

            if(isMoveUp) {
                showing.AddBack(showing.PopFront());
            }
            else {
                showing.AddFront(showing.PopBack());
            }
        }

        beforePosition = moveRect.localPosition.y;
    }

    private bool IsInside(RectTransform cell) {
        float minY = -moveRect.localPosition.y + heightOffset;
        float maxY = minY + viewSize;

        float cellY = cell.localPosition.y;
        float cellYPlusHeight = cellY + cellSize;

        // Only a strict overlap counts, so a bar whose edge just touches the viewport is treated
        // as outside.
        return ((cellY < maxY) && (cellYPlusHeight > minY)) ? true : false;
    }

    /// <summary>
    /// Reapplies UpdateBeat to every visible bar without moving any, so line visibility follows the
    /// current beat meter.
    /// </summary>
    public void UpdateBeatSnap() {
        foreach(var panel in showing) {
            panel.UpdateBeat();
        }
    }
}
