/*
 * Loading panel for the selected song: Setup shows the title and artist from
 * User.Instance.selectedBundle and empties the slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    [SerializeField] private GameObject background;
    [SerializeField] private Image slider;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text artistText;

    /// <summary>
    /// 불러오는 곡의 정보를 표시한다.
    /// </summary>
    public void Setup()
    {
        var bundle = User.Instance.selectedBundle;
        titleText.text = bundle.info.title;
        artistText.text = bundle.info.artist;
        UpdateSlider(0.0f);
    }

    public void UpdateSlider(float value)
    {
        // Clamped, so 1.3 shows a full bar and -0.2 an empty one.
        slider.fillAmount = Mathf.Clamp(value, 0.0f, 1.0f);
    }

    public void ActiveBackground()
    {
        background.SetActive(true);
    }
}
