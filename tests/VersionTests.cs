/*
 * Runs VersionBundle.Init against built server version data and checks which bundle patches are
 * listed, where they unzip and what ClientInfo.txt records. It also checks that a newer client
 * version turns on the update flag file, and that a later start with the flag set to 1 deletes it.
 */
using UnityEngine;
using WJMAX.Version;
using Xunit;

/// <summary>Client and server versions: which patches to download, what a patch updates, and when the client itself must update.</summary>
public class VersionTests
{
    /// <summary>
    /// Builds server data with no folders to remove. The clientVersoin spelling is the field name
    /// itself.
    /// </summary>
    private static VersionData Server(int clientVersion, params (string name, int bundle, int apply)[] patches) => new VersionData
    {
        clientVersoin = clientVersion,
        patchList = patches.Select(p => new Patch { bundleName = p.name, bundleVersion = p.bundle, applyVersion = p.apply, removeFolders = new string[0] }).ToList(),
    };

    [Fact]
    public void OnlyNewerBundlesArePatchedAndApplyingOneIsSaved()
    {
        using var folder = new GameFolder();
        Directory.CreateDirectory(Path.Combine(folder.Music, "OLD"));
        var version = new GameObject("Version").AddComponent<VersionBundle>();

        Assert.False(version.Init(Server(0, ("music1", 1, 1), ("music2", 1, 2))));
        Assert.False(Directory.Exists(Path.Combine(folder.Music, "OLD")));   // 첫 실행은 음악 폴더를 비운다
        Assert.Equal(new[] { "music1", "music2" }, version.GetPatchList().Select(p => p.bundleName));
        // Applying music2 (apply 2) before music1 (apply 1) still leaves musicVersion at 2.
        version.UpdateClient("music2");
        version.UpdateClient("music1");
        Assert.Equal(2, VersionBundle.musicVersion);

        var again = new GameObject("Version").AddComponent<VersionBundle>();
        // music1 moves to bundle version 2, so it is the only patch listed.
        again.Init(Server(0, ("music1", 2, 3), ("music2", 1, 2)));
        Assert.Equal(new[] { "music1" }, again.GetPatchList().Select(p => p.bundleName));
        Assert.Equal(folder.Data + "/Music", again.GetPatchList()[0].unZipPath);
        // The saved client info still shows bundle version 1, because Init does not apply the
        // listed patch.
        Assert.Contains("\"bundleVersion\": 1", folder.Decrypt("ClientInfo.txt"));
    }

    [Fact]
    public void NewerClientNeedsTheUpdaterWhichTheNextStartTakes()
    {
        using var folder = new GameFolder();
        var version = new GameObject("Version").AddComponent<VersionBundle>();
        // Init returns true when the server client version is newer, and it writes the flag as 0.
        Assert.True(version.Init(Server(2)));
        var flag = Path.Combine(folder.Root, "UpdateFlag.txt");
        Assert.Equal("0", File.ReadAllText(flag));

        // A flag of 1 makes the next Init return false, delete the flag and record client version
        // 2.
        File.WriteAllText(flag, "1");
        Assert.False(new GameObject("Version").AddComponent<VersionBundle>().Init(Server(2)));
        Assert.False(File.Exists(flag));
        Assert.Contains("\"clientVersoin\": 2", folder.Decrypt("ClientInfo.txt"));
    }
}
