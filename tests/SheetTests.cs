/*
 * Checks CryptManager's round trip and how it rejects text it did not produce. Plain JSON is not
 * Base64 and fails as a FormatException, while a changed byte fails as a CryptographicException.
 * MusicSheet is saved under its file name in the song folder, read back by Load, and left
 * unchanged when Load fails.
 */
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

/// <summary>Sheets saved and loaded through the cipher, and what happens with text the cipher did not make.</summary>
public class SheetTests
{
    [Fact]
    public void CipherRoundTripsAndRefusesForeignText()
    {
        var secret = CryptManager.Encrypt("{\"title\":\"왁\"}");
        Assert.Equal("{\"title\":\"왁\"}", CryptManager.Decrypt(secret));
        Assert.ThrowsAny<FormatException>(() => CryptManager.Decrypt("{\"title\":\"plain\"}"));
        var tampered = Convert.FromBase64String(secret);
        // Flipping the lowest bit of the last byte leaves valid Base64 but changes the ciphertext.
        tampered[^1] ^= 1;
        Assert.ThrowsAny<CryptographicException>(() => CryptManager.Decrypt(Convert.ToBase64String(tampered)));
    }

    [Fact]
    public void SheetSavesUnderItsNameAndLoadsBackOrKeepsItsDataOnFailure()
    {
        using var folder = new GameFolder();
        Directory.CreateDirectory(Path.Combine(folder.Music, "SONG"));
        // A SystemPopup with its animation clip, panel and text is built before the failing Load.
        var popup = new GameObject("SystemPopup");
        popup.AddComponent<Animation>().AddClip(new AnimationClip("SystemPopup", 1f), "SystemPopup");
        Build.Set(popup.AddComponent<SystemPopup>(), new { panel = new GameObject("Panel"), messageText = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>() });

        var sheet = new MusicSheet { Maker = "me", mode = MODE.Angel, level = 5 };
        sheet.notes = new[] { new NoteData { type = NOTE.Long, index = 2, headMilliSec = 100, tailMilliSec = 400 } };
        Assert.True(sheet.IsChange);
        sheet.ChangeFileName("SONG Angel");
        // Save writes under the file name from ChangeFileName and clears IsChange.
        sheet.Save("SONG");
        Assert.False(sheet.IsChange);

        var loaded = new MusicSheet();
        Assert.True(loaded.Load("SONG", "SONG Angel"));
        Assert.Equal(("me", MODE.Angel, 5, "SONG Angel"), (loaded.Maker, loaded.mode, loaded.level, loaded.fileName));
        // Assert.Equal compares the arrays element by element.
        Assert.Equal(sheet.notes, loaded.notes);

        File.WriteAllText(Path.Combine(folder.Music, "SONG", "PLAIN.txt"), "{\"maker\":\"x\"}");
        // Load takes the name without its extension and fails on the unencrypted PLAIN.txt.
        Assert.False(loaded.Load("SONG", "PLAIN"));
        // After the failed load, the maker loaded earlier is still there.
        Assert.Equal("me", loaded.Maker);
    }
}
