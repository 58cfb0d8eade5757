/*
 * Builds the note gear shared by every scene that plays or edits charts and returns its parts in a
 * GearParts object. The Gear object holds a camera, a sync pivot with four judge lines and the
 * note field, combo and judge texts, judgement and hit sound. The caller attaches its generator to
 * the returned field and wires the judgement events. The note and long-note prefabs are ordinary
 * objects under the Notes parent inside the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Build;

public static partial class Scenes
{
    /// <summary>The parts of the note gear a Generator is given.</summary>
    private sealed class GearParts
    {
        public GameObject field;          // moves down as the song plays: the Generator and the BeatBarManager go here
        public AudioSource musicAudio;
        public VideoPlayer musicVideo;
        public Transform noteParent;
        public Note notePrefab;
        public LongNote longNotePrefab;
        public RectTransform syncPivot;
        public BeatBarManager beatManager;
        public Judgement judgement;
        public ComboUI comboUI;
    }

    /// <summary>
    /// The note gear every Generator scene holds: a camera, four judge lines (keys from Setting), judgement, combo and judge texts,
    /// the note field with its note and long-note prefabs and beat bars. The caller adds its Generator to parts.field and wires the events.
    /// </summary>
    private static GearParts Gear(Parent parent)
    {
        var gear = Obj("Gear", parent);
        Obj("Main Camera", gear).Add<Camera>();

        var syncPivot = (RectTransform)Obj("SyncPivot", gear).transform;
        var lines = Many(4, i =>
        {
            var line = Obj($"JudgeLine{i}", syncPivot);
            // x = -150 + i * 100 places the four lines at -150, -50, 50 and 150, centred on the
            // pivot.
            line.transform.localPosition = new Vector3(-150 + i * 100, 0);
            // Each judge line gets its own hit-effect prefab.
            var hitEffect = Prefab(() => Obj("HitEffect").Add<ParticleSystem>());
            return line.Add<JudgeLine>(new
            {
                lineImage = line.Add<Image>(), hitPivot = (RectTransform)Obj("HitPivot", line).transform, hitEffect,
                button = Obj("Button", line).Add<Toggle>(), index = i,
            });
        });

        var combo = Obj("Combo", gear);
        var comboUI = combo.Add<ComboUI>(new
        {
            anim = combo.Anim(Clip("Combo", 0.2f)), speedText = Text("Speed", combo), comboTitle = Text("ComboTitle", combo, "COMBO"),
            comboText = Text("Combo", combo), scoreText = Text("Score", combo), rateTitle = Text("RateTitle", combo, "RATE"), rateText = Text("Rate", combo),
        });
        var judgeObject = Obj("JudgeUI", gear);
        judgeObject.Add<JudgeUI>(new
        {
            judgeText = Text("Judge", judgeObject), anim = judgeObject.Anim(Clip("Judge", 0.2f)),
            judgeColors = new JudgeUI.JudgeColor[(int)Judgement.JUDGE.Count],
        });

        var judgement = Obj("Judgement", gear).Add<Judgement>(new
        {
            closetBundle = GameAssets.closet, result = GameAssets.result, judgeLines = lines,
            hitSource = Obj("HitSound", gear).Add<DirectWav>(new { source = Audio("HitSource", gear, Sound("hit")) }),
        });

        var field = Obj("NoteField", syncPivot);
        var notes = Obj("Notes", field);
        var beatBars = Obj("BeatBars", field);
        var beatPrefab = Prefab(() =>
        {
            var bar = Obj("BeatBar");
            return bar.Add<BeatBar>(new { barLine = Obj("Line", bar).Add<BeatBarLine>() });
        });
        var view = (RectTransform)Obj("View", gear).transform;
        // The beat bar manager's view rectangle is 500 wide and 1080 tall.
        view.sizeDelta = new Vector2(500, 1080);
        var beatManager = field.Add<BeatBarManager>(new { viewRect = view, beatParent = (RectTransform)beatBars.transform, beatPrefab });

        return new GearParts
        {
            field = field,
            musicAudio = Audio("Music", gear),
            musicVideo = Obj("Video", gear).Add<VideoPlayer>(),
            noteParent = notes.transform,
            notePrefab = NotePrefab<Note>(notes, null),
            longNotePrefab = NotePrefab<LongNote>(notes, go => new
            {
                tailNoteImage = Image("Tail", go), lineImage = Image("Line", go), outSideLineSprite = Sprite("line_out"), inSideLineSprite = Sprite("line_in"),
            }),
            syncPivot = syncPivot,
            beatManager = beatManager,
            judgement = judgement,
            comboUI = comboUI,
        };
    }

    // 장면 안의 노트 원본. (Generator가 Start에서 비활성화한다)
    private static T NotePrefab<T>(Parent parent, System.Func<GameObject, object> extra) where T : Note
    {
        // The object is named after the note type, so the two prefabs appear as Note and LongNote
        // under the same parent.
        var go = Obj(typeof(T).Name, parent);
        var note = go.Add<T>(new
        {
            rectTransform = (RectTransform)go.transform, noteImage = go.Add<Image>(),
            outSideNoteSprite = Sprite("note_out"), inSideNoteSprite = Sprite("note_in"),
        });
        // extra receives the note's object so it can create child images there; a null extra adds
        // nothing.
        if (extra != null)
            Set(note, extra(go));
        return note;
    }
}
