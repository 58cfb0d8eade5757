using System.Reflection;
using EpicToonFX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Effects, the loading screen's cycling and equipped cards in normal play, run on the engine's frame loop in this process.</summary>
public class EngineTests
{
    /// <summary>
    /// Steps as many frames as fit the time. For example, with a 0.02 s frame, Run(0.1f) takes 5
    /// steps.
    /// </summary>
    private static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / Time.deltaTime); i++)
            Engine.Step();
    }

    /// <summary>
    /// Destroy takes effect at the end of a frame, so one Step is needed before a test builds its
    /// own objects.
    /// </summary>
    private static void Clear()
    {
        foreach (var root in Engine.rootObjects)
            UnityEngine.Object.Destroy(root);
        Engine.Step();
    }

    [Fact]
    public void EffectsRotateFadeTheLightAndRandomisePitch()
    {
        Clear();
        var rotation = new GameObject("Rotation").AddComponent<ETFXRotation>();
        rotation.rotateVector = new Vector3(0, 90, 0);
        var light = new GameObject("Light");
        light.AddComponent<Light>().intensity = 2f;
        light.AddComponent<ETFXLightFade>();
        var sounds = Enumerable.Range(0, 5).Select(i => new GameObject("Sound")).Select(go => (go.AddComponent<AudioSource>(), go.AddComponent<ETFXPitchRandomizer>())).ToList();

        // 0.1 s in, the light has already fallen from 2 to about 1. By the later check the Light
        // component has been removed.
        Run(0.1f);
        Assert.InRange(light.GetComponent<Light>().intensity, 0.9f, 1.2f);
        Run(0.9f);
        // After one second in all, the y angle equals the 90 of rotateVector.
        Assert.Equal(90f, rotation.transform.localEulerAngles.y, 0);
        Assert.Null(light.GetComponent<Light>());
        Assert.All(sounds, s => Assert.InRange(s.Item1.pitch, 0.9f, 1.1f));
        // More than one distinct pitch among five sources shows that each source picks its own
        // value.
        Assert.True(sounds.Select(s => s.Item1.pitch).Distinct().Count() > 1);
    }

    [Fact]
    public void LoadingBackgroundCyclesTipsAndPictures()
    {
        Clear();
        var go = new GameObject("RandomBack");
        var sprites = Enumerable.Range(0, 4).Select(i => Build.Sprite($"back{i}")).ToArray();
        string[] tips = { "A", "B", "C" };
        Build.Set(go.AddComponent<RandomBack>(), new
        {
            imageFront = new GameObject("Front").AddComponent<Image>(), imageBack = new GameObject("Back").AddComponent<Image>(), sprites,
            textFront = new GameObject("TipFront").AddComponent<TextMeshProUGUI>(), textBack = new GameObject("TipBack").AddComponent<TextMeshProUGUI>(), tips,
        });
        var back = go.GetComponent<RandomBack>();
        Run(0.1f);
        var text = Build.Event<TMP_Text>(back, "textFront");
        var image = Build.Event<Image>(back, "imageFront");
        // The first tip, the front sprite and the sprite waiting behind are kept to compare after
        // one cycle.
        var (firstTip, firstSprite, nextSprite) = (text.text, image.sprite, Build.Event<Image>(back, "imageBack").sprite);
        Assert.Contains(firstTip, tips);

        // By 7.6 s the tip has changed, and the front image shows the sprite that waited behind.
        Run(7.5f);
        Assert.NotEqual(firstTip, text.text);
        Assert.Same(nextSprite, image.sprite);
        Assert.InRange(Build.Event<Image>(back, "imageBack").color.a, 0.1f, 0.9f);   // 다음 그림이 떠오르는 중
    }

    /// <summary>
    /// Press and release fall in separate frames, so the key is seen going down and then up.
    /// </summary>
    private static void Key(KeyCode key)
    {
        Input.Press(key);
        Engine.Step();
        Input.Release(key);
        Engine.Step();
    }

    [Fact]
    public void EquippedCardsActInNormalPlay()
    {
        using var folder = new GameFolder(songs: true);
        // The patch server is pointed at the no-server address, so the start goes through the
        // popup that the first Return confirms.
        Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", GameFolder.NO_SERVER);
        Clear();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("DataLoad");
        Run(2f);
        Key(KeyCode.Return);
        Run(2.5f);
        Key(KeyCode.Return);
        Run(0.2f);

        // The cards are saved and the closet is reset in memory, so what acts in play has to come
        // back from the save.
        BundlePackage.closet.EquipCard(BundlePackage.resourceBundle.GetCardEquip(CARD.Bmw2));
        BundlePackage.closet.EquipCard(BundlePackage.resourceBundle.GetCardEquip(CARD.Tool2));
        BundlePackage.closet.Save();
        BundlePackage.closet.Reset();
        Key(KeyCode.Return);   // 일반 모드: 처음에는 싱크 조절 룸을 거친다.
        Run(1.5f);
        var music = Build.Event<AudioSource>(Engine.rootObjects.Single(o => o.name == "Timming").GetComponent<TimmingBGM>(), "audioSource");
        // The sync room plays its music looped at 0.8. After its three pages the volume is fading
        // and falls between 0.1 and 0.7.
        Assert.Equal((true, true, 0.8f), (music.isPlaying, music.loop, music.volume));
        Key(KeyCode.Return);
        Key(KeyCode.Return);
        Key(KeyCode.Return);
        Run(0.3f);
        Assert.InRange(music.volume, 0.1f, 0.7f);
        Run(1f);
        Key(KeyCode.UpArrow);
        Key(KeyCode.RightArrow);
        Key(KeyCode.RightArrow);
        Key(KeyCode.RightArrow);
        Key(KeyCode.Return);
        Run(4f);

        T Field<T>(string name) => (T)typeof(NoteGenerator).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(NoteGenerator.Instance);
        // Worked: 1000 × 1.2 = 1200 and 80 × 0.85 = 68.
        Assert.Equal((1200, 1200, 68), (Field<int>("hp"), Field<int>("maxHp"), Field<int>("damage")));   // 최대 체력 +20%, 받는 데미지 -15%
        Assert.Equal("치즐도구J 발동!", Build.Event<TMP_Text>(Field<CardActivator>("cardActivator"), "cardText").text);
        // BundlePackage is shared, so the equipped cards are cleared for later tests.
        BundlePackage.closet.Reset();
    }
}
