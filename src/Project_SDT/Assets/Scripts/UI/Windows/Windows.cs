/*
 * Keeps a stack of open window objects so input code can tell whether a transform belongs to the
 * topmost window. It also launches the Updater program from the game's root folder.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using WJMAX.Version;

public static class Windows
{
    // 열린 순서대로 쌓인 창. 마지막이 가장 위.
    private static readonly List<GameObject> windows = new List<GameObject>();

    private const string UPDATER_NAME = "Updater";

    public static bool isShowing
    {
        get
        {
            // Destroyed windows compare equal to null in Unity, so they are pruned here before
            // counting. Both isShowing and IsTop rely on this.
            windows.RemoveAll(window => window == null);
            return windows.Count > 0;
        }
    }

    public static void OpenWindow(GameObject window)
    {
        // Removing first moves an already open window to the top instead of listing it twice.
        windows.Remove(window);
        windows.Add(window);
    }

    public static void CloseWindow(GameObject window)
    {
        windows.Remove(window);
    }

    /// <summary>
    /// 가장 위의 창에 속해 있거나 열린 창이 없으면 true.
    /// </summary>
    public static bool IsTop(Transform target)
    {
        if (!isShowing)
            return true;

        Transform top = windows[windows.Count - 1].transform;
        for (Transform t = target; t != null; t = t.parent)
        {
            if (t == top)
                return true;
        }
        return false;
    }

    public static void StartUpdater()
    {
        var startInfo = new ProcessStartInfo(Path.Combine(VersionBundle.rootGamePath, UPDATER_NAME))
        {
            WorkingDirectory = VersionBundle.rootGamePath,
            UseShellExecute = false,
        };
        Process.Start(startInfo);
    }
}
