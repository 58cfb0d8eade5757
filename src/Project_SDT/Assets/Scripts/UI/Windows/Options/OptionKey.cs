/*
 * A key-binding button that shows a key's name and sizes its panel and text to fit.
 */
using UnityEngine;
using TMPro;

public class OptionKey : UIButton {

    [Header("Key")]
    [SerializeField]
    private RectTransform keyPanelRect;
    [SerializeField]
    private RectTransform keyTextRect;

    [SerializeField]
    private TMP_Text keyText;

    //Public Method ======================================================
    public void UpdateKey(KeyCode key) {
        keyText.text = key.ToString();

        // Both widths become the text's preferred width plus 25 padding, so 60 becomes 85.
        keyPanelRect.sizeDelta = new Vector2(keyText.preferredWidth + 25.0f, keyPanelRect.sizeDelta.y);
        keyTextRect.sizeDelta = new Vector2(keyText.preferredWidth + 25.0f, keyTextRect.sizeDelta.y);
    }

}
