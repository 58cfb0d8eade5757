/*
 * Shows a system message in a panel that persists across scene loads: Show fills the text, opens
 * the panel and plays the SystemPopup animation, whose last event calls OnEndPopup to hide the
 * panel again.
 */
using TMPro;
using UnityEngine;

public class SystemPopup : Singleton<SystemPopup>
{
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text messageText;

    protected Animation anim;

    protected new void Awake()
    {
        base.Awake();
        anim = GetComponent<Animation>();
        if (Instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    protected void Start()
    {
        panel.SetActive(false);
    }

    public void Show(string text)
    {
        messageText.text = text;
        panel.SetActive(true);
        anim.Play("SystemPopup");
    }

    // SystemPopup 애니메이션의 마지막 이벤트.
    private void OnEndPopup()
    {
        panel.SetActive(false);
    }
}
