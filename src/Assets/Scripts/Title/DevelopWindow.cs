/*
 * Keyboard-closed window: when enabled, it registers with Windows and records the frame; Return or
 * Escape on any later frame unregisters it, hides it and fires onClose.
 */
using UnityEngine;
using UnityEngine.Events;

public class DevelopWindow : MonoBehaviour
{
    [SerializeField] private UnityEvent onClose;

    private int openFrame;

    private void OnEnable()
    {
        openFrame = Time.frameCount;
        Windows.OpenWindow(gameObject);
    }

    private void Update()
    {
        if (openFrame == Time.frameCount)
            return;

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
        {
            Windows.CloseWindow(gameObject);
            gameObject.SetActive(false);
            onClose?.Invoke();
        }
    }
}
