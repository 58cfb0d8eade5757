using Xunit;

/// <summary>The chart editor started on its own in the Player.</summary>
public class EditorTests
{
    [Fact]
    public void EditorLoadsRefusesToSaveWithoutAMakerSavesAsAndLoadsBack()
    {
        using var folder = new GameFolder(songs: true);
        // The bare "type" leaves the maker name empty, so the first save is refused. After "type
        // tester", the F4 save uses the name "INE_01 Test".
        var output = folder.Play("wait 1;key Down;key Down;key Down;key Return;wait 1;key F2;wait 0.2;key Down;key Return;wait 0.5;key Escape;wait 0.5;screen;key Return;wait 0.5;"
            + "key F6;type;key F3;wait 0.5;key Return;wait 0.2;key F6;type tester;wait 0.2;screen;"
            + "key F4;wait 0.2;type INE_01 Test;key Return;wait 0.5;key F2;wait 0.2;key Down;key Down;key Return;wait 0.5;screen", scene: "Editor");

        Assert.Contains("> 계속하기", PlayTests.ScreenAfter(output, "[scene] Option"));
        Assert.Contains("[popup] 저장 실패 / 제작자 이름이 비었습니다.", output);
        Assert.Contains("INE_01 Messi *", output);
        Assert.Contains("[system] 파일 저장 완료", output);
        // Only the last screen is checked, taken after the saved chart is opened again.
        var loaded = output.Substring(output.LastIndexOf("[screen]"));
        Assert.Contains("INE_01 Test", loaded);
        // The reopened chart must not carry the "*" shown beside the edited one.
        Assert.DoesNotContain("INE_01 Test *", loaded);
        Assert.Contains("제작자 : tester", loaded);
        var saved = folder.Decrypt("Music", "INE_01", "INE_01 Test.txt");
        Assert.Contains("\"maker\": \"tester\"", saved);
        // Split yields one more part than there are matches, so this counts eight headMilliSec
        // entries.
        Assert.Equal(8, saved.Split("\"headMilliSec\"").Length - 1);
    }
}
