/*
 * Builds the option window: a main menu of eight command buttons plus five buttons that open
 * sub-pages. The five sub-pages (sound, display, game settings, keys and system) each end with a
 * back button. Moving between pages deactivates one MenuWindow and activates another through the
 * shared windows array, where index 0 is the main menu. Finally the Option component receives the
 * windows, the command buttons and, for each scene type, which commands that scene shows.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>The option window, loaded additively over the scene that opened it.</summary>
    [Scene]
    private static void Option()
    {
        var root = Obj("Option");
        var option = root.Add<global::Option>();
        // The close clip calls OnClose at its end, 0.3 s.
        root.Anim(Clip("Option_Show", 0.3f), Clip("Option_Close", 0.3f, (0.3f, "OnClose")));

        UIButton Command(string label, string command) => Button(label, root, () => option.OnCloseOption(command));
        // Type refers to these buttons by index: 0 continue, 1 retry, 2 goSelect, 3 goStory, 4
        // goTitle, 5 goTitleStory, 6 timming, 7 close.
        var commands = new[]
        {
            Command("계속하기", "continue"), Command("다시하기", "retry"), Command("곡 선택으로", "goSelect"),
            Command("스토리로", "goStory"), Command("타이틀로", "goTitle"), Command("타이틀로", "goTitleStory"),
            Command("싱크 조절", "timming"), Command("닫기", "close"),
        };
        // For example, Type(Game, 0, 1, 2, 4) gives the game scene continue, retry, go-to-select
        // and go-to-title.
        global::Option.TypeButton Type(global::Option.SCENE type, params int[] indices) =>
            new global::Option.TypeButton { type = type, buttons = indices.Select(i => commands[i]).ToArray() };

        // main and the windows entries are captured by the click handlers and filled in later.
        // They are read only when a button is pressed, after every assignment below has run.
        MenuWindow main = null;
        var windows = new MenuWindow[6];
        UIButton Open(string label, int index) => Button(label, root, () =>
        {
            main.gameObject.SetActive(false);
            windows[index].gameObject.SetActive(true);
        });
        T Page<T>(int index, string name, Func<Transform, UIButton[]> buttons) where T : MenuWindow
        {
            var page = Obj(name, root, false);
            Text("Title", page, name);
            var list = buttons(page.transform);
            var back = Button("뒤로", page, () =>
            {
                windows[index].gameObject.SetActive(false);
                main.gameObject.SetActive(true);
            });
            // The page is stored in windows[index] before it is returned, so both its back button
            // and the main menu's open button find it there.
            return (T)(windows[index] = page.Add<T>(new { buttons = list.Append(back).ToArray() }));
        }

        // The main menu holds the eight commands followed by the five page openers, 13 buttons in
        // all, and is created active.
        main = windows[0] = Menu("OptionMenu", root, true,
            commands.Concat(new[] { Open("사운드", 1), Open("화면", 2), Open("게임 설정", 3), Open("키 설정", 4), Open("시스템", 5) }).ToArray());

        Page<MenuWindow>(1, "사운드", page => Enum.GetValues(typeof(OptionVolumn.VOLUMN)).Cast<OptionVolumn.VOLUMN>().Select(type =>
        {
            // Each volume type gets ten toggles. Only the HIT type gets a DirectWav with the hit
            // sound; the others get null.
            var volumn = Button<OptionVolumn>(type.ToString(), page, null, new { type });
            return (UIButton)Set(volumn, new
            {
                volumnToggles = Many(10, i => Obj($"Toggle{i}", volumn).Add<Toggle>()),
                source = type == OptionVolumn.VOLUMN.HIT ? Obj("HitSound", volumn).Add<DirectWav>(new { source = Audio("Source", volumn, Sound("hit")) }) : null,
            });
        }).ToArray());
        Page<MenuWindow>(2, "화면", page => new UIButton[]
        {
            Button<OptionDisplay>("화면 모드", page, null, new { type = OptionDisplay.DISPLAY_SETTING.Display, displayTexts = new[] { Text("Display", page) } }),
            Button<OptionDisplay>("해상도", page, null, new { type = OptionDisplay.DISPLAY_SETTING.Resolution, displayTexts = new[] { Text("Resolution", page) } }),
            Button<OptionRefreshRate>("주사율", page, null, new { rateTexts = new[] { Text("Rate", page) } }),
        });
        Page<MenuWindow>(3, "게임 설정", page => Enum.GetValues(typeof(OptionGameSetting.GAME_SETTING)).Cast<OptionGameSetting.GAME_SETTING>().Select(type =>
            (UIButton)Button<OptionGameSetting>(type.ToString(), page, null, new { type, settingTexts = new[] { Text(type + "Text", page) } })).ToArray());

        OptionKeyManager keyManager = null;
        OptionKey[] keys = null;
        // keyManager and keys are captured before assignment. Each line's button calls OnChangeKey
        // with its zero-based index, while the labels run Line1 to Line4.
        keyManager = Page<OptionKeyManager>(4, "키 설정", page => keys = Many(4, i =>
        {
            var key = Button<OptionKey>($"Line{i + 1}", page, () => keyManager.OnChangeKey(i));
            var text = Text("Key", key);
            return Set(key, new { keyPanelRect = (RectTransform)key.transform, keyTextRect = (RectTransform)text.transform, keyText = text });
        }));
        var keyPopup = Obj("KeyPopup", keyManager);
        Text("Message", keyPopup, "바꿀 키를 누르세요 (Esc: 취소)");
        Set(keyManager, new { popupAnim = keyPopup.Anim(Clip("PopupSideOpen", 0.2f), Clip("PopupSideClose", 0.2f)), keys });

        OptionSystemManager system = null;
        // system is likewise captured before it is assigned; the single button calls its
        // OnSystemRemoved.
        system = Page<OptionSystemManager>(5, "시스템", page => new[] { Button("스토리 데이터 삭제", page, () => system.OnSystemRemoved()) });
        Set(system, new { popup = Popup.Instance });

        Set(option, new
        {
            windows,
            buttons = commands,
            typeButtons = new[]
            {
                Type(global::Option.SCENE.Title, 6, 7), Type(global::Option.SCENE.Main, 0, 4), Type(global::Option.SCENE.Game, 0, 1, 2, 4),
                Type(global::Option.SCENE.Story, 0, 3, 5), Type(global::Option.SCENE.Editor, 0), Type(global::Option.SCENE.Timming, 0),
            },
        });
    }
}
