/*
 * Shows the rank badge. It is transparent from Start; Show fills the up and down sprites and the
 * label for the given RANK, makes it visible and plays the default clip. OnEndAppear switches to
 * "Rank_Loop" and, for RANK.Kagae only, enables and plays the extra effect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultRank : MonoBehaviour
{
    [SerializeField] private Animation anim;
    [SerializeField] private Animation kageEffectAnim;
    [SerializeField] private CanvasGroup group;
    [SerializeField] private Image rankUpImage;
    [SerializeField] private Image rankDownImage;
    [SerializeField] private TMP_Text rankText;
    /// <summary>
    /// Indexed by (int)rank rather than by each entry's own rank field, so the array order must
    /// follow the RANK enum.
    /// </summary>
    [SerializeField] private RankImage[] rankImages;

    private RANK rank;
    /// <summary>
    /// Six labels, also indexed by (int)rank. A RANK value of 6 or more falls outside this array.
    /// </summary>
    private readonly string[] rankKorea = new string[6] { "눕", "계륵", "프로", "국밥", "해커", "리카게" };

    private void Start()
    {
        group.alpha = 0f;
        kageEffectAnim.gameObject.SetActive(false);
    }

    public void Show(RANK rank)
    {
        this.rank = rank;
        rankUpImage.sprite = rankImages[(int)rank].upSprite;
        rankDownImage.sprite = rankImages[(int)rank].downSprite;
        rankText.text = rankKorea[(int)rank];
        group.alpha = 1f;
        anim.Play();
    }

    public void OnEndAppear()
    {
        anim.Play("Rank_Loop");

        if(rank == RANK.Kagae)
        {
            kageEffectAnim.gameObject.SetActive(true);
            kageEffectAnim.Play();
        }
    }

    [System.Serializable]
    private struct RankImage
    {
        public RANK rank;
        public Sprite downSprite;
        public Sprite upSprite;
    }
}
