using UnityEngine;
using Xunit;

/// <summary>Play options: their range, texts and arrows, and the encrypted save.</summary>
public class ClosetTests
{
    [Fact]
    public void ModeMovesBetweenOffPlusAutoWithMatchingTextsAndArrows()
    {
        var closet = new Closet();
        // MODE starts at OFF, its left end, so moving left (true) fails. Each move right goes OFF,
        // PLUS, AUTO, and a further move right fails.
        Assert.False(closet.ChangeOption(CLOSET.MODE, true));
        Assert.True(closet.ChangeOption(CLOSET.MODE, false));
        Assert.Equal(("플러스", true), (closet.GetOptionStr(CLOSET.MODE), closet.isPlusMode));
        Assert.True(closet.ChangeOption(CLOSET.MODE, false));
        Assert.False(closet.ChangeOption(CLOSET.MODE, false));
        // At AUTO only the left arrow is lit, because nothing lies to the right.
        closet.GetOptionArrow(CLOSET.MODE, out bool left, out bool right);
        Assert.Equal(("오토", true, false), (closet.GetOptionStr(CLOSET.MODE), left, right));

        // RATE allows one move left and ends on "미출력" with only the right arrow lit.
        Assert.True(closet.ChangeOption(CLOSET.RATE, true));
        Assert.False(closet.ChangeOption(CLOSET.RATE, true));
        closet.GetOptionArrow(CLOSET.RATE, out left, out right);
        Assert.Equal(("미출력", false, true), (closet.GetOptionStr(CLOSET.RATE), left, right));
        Assert.Equal("LOCK", closet.GetOptionStr(CLOSET.PATTERN));
    }

    [Fact]
    public void EquipModeNeedsACardAndAnAppliedMode()
    {
        var closet = new Closet();
        var card = new Card(CARD.Tree2, CARD_TYPE.Equip, null, true, 0f, "참나무J", "{0}", new[] { 1, 0 });
        // With no card equipped, no mode counts as equipped. The card makes Minsu count but not
        // Messi.
        Assert.False(closet.IsEquipMode(MODE.Minsu));
        closet.EquipCard(card);
        Assert.True(closet.IsEquipMode(MODE.Minsu));
        Assert.False(closet.IsEquipMode(MODE.Messi));
        Assert.Equal(CARD.Tree2, closet.GetHaveCard(CARD.Tree2).id);
        closet.UnEquipCard(card);
        Assert.False(closet.IsEquipCard(card));
    }

    [Fact]
    public void SavedEncryptedAndLoadedBack()
    {
        using var folder = new GameFolder();
        var bundle = ScriptableObject.CreateInstance<ClosetBundle>();
        bundle.Init();
        bundle.closet.ChangeOption(CLOSET.MODE, false);
        bundle.closet.ChangeOption(CLOSET.RATE, true);
        bundle.closet.isApplyCardModes[0] = true;
        bundle.closet.Save();
        // Reset clears the options in memory, so whatever Load restores can only come from the
        // file.
        bundle.closet.Reset();
        bundle.closet.Load();
        Assert.True(bundle.closet.isApplyCardModes[0]);

        // The save is encrypted, so it is read through Decrypt. gameMode 1 is PLUS, one move right
        // of OFF.
        Assert.Contains("\"gameMode\": 1", folder.Decrypt("SaveData", "UserCloset.wak"));
        // A new bundle's Init reads the same file: PLUS, and isShowRate false after the RATE move.
        var loaded = ScriptableObject.CreateInstance<ClosetBundle>();
        loaded.Init();
        Assert.Equal((GAMEMODE.PLUS, false), (loaded.closet.gameMode, loaded.closet.isShowRate));
    }
}
