/*
 * One result row. It stays hidden until Setup writes the value and shows the panel; the difference
 * text and the NEW marker are added separately.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultScore : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private TMP_Text increaseText;
    [SerializeField] private GameObject newText;

    protected void Start()
    {
        panel.SetActive(false);
        newText.SetActive(false);
        increaseText.text = string.Empty;
    }

    public virtual void Setup(string score)
    {
        scoreText.text = score;
        panel.SetActive(true);
    }

    public virtual void ShowNew()
    {
        newText.SetActive(true);
    }

    /// <summary>
    /// Prefixes the text with a TextMeshPro color tag plus a symbol: red down arrow for Minus, grey
    /// dash for Equal, teal up arrow for Plus. Any other value leaves the previous text unchanged.
    /// </summary>
    public void ShowIncrese(NUMSIGN numSign, string str)
    {
        switch (numSign)
        {
            case NUMSIGN.Minus:
                increaseText.text = $"<color=#E62828>▼ {str}";
                break;
            case NUMSIGN.Equal:
                increaseText.text = $"<color=#C3C3C3>- {str}";
                break;
            case NUMSIGN.Plus:
                increaseText.text = $"<color=#00BFA5>▲ {str}";
                break;
        }
    }
}
