/*
 * Story popup that registers itself as its own Instance and freezes its SystemPopup animation
 * while the game is paused, restoring normal speed on unpause.
 */
using UnityEngine;

public class StorySystemPopup : SystemPopup
{
    public static new StorySystemPopup Instance { get; private set; }
    protected new void Awake()
    {
        base.Awake();
        Instance = this;
    }
    protected new void Start()
    {
        base.Start();
        // NoteGenerator.Instance must exist when Start runs.
        NoteGenerator.Instance.onPauseGame += OnPuaseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }
    private void OnPuaseGame()
    {
        anim["SystemPopup"].speed = 0;
    }
    private void OnUnpauseGame()
    {
        anim["SystemPopup"].speed = 1;
    }
}
