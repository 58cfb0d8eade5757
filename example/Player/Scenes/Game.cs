/*
 * Builds the two play scenes. Play creates what both share: the gear, a generator of the given
 * type wired to the judgement's hit, miss and end events, the gear box, effects, HP bar, pause
 * timer, card notice and option handler. It returns the generator, gear parts and box so each
 * scene can finish the wiring. Game adds a game-over panel with a retry and song-select menu, plus
 * plain card effects. StoryGame adds the story game over with its end panel, a boss skill, story
 * card effects whose boss particles are placed on the gear, and a system popup printed through
 * Program.Watch. The generator's gameOver and cardSe are set last, once those objects exist.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>Normal play: the gear with NoteGenerator; game over offers retry or the song select.</summary>
    [Scene]
    private static void Game()
    {
        var root = Obj("Game");
        var (generator, _, _) = Play<NoteGenerator, GearBox>(root, global::Option.SCENE.Game);

        var over = GameOverPanel(root);
        // The two menu buttons send the same "retry" and "goSelect" commands as the option window,
        // but to the generator's OnCloseOption.
        var menu = Menu("GameOverMenu", over, false,
            Button("다시하기", root, () => generator.OnCloseOption("retry")), Button("곡 선택으로", root, () => generator.OnCloseOption("goSelect")));
        // The GameOver component is added only after the menu exists, because GameOverFields takes
        // the menu object as its menuWindow.
        Set(generator, new { gameOver = over.Add<GameOver>(GameOverFields(over, menu.gameObject)), cardSe = CardEffects<CardSe>(root) });
    }

    /// <summary>The story game scene: the same gear with the story generator, boss skills and effects, and the story's game over.</summary>
    [Scene]
    private static void StoryGame()
    {
        var root = Obj("StoryGame");
        var (generator, gear, box) = Play<StoryGenerator, StoryGearBox>(root, global::Option.SCENE.Story);

        var over = GameOverPanel(root);
        // The story game-over menu has no buttons: its window is a hidden panel holding only a
        // Return hint.
        var menu = Panel("GameOverMenu", over, false);
        Text("Submit", menu, "Return: 스토리로");
        var end = Obj("StoryOverPanel", over, false);
        var endTalk = Obj("Talk", end);
        var failPanel = Text("Fail", end, "모든 목숨을 잃었습니다...").gameObject;
        // The end panel holds the fail message, a Return hint and a talk line animated by
        // TextAnimation over its own TextMeshProUGUI.
        end.Add<StoryGameOverEnd>(new
        {
            failPanel, submitPanel = Text("Submit", end, "Return: 타이틀로").gameObject,
            textAnim = endTalk.Add<TextAnimation>(new { text = endTalk.Add<TMPro.TextMeshProUGUI>() }),
        });
        var gameOver = over.Add<StoryGameOver>(GameOverFields(over, menu));
        // storyBundle is the shared GameAssets.story instance, the same one the rest of the game
        // sees.
        Set(gameOver, new { confirm = Audio("Confirm", over, Sound("confirm")), storyOverPanel = end, storyBundle = GameAssets.story, talkerPrefab = TalkerPrefab() });

        var boss = Obj("BossSkill", root);
        var bossSkill = boss.Add<BossSkillActive>(new
        {
            bossImage = Image("Boss", boss), bossRoomImage = Image("BossRoom", boss),
            memberVoice = Audio("MemberVoice", boss), jammerVoice = Audio("JammerVoice", boss, Sound("jammer")), jammerFx = Particle("JammerFx", boss, false),
            anim = boss.Anim(Clip("BossSkillActive", 2.0f), Clip("BossSkillJammer", 2.0f, (1.0f, "OnJammer"))),
        });

        var se = CardEffects<StorySE>(root);
        var burger = Obj("BurgerFx", se, false);
        // PlayFx and PlayAudio both fire at 0.5 s of the 2.5 s clip. playAutomatically lets the
        // clip run without an explicit Play call.
        var burgerAnim = burger.Anim(Clip("JingburgerSkill", 2.5f, (0.5f, "PlayFx"), (0.5f, "PlayAudio")));
        burgerAnim.playAutomatically = true;
        burger.Add<BurgerSkill>(new { fx = Particle("Fx", burger, false), anim = burgerAnim, audioSource = Audio("Audio", burger, Sound("burger")) });
        var lilpa = Obj("LilpaSkill", se, false);
        var jururu = Obj("JururuBlind", se, false);
        // The three boss particles sit in one array so the same order feeds StorySE's named fields
        // and the gear box's pivot and effect arrays below.
        var bossFx = new[] { Particle("IneFx", se, false), Particle("GoseguFx", se, false), Particle("ViichanFx", se, false) };
        Set(se, new
        {
            ineFx = bossFx[0], goseguFx = bossFx[1], viichanFx = bossFx[2], burgerFx = burger,
            lilpaSkill = lilpa.Add<LilpaSkill>(new
            {
                whiteNoice = Audio("WhiteNoise", lilpa, Sound("noise")),
                lilpaFx = Particle("LilpaFx", lilpa, false), bloodLeftFx = Particle("BloodLeft", lilpa, false), bloodRightFx = Particle("BloodRight", lilpa, false),
            }),
            jururuBlind = jururu.Add<JururuBlind>(new { anim = jururu.Anim(Clip("JururuBlind", 8.0f)), group = jururu.Add<CanvasGroup>(), panel = Panel("Blind", jururu, false) }),
        });
        // For each boss particle, a pivot named after it (for example IneFxPivot) is created under
        // the gear's sync pivot. As a result, effectPivot[i] and effects[i] pair by index.
        Set(box, new { effectPivot = bossFx.Select(fx => (RectTransform)Obj($"{fx.name}Pivot", gear.syncPivot).transform).ToArray(), effects = bossFx.Select(fx => fx.transform).ToArray() });

        var popup = Obj("StorySystemPopup", root);
        var panel = Panel("Panel", popup);
        var message = Text("Message", panel);
        // OnEndPopup is called at the clip's very end, 2.0 s.
        popup.Anim(Clip("SystemPopup", 2.0f, (2.0f, "OnEndPopup")));
        popup.Add<StorySystemPopup>(new { panel, messageText = message });
        // Registers the popup panel so each new message shown prints as a [system] line.
        Program.Watch("system", panel, message);

        Set(generator, new { gameOver, cardSe = se, bossSkill, bossStanding = Image("BossStanding", root) });
    }

    /// <summary>
    /// What both game scenes hold: the gear with the generator T (its events wired), the BGA and gear box, HP bar, gear effects,
    /// pause countdown, card notice and option handler. The caller adds the game over and card effects.
    /// </summary>
    private static (T generator, GearParts gear, TBox box) Play<T, TBox>(GameObject root, global::Option.SCENE type)
        where T : NoteGenerator where TBox : GearBox
    {
        // Globals runs first so everything built below can rely on it.
        Globals();
        var back = Image("Background", root);
        var video = Obj("BGA", root).Add<RawImage>();
        var gear = Gear(root);
        // The gear's content is the sync pivot's parent, the Gear object itself; the shake
        // animation and the gear's CanvasGroup are added to that same object.
        var gearRoot = gear.syncPivot.parent.gameObject;
        var generator = gear.field.Add<T>();
        // Event fetches each judgement event by name and expected type. A hit passes the judge
        // value and an int to OnNoteHit; miss and end pass nothing.
        Event<UnityEvent<Judgement.JUDGE, int>>(gear.judgement, "onHitNote").AddListener(generator.OnNoteHit);
        Event<UnityEvent>(gear.judgement, "onMissNote").AddListener(generator.OnNoteMiss);
        Event<UnityEvent>(gear.judgement, "onEndJudge").AddListener(generator.OnEndJudgement);
        // gearContents holds the single Gear transform, and the box gets the background image and
        // BGA surface created above.
        var box = Obj("GearBox", root).Add<TBox>(new { backImage = back, videoTexture = video, gearContents = new[] { (RectTransform)gearRoot.transform } });

        var effecter = Obj("GearEffecter", root);
        var fullCombo = Obj("FullCombo", effecter);
        var newRecord = Obj("NewRecord", effecter);
        Text("Label", newRecord, "NEW RECORD");
        effecter.Add<GearEffecter>(new
        {
            musicNameText = Text("MusicName", effecter), fullComboText = Text("Label", fullCombo), musicNameBlind = (RectTransform)Obj("MusicNameBlind", effecter).transform,
            shakeAnim = gearRoot.Anim(Clip("shake", 0.3f)), fullComboAnim = fullCombo.Anim(Clip("FullCombo", 2.0f)), newRecordAnim = newRecord.Anim(Clip("NewRecord", 2.0f)),
            bgm = gear.musicAudio, group = gearRoot.Add<CanvasGroup>(),
        });

        var hp = Obj("HpBar", root);
        var timer = Obj("GameTimer", root);
        var timerPanel = Panel("Panel", timer);
        timer.Add<GameTimer>(new { timerPanel, timerText = Text("Count", timerPanel) });
        var activator = Obj("CardActivator", root);
        var cardPanel = Panel("Panel", activator);
        // The generator gets the gear's parts plus the scene pieces. result is the shared
        // GameAssets.result, the same instance Judgement writes to.
        Set(generator, new
        {
            gear.musicAudio, gear.musicVideo, gear.noteParent, gear.notePrefab, gear.longNotePrefab, gear.syncPivot, gear.beatManager, heightOffset = -100f,
            videoImage = video.gameObject, result = GameAssets.result, autoModePanel = Text("AutoMode", root, "AUTO PLAY").gameObject,
            hpBar = hp.Add<HpBar>(new { hpImage = hp.Add<Image>(), safeColor = new Color(0, 1, 0), warningColor = new Color(1, 1, 0), dangerColor = new Color(1, 0, 0) }),
            cardActivator = activator.Add<CardActivator>(new { panel = cardPanel, cardText = Text("Card", cardPanel) }),
        });
        // The generator's own handlers are passed, so opening and closing the option window reach
        // the generator.
        Handler(root, type, generator.OnOpenOption, generator.OnCloseOption);
        return (generator, gear, box);
    }

    private static GameObject GameOverPanel(GameObject root)
    {
        var over = Obj("GameOver", root);
        Text("Title", over, "GAME OVER");
        return over;
    }

    /// <summary>
    /// Each call creates fresh children on the given panel, so it runs once per scene. Returning
    /// object lets either GameOver or StoryGameOver receive the same fields through Add.
    /// </summary>
    private static object GameOverFields(GameObject over, GameObject menuWindow) => new
    {
        menuWindow, lightFx = Particle("LightFx", over), bgm = Audio("Bgm", over, Sound("gameover")), voice = Audio("Voice", over, Sound("gameover_voice")),
        group = over.Add<CanvasGroup>(),
    };

    /// <summary>Card sounds and effects; the story's StorySE adds the boss effects.</summary>
    private static T CardEffects<T>(GameObject root) where T : CardSe
    {
        var go = Obj("CardSe", root);
        var seEffect = Prefab(() =>
        {
            var effect = Obj("CardSeEffect");
            effect.Audio();
            return effect.Add<CardSeEffect>();
        });
        return go.Add<T>(new
        {
            seEffect, breakFx = Obj("BreakFx", go), shieldFx = Particle("ShieldFx", go, false),
            clips = new[] { "ActiveCard", "Recovery", "ShieldActive", "IneBoss" }.Select(Sound).ToArray(),
        });
    }
}
