/*
 * Records which tutorials the player has already seen, with one PlayerPrefs flag per TUTORIAL
 * value.
 */
using UnityEngine;

public class TutorialData : ScriptableObject
{
    public enum TUTORIAL { Story, Boss, Card, Normal, Fail, TimmingEntry, TimmingStart, TimmingEnd }

    static TutorialData instance = null;
    public static TutorialData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = CreateInstance<TutorialData>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The first call for a type returns false and marks it as seen in the same call, so every
    /// later call returns true.
    /// </summary>
    public bool IsTutorial(TUTORIAL type)
    {
        bool result = PlayerPrefs.GetInt(string.Format("Tutorial_{0}", type), 0) == 1;

        if (!result)
            PlayerPrefs.SetInt(string.Format("Tutorial_{0}", type), 1);

        return result;
    }

    /// <summary>
    /// Clears only the TimmingStart flag, so its next IsTutorial call returns false again.
    /// </summary>
    public void ResetTimmingTutorial()
    {
        PlayerPrefs.DeleteKey(string.Format("Tutorial_{0}", TUTORIAL.TimmingStart));
    }
}
