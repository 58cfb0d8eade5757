/*
 * Builds the result scene around one ResultManager that reads the shared GameAssets.result. The
 * manager holds the music info panel with mode markers, the rank display, a comment panel with a
 * talker and voice, and submit audio. It also holds the Tab and Return hint texts and one score
 * row per SCORE_NAMES entry. The scene root also carries a VideoPlayer and an audio source with
 * the result sound.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Video;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Each label becomes both a score row's object name and its Name text; the rows keep this
    /// order.
    /// </summary>
    private static readonly string[] SCORE_NAMES = { "최대 콤보", "타격", "레게노", "킹아", "굳", "수듄", "응 아니야", "정확도", "점수" };

    [Scene]
    private static void Result()
    {
        var root = Obj("Result");
        root.Add<VideoPlayer>();
        root.Audio(Sound("result"));

        var info = Obj("MusicInfo", root);
        var infoPanel = Panel("Panel", info);
        // Takes the names of the first Count values in enum order, so Count itself gets no panel
        // when it is the last value.
        var modes = Enum.GetNames(typeof(MODE)).Take((int)MODE.Count).ToArray();

        var rank = Obj("Rank", root);
        var rankText = Text("RankText", rank);
        var kage = Obj("KageEffect", rank);
        kage.Anim(Clip("Kagae", 1.0f));

        var commant = Obj("Commant", root);
        var commantPanel = Panel("Panel", commant);
        var talk = Obj("Talk", commantPanel);

        root.Add<ResultManager>(new
        {
            talkerPrefab = TalkerPrefab(),
            resultData = GameAssets.result,
            resultMusicInfo = info.Add<ResultMusicInfo>(new
            {
                panel = infoPanel, albumImage = Image("Album", infoPanel), equipMarkImage = Image("EquipMark", infoPanel),
                titleText = Text("Title", infoPanel), artistText = Text("Artist", infoPanel),
                modePanels = modes.Concat(modes.Select(mode => mode + "+")).Select(mode => Text(mode, infoPanel, mode).gameObject).ToArray(),
            }),
            rank = rank.Add<ResultRank>(new
            {
                anim = rank.Anim(Clip("Rank_Appear", 0.5f, (0.5f, "OnEndAppear")), new AnimationClip("Rank_Loop", 1.0f) { loop = true }),
                kageEffectAnim = kage.GetComponent<Animation>(),
                group = rank.Add<CanvasGroup>(),
                rankUpImage = Image("Up", rank), rankDownImage = Image("Down", rank), rankText,
                rankImages = Array.CreateInstance(typeof(ResultRank).GetNestedType("RankImage", BindingFlags.NonPublic), 6),
            }),
            commant = commant.Add<ResultCommant>(new
            {
                panel = commantPanel, anim = commant.Anim(Clip("Commant", 0.5f, (0.5f, "PlayCommant"))),
                angelSprites = Many(3, i => Sprite($"angel{i}")), angleImage = Image("Angel", commantPanel), voiceAudio = Audio("Voice", commantPanel),
                textAnim = talk.Add<TextAnimation>(new { text = talk.Add<TMPro.TextMeshProUGUI>() }),
            }),
            submitAudio = Audio("Submit", root, Sound("submit")),
            urlPanel = Text("Url", root, "Tab: 영상 보기").gameObject,
            submitPanel = Text("Submit", root, "Return: 계속").gameObject,
            scores = SCORE_NAMES.Select(name =>
            {
                var score = Obj(name, root);
                var panel = Panel("Panel", score);
                Text("Name", panel, name);
                return score.Add<ResultScore>(new
                {
                    panel, scoreText = Text("Score", panel), increaseText = Text("Increase", panel), newText = Text("New", panel, "NEW").gameObject,
                });
            }).ToArray(),
        });
    }
}
