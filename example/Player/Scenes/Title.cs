/*
 * Builds the DataLoad and Title scenes. Both call Globals first, so the audio, fader and popup
 * objects exist whichever scene loads first. DataLoad hands a VersionBundle and a BundlePackage to
 * MusicPatchManager. Title builds three menu windows that swap through Show, plus a credit window
 * and a tutorial, then fills TitleManager's fields with them.
 */
using UnityEngine;
using WJMAX.Version;
using static Build;

public static partial class Scenes
{
    [Scene]
    private static void DataLoad()
    {
        Globals();
        var root = Obj("DataLoad");
        var version = root.Add<VersionBundle>(new { hubServerData = new VersionData() });
        var package = root.Add<BundlePackage>(new
        {
            closetBundle = GameAssets.closet, result = GameAssets.result, record = GameAssets.record,
            story = GameAssets.story, resource = GameAssets.resource,
        });
        root.Add<MusicPatchManager>(new
        {
            progressImage = Image("Progress", root.transform),
            commentText = Text("Comment", root.transform),
            progressText = Text("Percent", root.transform),
            sizeText = Text("Size", root.transform),
            versionBundle = version,
            package,
            completeSe = Audio("CompleteSe", root.transform, Sound("complete")),
            errorSe = Audio("ErrorSe", root.transform, Sound("error")),
        });
    }

    [Scene]
    private static void Title()
    {
        Globals();
        var root = Obj("Title");
        var title = root.Add<TitleManager>();
        // The one-second intro plays by itself, and its (1.0f, "OnStartTitle") pair falls at its
        // end.
        var intro = root.Anim(Clip("Title_Intro", 1.0f, (1.0f, "OnStartTitle")));
        intro.playAutomatically = true;

        var menu = Obj("Menu", root.transform, false);
        // Declared before the buttons so the Show lambdas can capture them; the lambdas read them
        // only on click, after all three are assigned.
        MenuWindow main = null, story = null, difficulty = null;
        void Show(MenuWindow from, MenuWindow to)
        {
            from.gameObject.SetActive(false);
            to.gameObject.SetActive(true);
        }

        var storyButton = Button("스토리 모드", root, () => Show(main, story));
        // normalButton, continueButton and hardButton are kept in locals because TitleManager
        // receives them as fields below.
        var normalButton = Button("일반 모드", root, title.PlayNormalMode);
        main = Menu("MainMenu", menu.transform, true, storyButton, normalButton,
            Button("옵션", root, title.OpenOption), Button("제작진", root, title.OpenCredit), Button("종료", root, title.ExitGame));

        var continueButton = Button("이어하기", root, title.PlayStoryContinue);
        story = Menu("StoryMenu", menu.transform, false, Button("새로하기", root, () => Show(story, difficulty)), continueButton,
            Button("뒤로", root, () => Show(story, main)));

        // Each difficulty button casts its STORY_DIFFICULT value to int for PlayStoryNew; the last
        // button goes back to the story menu.
        var hardButton = Button("어려움", root, () => title.PlayStoryNew((int)STORY_DIFFICULT.Hard));
        difficulty = Menu("DifficultyMenu", menu.transform, false,
            Button("쉬움", root, () => title.PlayStoryNew((int)STORY_DIFFICULT.Easy)),
            Button("보통", root, () => title.PlayStoryNew((int)STORY_DIFFICULT.Normal)),
            hardButton,
            Button("악몽", root, () => title.PlayStoryNew((int)STORY_DIFFICULT.Hell)),
            Button("뒤로", root, () => Show(difficulty, story)));

        var credit = Obj("Credit", root.transform, false);
        Text("Names", credit.transform, "WJMAX 제작진 / 기획 · 프로그래밍 · 아트 · 사운드");
        var developWindow = credit.Add<DevelopWindow>();
        Event<UnityEngine.Events.UnityEvent>(developWindow, "onClose").AddListener(title.OnCloseCredit);

        // menuPanel1 to menuPanel3 are the main, story and difficulty menus, in that order;
        // hardModeButon keeps the field's spelling.
        Set(title, new
        {
            storyBundle = GameAssets.story,
            userRecord = GameAssets.record,
            versionText = Text("Version", root.transform),
            pressObject = Text("Press", root.transform, "PRESS ANY KEY").gameObject,
            menuObject = menu,
            menuPanel1 = main,
            menuPanel2 = story,
            menuPanel3 = difficulty,
            developWindow,
            normalButton,
            continueButton,
            hardModeButon = hardButton,
            failTutorial = Tutorial("FailTutorial", root, "목숨을 잃으면 난이도를 낮출 수 있습니다.", "목숨이 모두 사라지면 게임 오버!"),
        });
    }
}
