/*
 * Base class for the play scene that scrolls notes. Awake resets the global pause flag and clears
 * the music. Start attaches the audio and video players, refreshes the speed and score UI, places
 * the sync pivot and then calls the derived StartGenerator. SetupGenerator rebuilds every note
 * from a bundle's sheet and resets the beat bars and the judgement. The protected helpers are for
 * derived classes. They scroll the whole object downward each frame or snap it to the playback
 * sample, show only the notes in view, and step the scroll speed.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections.Generic;
using System.Linq;

public abstract class Generator : MonoBehaviour
{
    // 게임 전체 일시정지 여부
    public static bool isPauseGame { get; protected set; }

    [Header("Video")]
    [SerializeField] private AudioSource musicAudio;
    [SerializeField] private VideoPlayer musicVideo;

    [Header("Note")]
    [SerializeField] protected Transform noteParent;
    [SerializeField] protected Note notePrefab;
    [SerializeField] protected LongNote longNotePrefab;

    [Header("Beat")]
    [SerializeField] protected RectTransform syncPivot;
    [SerializeField] protected BeatBarManager beatManager;
    /// <summary>
    /// Added to the lower edge of the visible band in ShowingNote.
    /// </summary>
    [SerializeField] protected float heightOffset;

    protected List<Note> noteList;
    protected Music music;
    protected User user;
    /// <summary>
    /// Cached from base.transform in Start, so it is null until Start has run.
    /// </summary>
    protected new Transform transform;
    protected RectTransform rect;

    protected bool isLockChangeSpeed;
    protected bool isEditMode;

    protected void Awake()
    {
        // Static, so a value left over from a previous scene is cleared here.
        isPauseGame = false;

        user = User.Instance;
        music = Music.Instance;

        // Runs before Start's InitMusic, so a fresh scene starts without the previous song.
        music.ClearMusic();
    }

    protected void Start()
    {
        music.InitMusic(musicAudio, musicVideo);

        transform = base.transform;
        noteList = new List<Note>();
        rect = GetComponent<RectTransform>();
        // The template stays hidden; CreateNote activates each copy it makes.
        notePrefab.gameObject.SetActive(false);

        Singleton<ComboUI>.Instance.OnSpeed(user.UserSpeed);
        Singleton<ComboUI>.Instance.OnScore(0);

        // Places the sync pivot before the derived class starts generating.
        OnApplyChangeSync();
        StartGenerator();
    }
    // 상속 클래스에서 해당 함수를 직접 구현하세요!
    protected abstract void StartGenerator();

    /// <summary>
    /// Order matters: the music must be set up before Judgement.Setup reads its timing. Old notes
    /// are destroyed before the sheet's notes are built.
    /// </summary>
    public virtual void SetupGenerator(MusicBundle bundle)
    {
        music.SetupMusic(bundle);
        beatManager.Setup();
        Singleton<Judgement>.Instance.Setup();

        foreach (Note note in noteList)
        {
            Destroy(note.gameObject);
        }
        noteList.Clear();

        foreach (NoteData data in bundle.sheet.notes)
        {
            CreateNote(data.type == NOTE.Single ? notePrefab : longNotePrefab, data);
        }

        bundle.sheet.OnEndLoad();
        music.OnStopMusic();
    }

    protected virtual void CreateNote(Note notePrefab, NoteData data, bool isEditMode = false)
    {
        // Shifts a note that starts before zero so it starts at zero and keeps its length, e.g.
        // head -200, tail 500 becomes head 0, tail 700.
        if (data.headMilliSec < 0.0)
        {
            data.tailMilliSec -= data.headMilliSec;
            data.headMilliSec = 0.0;
        }

        Note note = Instantiate(notePrefab, noteParent);
        note.gameObject.SetActive(true);
        note.SetNote(music.sheet.key, data, isEditMode);
        noteList.Add(note);

        // Re-sorts the whole list on every insert and reorders the siblings to match, so the
        // hierarchy order follows the sorted order.
        Note[] tempArray = noteList.ToArray();
        Sort.QuickSort(tempArray);

        foreach (Note temp in tempArray)
        {
            temp.transform.SetAsLastSibling();
        }
        noteList = tempArray.ToList();
    }

    protected void UpdateMove()
    {
        // Moves down FIXED_BEAT_HEIGHT times the speed per second of frame time.
        transform.localPosition += Vector3.down * ((Music.FIXED_BEAT_HEIGHT * User.Instance.UserSpeed) *
            Time.deltaTime);
        beatManager.OnMove();
    }

    protected void SetPositionForce()
    {
        if (music.isSetMusic)
        {
            int currentSample = music.currentSample;
            // Recomputes the position from playback seconds (samples / frequency). At speed 2
            // after 3 s this gives 6 × FIXED_BEAT_HEIGHT down, which removes drift built up by
            // UpdateMove.
            transform.localPosition = Vector3.down * (float)((Music.FIXED_BEAT_HEIGHT *
            User.Instance.UserSpeed) *
            (currentSample / (double)music.frequency));
            beatManager.OnMove();
        }
    }

    protected void ShowingNote()
    {
        // The visible band starts at the scrolled distance plus heightOffset and spans 1080 units
        // plus the sync pivot's height. A note stays active while any part of it overlaps the
        // band.
        float downPosY = -rect.localPosition.y + heightOffset;
        float upPosY = downPosY + 1080.0f + syncPivot.localPosition.y;
        foreach (Note note in noteList)
        {
            float noteBottomY = note.rectTransform.localPosition.y;
            float noteTopY = (noteBottomY + note.rectTransform.sizeDelta.y);
            bool active = (noteBottomY < upPosY) && (noteTopY > downPosY);
            note.gameObject.SetActive(active);
        }
    }

    protected virtual void ChangeSpeed()
    {
        int inputResult = InputChangeSpeed();
        if (inputResult != 0)
        {
            // Returns early when the speed already sits exactly at the limit in the pressed
            // direction.
            if ((inputResult < 0) && User.Instance.UserSpeed == User.MIN_USER_SPEED)
                return;
            if ((inputResult > 0) && User.Instance.UserSpeed == User.MAX_USER_SPEED)
                return;

            // Each press changes the speed by 0.1, e.g. 1.0 becomes 1.1, clamped to the user
            // limits.
            user.UserSpeed = Mathf.Clamp(user.UserSpeed + 0.1f * inputResult,
                User.MIN_USER_SPEED, User.MAX_USER_SPEED);
            OnApplyChangeSpeed();
        }
    }

    protected virtual void OnApplyChangeSpeed()
    {
        Singleton<ComboUI>.Instance.OnSpeed(user.UserSpeed);
        // Sizes are recomputed first because note positions, beat bars and the forced position all
        // depend on the new speed.
        music.CalculateSize();
        foreach (Note note in noteList)
        {
            note.UpdatePosition();
        }
        beatManager.Setup();
        SetPositionForce();

        OnApplyChangeSync();
    }

    protected virtual int InputChangeSpeed()
    {
        if (Windows.isShowing || isLockChangeSpeed)
            return 0;

        if (Input.GetKeyDown(KeyCode.Alpha1))
            return -1;
        if (Input.GetKeyDown(KeyCode.Alpha2))
            return 1;

        return 0;
    }

    protected virtual void OnApplyChangeSync()
    {
        // Converts the total sync offset from milliseconds into scroll height at the current
        // speed. For example, 100 ms at speed 2 gives 0.2 × FIXED_BEAT_HEIGHT plus NoteSyncHeight.
        float yPos = (float)((Music.SYNC_MILLISEC + User.SyncMilliSec) / 1000.0 * Music.FIXED_BEAT_HEIGHT * user.UserSpeed)
            + User.NoteSyncHeight;
        syncPivot.localPosition = new Vector3(0, yPos, 0);
    }
}
