/*
 * Builds the normal song select (Main), the story select (StoryMain), the final credit (FinalEnd)
 * and the sync room (Timming) in code, along with the parts they share. Scenes.Register registers
 * each [Scene] method under its own method name, so renaming one changes the scene name it answers
 * to. Each scene creates a root object, adds its component and fills the component's fields from
 * an anonymous object whose property names are those fields. Main and StoryMain both build an
 * option handler, a MusicInfo panel and the LoadingScreen that MusicSelectRoot uses when a song
 * starts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Registered under the name Main, which is also the value MainMusicSelect.Start puts in
    /// sceneName.
    /// </summary>
    [Scene]
    private static void Main()
    {
        var root = Obj("Main");
        var select = root.Add<MainMusicSelect>();
        // The first four properties fill MusicSelectRoot's fields and gameModeText fills
        // MainMusicSelect's; closing the option window calls OnCloseOption, which acts only on
        // "goTitle".
        Set(select, new
        {
            optionHandler = Handler(root, global::Option.SCENE.Main, null, select.OnCloseOption),
            previewVideo = root.Add<VideoPlayer>(),
            musicInfo = MusicInfo<MainMusicInfo>(root, null),
            speedText = Text("Speed", root),
            gameModeText = Text("GameMode", root),
        });
        // Key guide for what MainMusicSelect.Update reads: up/down change the song, left/right the
        // difficulty, Z/X the play mode, 1/2 the speed, and Return starts.
        Text("Keys", root, "↑↓ 곡  ←→ 난이도  Z/X 모드  1/2 속도  Return 시작");
        // MusicSelectRoot.IEPlayMusic calls LoadingFader.Instance.Setup and Active, so a select
        // scene built without this screen could not start a song.
        LoadingScreen();
    }

    [Scene]
    private static void StoryMain()
    {
        var root = Obj("StoryMain");
        var story = root.Add<global::StoryMain>();
        var member = Obj("Member", root);
        var talk = Obj("Talk", member);
        var cardPanel = Obj("CardPanel", root);
        // The twelve Card texts below start inactive; BurgerCardPanel receives them under
        // CardPanel's field names, and SetupCardList turns on one text per card listed.
        var cards = Panel("Cards", cardPanel, false);
        var life = Obj("Life", root);
        // talkSprites holds one talk_{key} sprite per MEMBER_KEYS entry, in key order; waveImages
        // gets five labels (i = 0 to 2 give WAVE 1 to WAVE 3, 3 gives FINAL, 4 gives HIDDEN) and
        // stores their game objects.
        Set(story, new
        {
            optionHandler = Handler(root, global::Option.SCENE.Main, null, story.OnCloseOption),
            previewVideo = root.Add<VideoPlayer>(),
            musicInfo = MusicInfo<StoryMusicInfo>(root, info => new
            {
                infoMissionText = Text("Mission", info), infoBossSkillText = Text("BossSkill", info), infoBossSkillAnim = info.Anim(Clip("BossSkill", 1.0f)),
            }),
            speedText = Text("Speed", root),
            talkerPrefab = TalkerPrefab(),
            flowerPrefab = FlowerPrefab(),
            creditPrefab = CreditPrefab(),
            talkSprites = GameAssets.MEMBER_KEYS.Select(key => Sprite($"talk_{key}")).ToArray(),
            memberGroup = member.Add<CanvasGroup>(),
            talkPanelImage = member.Add<UnityEngine.UI.Image>(),
            charactorImage = Image("Charactor", member),
            talkAnim = talk.Add<TextAnimation>(new { text = talk.Add<TMPro.TextMeshProUGUI>() }),
            storyLife = life.Add<StoryLifePanel>(new
            {
                storyBundle = GameAssets.story, hpImage = Image("Hp", life), hpText = Text("HpText", life), lifePlusText = Text("LifePlus", life),
                lifeToggles = Many(5, i =>
                {
                    var toggle = Obj($"Life{i}", life);
                    return toggle.Add<StageToggle>(new { disable = Obj("Off", toggle), enable = Text("On", toggle, "♥").gameObject });
                }),
            }),
            stageText = Text("Stage", root),
            cardPanel = cardPanel.Add<BurgerCardPanel>(new { panel = cards, cardTexts = Many(12, i => Text($"Card{i}", cards, active: false)) }),
            mainTutorial = Tutorial("MainTutorial", root, "스토리 모드에 오신 것을 환영합니다!", "Tab: 가진 카드 보기  Return: 시작"),
            bossTutorial = Tutorial("BossTutorial", root, "보스 스테이지에서는 보스가 방해 스킬을 사용합니다."),
            waveImages = Many(5, i => Text($"Wave{i}", root, i < 3 ? $"WAVE {i + 1}" : i == 3 ? "FINAL" : "HIDDEN")).Select(t => t.gameObject).ToArray(),
        });
        Text("Keys", root, "Tab 카드  1/2 속도  Return 시작");
        LoadingScreen();
    }

    /// <summary>The song's info panel; StoryMusicInfo adds its own fields.</summary>
    private static T MusicInfo<T>(Parent parent, Func<GameObject, object> extra) where T : MainMusicInfo
    {
        var info = Obj("MusicInfo", parent);
        // rankSprites takes the RANK member names from the third one on, in declaration order, and
        // loads a sprite by each name.
        var component = info.Add<T>(new
        {
            titleText = Text("Title", info), artistText = Text("Artist", info), levelText = Text("Level", info), albumImage = Image("Album", info),
            rankImage = Image("Rank", info), fullComboImage = Image("FullCombo", info),
            rankSprites = Enum.GetNames(typeof(RANK)).Skip(2).Select(Sprite).ToArray(),
        });
        // The extra fields are set after Add, on the same component. The callback receives the
        // MusicInfo object, so the texts it makes become its children. With null, as in Main, only
        // the base fields are filled.
        if (extra != null)
            Set(component, extra(info));
        return component;
    }

    /// <summary>The loading screen that stays over the scene change until the game fades it out.</summary>
    private static void LoadingScreen()
    {
        var root = Obj("LoadingFader");
        var panelObject = Obj("LoadingPanel", root);
        var background = Obj("RandomBack", panelObject, false);
        background.Add<RandomBack>(new
        {
            imageFront = Image("Front", background), imageBack = Image("Back", background),
            sprites = Many(3, i => Sprite($"loading{i}")),
            textFront = Text("TipFront", background), textBack = Text("TipBack", background),
            tips = new[] { "TIP: 1/2 키로 노트 속도를 바꿀 수 있습니다.", "TIP: 옵션에서 키를 바꿀 수 있습니다.", "TIP: 싱크 조절 룸에서 판정 싱크를 맞춰 보세요." },
        });
        // background is the RandomBack object, which LoadingPanel.ActiveBackground turns on;
        // slider, titleText and artistText are the children LoadingPanel fills.
        root.Add<LoadingFader>(new
        {
            panel = panelObject.Add<LoadingPanel>(new
            {
                background, slider = Image("Slider", panelObject), titleText = Text("Title", panelObject), artistText = Text("Artist", panelObject),
            }),
            group = root.Add<CanvasGroup>(),
        });
    }

    private static StageFlower FlowerPrefab() => Prefab(() =>
    {
        var root = Obj("StageFlower");
        // Runs once per panel. Each panel gets a StageStart clip and a StageClear clip, whose
        // (0.5f, "OnChangeDefeat") pair names a method halfway through the one-second clip.
        StageFlowPanel FlowPanel(string name)
        {
            var panel = Obj(name, root);
            return panel.Add<StageFlowPanel>(new
            {
                anim = panel.Anim(Clip("StageStart", 1.0f), Clip("StageClear", 1.0f, (0.5f, "OnChangeDefeat"))),
                memberImage = Image("Member", panel), queastionImage = Image("Question", panel), blind = Image("Blind", panel),
            });
        }
        // memberSprites holds two sprites per key, f{key}01 and then f{key}02, so key k sits at
        // indexes 2k and 2k+1. flowPanels are Stage0 to Stage4, and Hidden is a sixth, separate
        // panel.
        return root.Add<StageFlower>(new
        {
            nextText = Text("Next", root),
            backLine = Image("BackLine", root),
            memberSprites = GameAssets.MEMBER_KEYS.SelectMany(key => new[] { Sprite($"f{key}01"), Sprite($"f{key}02") }).ToArray(),
            flowPanels = Many(5, i => FlowPanel($"Stage{i}")),
            hiddenPanel = FlowPanel("Hidden"),
            bundle = GameAssets.story,
            wakgoodVoice = Audio("WakgoodVoice", root, Sound("w09")),
            memberVoice = Audio("MemberVoice", root),
        });
    });

    private static EndingCredit CreditPrefab() => Prefab(() => Credit(Obj("EndingCredit")));

    /// <summary>
    /// Used by both CreditPrefab and the FinalEnd scene, so both get the same layout.
    /// </summary>
    private static EndingCredit Credit(GameObject root)
    {
        // The text's RectTransform is sized to 1000 by 400 here, and that same RectTransform goes
        // to EndingCredit as textRect.
        var text = Text("Credit", root, "WJMAX / 플레이해 주셔서 감사합니다!");
        ((RectTransform)text.transform).sizeDelta = new Vector2(1000, 400);
        return root.Add<EndingCredit>(new
        {
            textRect = (RectTransform)text.transform,
            speedButton = Text("Speed", root, "Esc: 빠르게").gameObject,
            confirmButton = Text("Confirm", root, "Return: 확인").gameObject,
            bgmSource = Music(root, "credit", 180, false),
        });
    }

    [Scene]
    private static void FinalEnd() => Credit(Obj("FinalEnd"));

    [Scene]
    private static void Timming()
    {
        var root = Obj("Timming");
        // The same three guide objects go to TimmingBGM as guidPanels and to TimmingGuide as
        // guidePanels.
        var panels = new[]
        {
            Text("Guide0", root, "싱크 조절 룸입니다. 노트와 소리가 맞도록 싱크를 조절하세요. (Return)").gameObject,
            Text("Guide1", root, "←/→ 로 5ms씩 조절합니다. (Return)").gameObject,
            Text("Guide2", root, "←/→ 싱크 조절  Return: 나가기").gameObject,
        };
        // With both callbacks null, no listener is added, and the handler carries only the Timming
        // option type.
        Handler(root, global::Option.SCENE.Timming, null, null);
        var bgm = root.Add<TimmingBGM>(new { audioSource = Music(root, "timming", 30, true), closetBundle = GameAssets.closet, guidPanels = panels });
        root.Add<TimmingGuide>(new { bgm, guidePanels = panels, syncText = Text("Sync", root) });
    }

    /// <summary>A scene's music that plays as the scene loads (Play On Awake); the scripts only fade it.</summary>
    private static AudioSource Music(GameObject root, string name, int seconds, bool loop)
    {
        // Mono clip at 44100 Hz holding 44100 × seconds samples, e.g. 30 s gives 1,323,000 samples
        // and 180 s gives 7,938,000; no sample data is written here.
        var source = root.Audio(AudioClip.Create(name, 44100 * seconds, 1, 44100, false));
        source.playOnAwake = true;
        source.loop = loop;
        return source;
    }
}
