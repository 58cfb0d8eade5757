/*
 * Runs the game against a local PatchServer. Rewrite passes Play a mapping from the game's patch
 * address to that server. The tests check that patch archives are downloaded, unpacked into Music
 * and recorded in the encrypted ClientInfo.txt, that removeFolders entries are deleted and that a
 * failed download is reported. They also check that a newer client version starts the Updater and
 * that the game behaves correctly with no server or no songs.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>Patch and start: the patch server stand-in on this machine, the game pointed at it.</summary>
public class PatchTests
{
    /// <summary>
    /// Binding to port 0 lets the operating system choose a free port; the listener is stopped so
    /// PatchServer can bind that port.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>A copy of the server's files with its version data changed.</summary>
    private static string ServerRoot(GameFolder folder, Func<string, string> change)
    {
        var root = Path.Combine(folder.Root, "server");
        Directory.CreateDirectory(root);
        File.WriteAllText(Path.Combine(root, "ServerVersion.txt"), change(File.ReadAllText(Path.Combine(PatchServer.DefaultRoot, "ServerVersion.txt"))));
        Directory.CreateSymbolicLink(Path.Combine(root, "patches"), Path.Combine(PatchServer.DefaultRoot, "patches"));
        return root;
    }

    /// <summary>
    /// The extra argument maps the patchserver.example address to this server's Url.
    /// </summary>
    private static string Rewrite(PatchServer server) => $"https://patchserver.example/={server.Url}";

    [Fact]
    public void NewerPatchesAreDownloadedAndUnzippedThenWithoutServerTheSongsOnDiskLoad()
    {
        using var folder = new GameFolder();
        using (var server = new PatchServer(PatchServer.DefaultRoot, FreePort()))
        {
            var output = folder.Play("wait 3", Rewrite(server));
            Assert.Contains("[system] 업데이트가 완료되었습니다!", output);
            Assert.Contains("[scene] Title", output);
        }
        // After the update, Music holds 20 song folders and the downloaded music1.zip is gone.
        Assert.Equal(20, Directory.GetDirectories(folder.Music).Length);
        Assert.False(File.Exists(Path.Combine(folder.Data, "music1.zip")));
        Assert.Contains("\"applyVersion\": 2", folder.Decrypt("ClientInfo.txt"));

        // Without the server argument the version check fails, and Return dismisses the popup
        // before the title.
        var offline = folder.Play("wait 2;key Return;wait 3");
        Assert.Contains("[popup] 최신 버전을 확인할 수 없습니다. / 업데이트 체크를 생략합니다.", offline);
        Assert.Contains("[scene] Title", offline);
    }

    [Fact]
    public void APatchRemovesItsOldFoldersAndANewerClientRunsTheUpdater()
    {
        using var folder = new GameFolder();
        using (var server = new PatchServer(PatchServer.DefaultRoot, FreePort()))
            folder.Play("wait 3", Rewrite(server));
        Directory.CreateDirectory(Path.Combine(folder.Music, "OLD_SONG"));
        // The bundle entry is raised to version 2, applyVersion 3, with OLD_SONG to remove.
        var patch = ServerRoot(folder, text => text.Replace("\"bundleVersion\":1,\"applyVersion\":1,\"removeFolders\":[]",
            "\"bundleVersion\":2,\"applyVersion\":3,\"removeFolders\":[\"OLD_SONG\"]"));
        using (var server = new PatchServer(patch, FreePort()))
            Assert.Contains("[system] 업데이트가 완료되었습니다!", folder.Play("wait 3", Rewrite(server)));
        Assert.False(Directory.Exists(Path.Combine(folder.Music, "OLD_SONG")));
        // The patch list is stored with the newer bundle version first.
        Assert.Equal(new[] { 2, 1 }, UnityEngine.JsonUtility.FromJson<WJMAX.Version.VersionData>(folder.Decrypt("ClientInfo.txt")).patchList.Select(p => p.bundleVersion));

        // An extra music3 entry with applyVersion 4 is added to the patch list. The run reports
        // that music3 cannot be received and still reaches the title after Return.
        File.WriteAllText(Path.Combine(patch, "ServerVersion.txt"), File.ReadAllText(Path.Combine(patch, "ServerVersion.txt"))
            .Replace("]}],", "]},{\"bundleName\":\"music3\",\"size\":1000,\"bundleVersion\":1,\"applyVersion\":4,\"removeFolders\":[]}],"));
        using (var server = new PatchServer(patch, FreePort()))
        {
            var failed = folder.Play("wait 3;key Return;wait 3", Rewrite(server));
            Assert.Contains("[popup] 패치 파일 받기 에러 / music3파일을 받을 수 없습니다.", failed);
            Assert.Contains("[scene] Title", failed);
        }

        File.Copy(Path.Combine(GameFolder.Repo, "stubs", "Updater", "Updater"), Path.Combine(folder.Root, "Updater"));
        File.Delete(Path.Combine(patch, "ServerVersion.txt"));
        // Only the client version is raised, and its field name is clientVersoin.
        File.WriteAllText(Path.Combine(patch, "ServerVersion.txt"), File.ReadAllText(Path.Combine(PatchServer.DefaultRoot, "ServerVersion.txt")).Replace("\"clientVersoin\":0", "\"clientVersoin\":1"));
        using (var server = new PatchServer(patch, FreePort()))
        {
            // After the popup the game exits to run the Updater, so the final screen command gets
            // no output.
            var update = folder.Play("wait 2;key Return;wait 2;screen", Rewrite(server));
            Assert.Contains("[popup] 클라이언트 업데이트 확인 / 자동 업데이트를 시작합니다.", update);
            Assert.DoesNotContain("[screen]", update);
            var flag = Path.Combine(folder.Root, "UpdateFlag.txt");
            // The Updater stub writes 1 to UpdateFlag.txt, and the loop polls for up to 50 × 100
            // ms = 5 s.
            for (int i = 0; i < 50 && File.ReadAllText(flag) != "1"; i++)
                Thread.Sleep(100);
            Assert.Equal("1", File.ReadAllText(flag));

            // With the client version now 1, the next run skips the client update.
            var next = folder.Play("wait 3", Rewrite(server));
            Assert.DoesNotContain("클라이언트 업데이트", next);
            Assert.Contains("[scene] Title", next);
            Assert.Contains("\"clientVersoin\": 1", folder.Decrypt("ClientInfo.txt"));
        }
    }

    [Fact]
    public void WithoutAnySongTheGameSaysSoAndQuits()
    {
        using var folder = new GameFolder();
        // With no songs and no server, the two Returns dismiss the offline popup and then the
        // no-music popup, and the game quits before the title.
        var output = folder.Play("wait 2;key Return;wait 2;key Return;wait 1;screen");
        Assert.Contains("[popup] 게임을 실행할 음악 파일이 없습니다. / 게임을 종료합니다.", output);
        Assert.DoesNotContain("[screen]", output);
        Assert.DoesNotContain("[scene] Title", output);
    }
}
