/*
 * Builds what several scenes share: the audio, fader and popup objects, plus builders for the
 * sound effect, story talker, option handler and tutorial. Globals creates its objects once and
 * returns early on later calls. The other helpers return the component they add, so the caller can
 * place it in a field.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using static Build;

/// <summary>What several scenes hold: the global services and the prefabs they share.</summary>
public static partial class Scenes
{
    /// <summary>Audio, fader and popups, kept across scenes (DontDestroyOnLoad); made by the first scene that needs them.</summary>
    private static void Globals()
    {
        // DataLoad and Title both call Globals; once a Popup instance exists, the whole set counts
        // as built and nothing is made again.
        if (Popup.Instance != null)
            return;

        var audio = Obj("AudioManager");
        // One clip per AudioManager.SE name, so every SE value has an entry; every entry loads the
        // same "se" sound.
        audio.Add<AudioManager>(new { seSource = audio.Audio(), seClips = Many(Enum.GetNames(typeof(AudioManager.SE)).Length, i => Sound("se")) });

        var fader = Obj("Fader");
        fader.Add<Fader>(new { group = fader.Add<CanvasGroup>() });

        var popup = Obj("Popup");
        var popupPanel = Panel("Panel", popup.transform);
        var content = Text("Content", popupPanel.transform);
        var buttons = Many(3, i => Button($"Button{i}", popupPanel.transform));
        // buttonTexts is built from buttons in the same order, reading each button's child
        // TMP_Text even when it is inactive, so buttons[i] and buttonTexts[i] belong together.
        popup.Add<Popup>(new { panel = popupPanel, contentText = content, buttons, buttonTexts = Array.ConvertAll(buttons, b => b.GetComponentInChildren<TMP_Text>(true)) });
        Program.Watch("popup", popupPanel, content);

        var system = Obj("SystemPopup");
        var systemPanel = Panel("Panel", system.transform);
        var message = Text("Message", systemPanel.transform);
        // The (2.0f, "OnEndPopup") pair falls at the very end of the 2.0 s clip.
        system.Anim(Clip("SystemPopup", 2.0f, (2.0f, "OnEndPopup")));
        system.Add<SystemPopup>(new { panel = systemPanel, messageText = message });
        Program.Watch("system", systemPanel, message);
    }

    /// <summary>A sound that plays once and removes itself.</summary>
    private static SeEffect SePrefab() => Prefab(() =>
    {
        var go = Obj("SeEffect");
        go.Audio(Sound("se"));
        return go.Add<SeEffect>();
    });

    /// <summary>The talk window of the story.</summary>
    private static StoryTalker TalkerPrefab() => Prefab(() =>
    {
        var root = Obj("StoryTalker");
        var skip = Panel("Skip", root.transform);
        var talk = Obj("Talk", root.transform);
        var talkText = talk.Add<TextMeshProUGUI>();
        StoryCharactor Charactor(string name, bool isLeft)
        {
            var go = Obj(name, root.transform);
            go.Add<UnityEngine.UI.Image>();
            go.Anim(Clip("Charactor", 0.2f));
            // Each side gets a 0.2 s Charactor clip; talkColor is white and untalkColor is mid
            // grey (0.5, 0.5, 0.5).
            return go.Add<StoryCharactor>(new { isLeft, talkColor = Color.white, untalkColor = new Color(0.5f, 0.5f, 0.5f) });
        }
        return root.Add<StoryTalker>(new
        {
            backImage = Image("Background", root.transform),
            skipButton = skip,
            skipCircle = Image("SkipCircle", skip.transform),
            nameText = Text("Name", root.transform),
            textAnim = talk.Add<TextAnimation>(new { text = talkText }),
            textPointer = Obj("Pointer", root.transform),
            leftCharactor = Charactor("Left", true),
            rightCharactor = Charactor("Right", false),
            audioBgm = root.Audio(Sound("bgm")),
            audioSe = Audio("Se", root.transform),
            audioVoice = Audio("Voice", root.transform),
        });
    });

    /// <summary>Escape opens the option window of the scene's type.</summary>
    private static OptionHandler Handler(Build.Parent parent, global::Option.SCENE type, UnityAction onOpen, UnityAction<string> onClose)
    {
        var handler = Obj("OptionHandler", parent).Add<OptionHandler>(new { optionType = type });
        // Listeners are added only for non-null callbacks. Event looks up each UnityEvent by its
        // field name, onOpenPause or onClosePause, so these strings must match OptionHandler's
        // fields.
        if (onOpen != null)
            Event<UnityEvent>(handler, "onOpenPause").AddListener(onOpen);
        if (onClose != null)
            Event<UnityEvent<string>>(handler, "onClosePause").AddListener(onClose);
        return handler;
    }

    private static StoryTutorial Tutorial(string name, Build.Parent parent, params string[] pages)
    {
        var go = Obj(name, parent, false);
        // Each page becomes a text object named after, and holding, its page string, in page
        // order; SePrefab() is called once per tutorial.
        return go.Add<StoryTutorial>(new { seEffectPrefab = SePrefab(), panels = Array.ConvertAll(pages, page => Text(page, go.transform, page).gameObject) });
    }
}
