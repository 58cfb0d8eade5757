using System;
using System.Reflection;
using UnityEngine.SceneManagement;

/// <summary>Marks a method of Scenes that builds the scene of its name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class SceneAttribute : Attribute { }

/// <summary>
/// The registry of scene builders: one [Scene] method per scene name the game loads, each creating what the scene file holds.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        foreach (var method in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (method.IsDefined(typeof(SceneAttribute)))
                SceneManager.Register(method.Name, (Action)method.CreateDelegate(typeof(Action)));
        }
    }
}
