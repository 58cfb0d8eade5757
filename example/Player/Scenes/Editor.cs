/*
 * Builds the chart editor scene: the shared globals, the option handler for the Editor scene type
 * and a line listing the function-key commands. It adds the note gear, with an EditGenerator given
 * the gear's parts. Three panels follow: the chart info texts with a maker input, a music info
 * window with three input fields, and a file directory window. Each component is added with an
 * anonymous object of its field values, built from child objects created on the spot.
 */
using TMPro;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>The chart editor: started on its own (it may be the first scene), a song folder is opened first.</summary>
    [Scene]
    private static void Editor()
    {
        Globals();
        var root = Obj("Editor");
        // No open or close callbacks are passed, unlike the game scenes, which pass their
        // generator's handlers.
        Handler(root, global::Option.SCENE.Editor, null, null);
        Text("Keys", root, "F1 새로 만들기  F2 열기  F3 저장  F4 다른 이름으로 저장  F5 기본 정보  F6 제작자  F7 폴더 열기");

        var parts = Gear(root);
        // The EditGenerator gets the same gear parts the game scenes give their generator, minus
        // HP, card and result wiring.
        parts.field.Add<EditGenerator>(new
        {
            parts.musicAudio, parts.musicVideo, parts.noteParent, parts.notePrefab, parts.longNotePrefab, parts.syncPivot, parts.beatManager,
        });

        var info = Obj("EditInfoUI", root);
        info.Add<EditInfoUI>(new
        {
            editorTitleText = Text("EditorTitle", info), modeText = Text("Mode", info), levelText = Text("Level", info),
            musicTitleText = Text("Title", info), artistText = Text("Artist", info), bpmText = Text("Bpm", info),
            makerInput = Obj("MakerInput", info).Add<TMP_InputField>(), makerText = Text("Maker", info),
        });

        var musicInfo = Obj("EditMusicInfo", root);
        var infoWindow = Panel("Window", musicInfo);
        musicInfo.Add<EditMusicInfo>(new
        {
            window = infoWindow, headText = Text("Head", infoWindow),
            inputFields = Many(3, i => Button($"Field{i}", infoWindow).gameObject.Add<TMP_InputField>()),
        });

        var directory = Obj("EditDirectory", root);
        var directoryWindow = Panel("Window", directory);
        var nameInput = Obj("NameInput", directoryWindow);
        Text("Label", nameInput, "파일 이름");
        directory.Add<EditDirectory>(new
        {
            window = directoryWindow, titleText = Text("Title", directoryWindow), buttonText = Text("Button", directoryWindow),
            listParent = Obj("List", directoryWindow).transform, itemPrefab = Prefab(() => Button("Item", default(Parent))),
            nameInput = nameInput.Add<TMP_InputField>(), nameText = Text("Name", nameInput),
        });
    }
}
