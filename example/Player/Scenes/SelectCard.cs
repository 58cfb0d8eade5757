/*
 * Builds the reward card scene: a title, three Card panels each with a Selected child, and a
 * CardSelector whose four arrays are filled in panel order, so index i in every array belongs to
 * panel i.
 */
using System.Linq;
using static Build;

public static partial class Scenes
{
    /// <summary>The reward card pick, loaded over Result after a story clear.</summary>
    [Scene]
    private static void SelectCard()
    {
        var root = Obj("SelectCard");
        Text("Title", root, "보상 카드를 선택하세요");
        var panels = Many(3, i => Obj($"Card{i}", root));
        root.Add<CardSelector>(new
        {
            cardButtons = panels.Select(panel => panel.Add<UIButton>(new { selectObject = Obj("Selected", panel, false) })).ToArray(),
            nameTexts = panels.Select(panel => Text("Name", panel)).ToArray(),
            levelTexts = panels.Select(panel => Text("Level", panel)).ToArray(),
            descriptionTexts = panels.Select(panel => Text("Description", panel)).ToArray(),
        });
        Text("Keys", root, "←/→ 카드 선택  Return 획득");
    }
}
