/*
 * Opens the options screen as an additive scene and closes it again. The static Show stores the
 * calling scene and a close callback, then loads the scene, and the new instance reads them in
 * Awake to pick which buttons to show. OnCloseOption keeps a command and plays the close
 * animation, OnClose unloads the scene, and OnDestroy hands the command to the callback so a new
 * Show is allowed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Option : Singleton<Option> {

    [System.Serializable]
    public class TypeButton {
        public SCENE type;
        public UIButton[] buttons;
    }

    [SerializeField]
    private MenuWindow[] windows;
    [SerializeField]
    private UIButton[] buttons;
    [SerializeField]
    private TypeButton[] typeButtons;

    private Animation anim;
    private string command;

    private bool isClosing = false;


    public enum SCENE {
        Title = 0,
        Main,
        Game,
        Story,
        Editor,
        Timming
    }

    //Static Method =============================================================
    private static SCENE scene;
    private static System.Action<string> onCloseOption;

    /// <summary>
    /// Returns false without loading anything while an options scene is already open.
    /// </summary>
    public static bool Show(SCENE scene, System.Action<string> onCloseOption) {
        if(isOpenOption) {
            return false;
        }

        // These are kept static because the scene loads asynchronously and the new instance reads
        // them in its Awake.
        Option.scene = scene;
        Option.onCloseOption = onCloseOption;

        isOpenOption = true;

        SceneManager.LoadSceneAsync("Option", LoadSceneMode.Additive);

        return true;
    }

    private static bool isOpenOption;
    //End Static Method =============================================================

    protected void Awake() {
        base.Awake();

        Windows.OpenWindow(gameObject);

        anim = GetComponent<Animation>();
        anim.Play("Option_Show");

        AudioManager.Instance.PlaySe(AudioManager.SE.OpenOption, true);

        foreach(MenuWindow window in windows) {
            window.gameObject.SetActive(false);
        }

        foreach(UIButton button in buttons) {
            button.gameObject.SetActive(false);
        }

        // First throws if typeButtons holds no entry for the scene, so every scene passed to Show
        // needs one.
        var sceneButtons = typeButtons.Where(t => t.type == scene).First().buttons;

        for(int i = 0; i < sceneButtons.Length; i++) {
            sceneButtons[i].gameObject.SetActive(true);
            // Moving each button to the last sibling in turn puts the buttons in array order. Up
            // and down navigation then links neighbours, with null at both ends.
            sceneButtons[i].transform.SetAsLastSibling();

            sceneButtons[i].SetNavigation((i > 0 ? sceneButtons[i - 1] : null), KeyCode.UpArrow);
            sceneButtons[i].SetNavigation((i < sceneButtons.Length - 1 ? sceneButtons[i + 1] : null), KeyCode.DownArrow);
        }

        // The first window is the one visible when the screen opens.
        windows[0].gameObject.SetActive(true);
    }

    private void OnDestroy() {
        // Runs when OnClose unloads the scene, so the caller gets the command stored by
        // OnCloseOption.
        onCloseOption?.Invoke(command);

        Windows.CloseWindow(gameObject);

        isOpenOption = false;
    }

    public void OnCloseOption(string command) {
        // Repeated close requests while the close animation runs are ignored.
        if(isClosing) {
            return;
        }

        this.command = command;
        isClosing = true;

        foreach(var window in windows) {
            // Every window is told about the close before the close animation starts.
            window.OnClosing();
        }

        anim.Play("Option_Close");
    }

    public void OnClose() {
        SceneManager.UnloadSceneAsync("Option");
    }
}
