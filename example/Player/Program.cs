/*
 * Runs the game without a window, driven from a command loop. Main prepares the data folder and
 * environment, hooks logging and scene-load messages, registers the scene builders and loads the
 * first scene. It then reads one command per line until input ends or a quit is requested. Each
 * state-changing command is followed by one or more Frame calls. Frame advances the engine one
 * step, then prints any watched panel whose visible text changed and drops watches whose panel is
 * gone. The screen command walks each root object's hierarchy and prints the active texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the game: Unity's role of loading scenes and running frames, driven by commands on standard input.
///   dotnet run --project example/Player -- &lt;game folder&gt; [first scene]
/// Commands, one a line: key K | hold K | release K | type text | wait S | screen | quit
/// </summary>
public static class Program
{
    /// <summary>
    /// Set as UNITY_URL_REWRITE at startup only when the environment doesn't already define that
    /// variable.
    /// </summary>
    private const string DEFAULT_PATCH_SERVER = "https://patchserver.example/=http://127.0.0.1:8750/";

    /// <summary>
    /// Each entry keeps the last text seen for its panel, or null while the panel is hidden, so
    /// Frame prints a text only when it appears or changes.
    /// </summary>
    private static readonly List<(string tag, GameObject panel, TMP_Text text, string shown)> watches =
        new List<(string, GameObject, TMP_Text, string)>();

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Player <game folder> [first scene]");
            return 2;
        }
        // CreateDirectory also succeeds on an existing folder, so a new path is created and an old
        // one reused. The absolute path is handed to the engine through UNITY_DATA_PATH.
        Directory.CreateDirectory(args[0]);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.GetFullPath(args[0]));
        if (Environment.GetEnvironmentVariable("UNITY_URL_REWRITE") == null)
            Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", DEFAULT_PATCH_SERVER);

        Engine.logHandler = line => Console.WriteLine(line);
        SceneManager.sceneLoaded += (name, mode) => Console.WriteLine($"[scene] {name}{(mode == LoadSceneMode.Additive ? " (additive)" : string.Empty)}");
        Scenes.Register();

        // With no second argument the first scene is DataLoad. One Frame runs so that scene starts
        // before any command is read.
        SceneManager.LoadScene(args.Length > 1 ? args[1] : "DataLoad");
        Frame();

        string line;
        // The loop ends when Engine.isQuitRequested is set or standard input reaches end of
        // stream.
        while (!Engine.isQuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splits only at the first space, so "type hello world" gives command type and
            // argument "hello world". A blank line yields an empty command, which the "" case
            // ignores.
            var parts = line.Trim().Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1] : string.Empty;
            switch (parts[0])
            {
                // A key press takes two frames: one with the key down and one after its release,
                // so the press and the release land in separate frames.
                case "key":
                    Input.Press(Key(argument));
                    Frame();
                    Input.Release(Key(argument));
                    Frame();
                    break;
                case "hold":
                    Input.Press(Key(argument));
                    Frame();
                    break;
                case "release":
                    Input.Release(Key(argument));
                    Frame();
                    break;
                case "type":
                    // Submits only when an input field has focus; otherwise the text is dropped,
                    // but a frame still runs.
                    TMP_InputField.focused?.Submit(argument);
                    Frame();
                    break;
                case "wait":
                    if (!double.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds))
                    {
                        Console.WriteLine($"bad wait: {argument}");
                        break;
                    }
                    // Converts seconds to whole frames using the engine's step. At a DeltaTime of
                    // 1/60, "wait 0.5" runs 30 frames, and a wait under half a step rounds to zero
                    // frames. The loop also stops early if a quit is requested.
                    int frames = (int)Math.Round(seconds / Engine.DeltaTime);
                    for (int i = 0; i < frames && !Engine.isQuitRequested; i++)
                        Frame();
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine($"unknown command: {parts[0]}");
                    break;
            }
        }
        Console.WriteLine("[quit]");
        return 0;
    }

    /// <summary>A KeyCode name; also Up/Down/Left/Right for the arrows, Enter, Esc and the digits.</summary>
    private static KeyCode Key(string name)
    {
        // Rewrites shorthand before parsing case-insensitively. "5" becomes Alpha5, "enter"
        // becomes Return, and "up" becomes "upArrow", which parses as UpArrow. An unknown name is
        // reported and KeyCode.None is returned, so the command still runs its frames.
        if (name.Length == 1 && char.IsDigit(name[0]))
            name = "Alpha" + name;
        else if (name.Equals("Enter", StringComparison.OrdinalIgnoreCase))
            name = "Return";
        else if (name.Equals("Esc", StringComparison.OrdinalIgnoreCase))
            name = "Escape";
        else if (new[] { "Up", "Down", "Left", "Right" }.Contains(name, StringComparer.OrdinalIgnoreCase))
            name += "Arrow";
        if (Enum.TryParse(name, true, out KeyCode key))
            return key;
        Console.WriteLine($"unknown key: {name}");
        return KeyCode.None;
    }

    /// <summary>Prints the text of a panel each time it is shown with a new text (popups, notices).</summary>
    public static void Watch(string tag, GameObject panel, TMP_Text text) => watches.Add((tag, panel, text, null));

    private static void Frame()
    {
        Engine.Step();
        // Walks backwards so RemoveAt doesn't shift entries not yet visited. A panel comparing
        // equal to null, such as one destroyed with its scene, is dropped.
        for (int i = watches.Count - 1; i >= 0; i--)
        {
            var (tag, panel, text, shown) = watches[i];
            if (panel == null)
            {
                watches.RemoveAt(i);
                continue;
            }
            // A hidden panel records null, so the same text shown again after hiding is printed
            // again. Newlines become " / " to keep each message on one line.
            var now = panel.activeInHierarchy ? text.text : null;
            if (now != shown && now != null)
                Console.WriteLine($"[{tag}] {now.Replace("\n", " / ")}");
            watches[i] = (tag, panel, text, now);
        }
    }

    /// <summary>The active texts of what is shown; "&gt;" marks the selected button.</summary>
    private static void PrintScreen()
    {
        Console.WriteLine("[screen]");
        foreach (var root in Engine.rootObjects)
            PrintTexts(root.transform, false);
        Console.WriteLine("[/screen]");
    }

    private static void PrintTexts(Transform transform, bool isSelected)
    {
        // Returning on an inactive object skips its whole subtree. Parents are checked before
        // children, so activeSelf is enough here.
        if (!transform.gameObject.activeSelf)
            return;
        var button = transform.GetComponent<UIButton>();
        // Selection is inherited downward, so every text under a selected button gets the "> "
        // mark.
        isSelected |= button != null && button.isSelected;
        var text = transform.GetComponent<TMP_Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            Console.WriteLine($"{(isSelected ? "> " : "  ")}{text.text.Replace("\n", " / ")}");
        foreach (Transform child in transform)
            PrintTexts(child, isSelected);
        // After the children are printed, two or more direct child Toggles are drawn as one row of
        // squares. For example, three toggles with only the first on print ■□□; a single toggle
        // prints nothing.
        var toggles = transform.Cast<Transform>().Select(child => child.GetComponent<UnityEngine.UI.Toggle>()).Where(t => t != null).ToList();
        if (toggles.Count > 1)
            Console.WriteLine("  " + string.Concat(toggles.Select(t => t.isOn ? "■" : "□")));
    }
}
