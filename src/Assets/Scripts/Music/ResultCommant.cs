/*
 * Shows the result-screen character for a rank. Show opens the panel, plays its animation, and
 * picks a sprite and voice clip by rank. PlayCommant later writes that rank's line through the
 * text animation, so Show must run first to store the rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultCommant : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Animation anim;

    [Header("Angel")]
    [SerializeField] private Sprite[] angelSprites;
    [SerializeField] private Image angleImage;
    [SerializeField] private AudioSource voiceAudio;

    [Header("Commant")]
    [SerializeField] private TextAnimation textAnim;

    private RANK rank;

    void Start()
    {
        panel.SetActive(false);
        this.textAnim.gameObject.SetActive(false);
    }

    public void Show(RANK rank)
    {
        this.rank = rank;

        panel.SetActive(true);
        anim.Play();

        int rankIndex = (int)rank;

        // Ranks share sprites in pairs: rank indexes 0 and 1 use sprite 0, and 2 and 3 use sprite
        // 1.
        angleImage.sprite = angelSprites[rankIndex / 2];
        // The voice key is built from the rank index: index 0 gives "a01", and index 4 gives
        // "a05".
        voiceAudio.clip = BundlePackage.resourceBundle.GetVoice("a0" + (rankIndex + 1));
        voiceAudio.Play();
    }

    public void PlayCommant()
    {
        this.textAnim.gameObject.SetActive(true);
        // A rank not listed below leaves the text empty.
        string commant = string.Empty;
        switch (this.rank)
        {
            case RANK.Noob:
                commant = "처음부터 차근차근\n다시 시작해보도록 하죠~";
                break;

            case RANK.Chicken:
                commant = "더 연습하시면\n좋은 결과가 나올겁니다~";
                break;

            case RANK.Pro:
                commant = "나쁘지 않게 잘하셨습니다!";
                break;

            case RANK.Bob:
                commant = "오 잘 하시는데요?? 킹아킹아~!!";
                break;

            case RANK.Hacker:
                commant = "이게 해커의 실력이죠!!";
                break;

            case RANK.Kagae:
                commant = "대박~~ 진짜 레게노네요!!\n축하드립니다!";
                break;
        }

        this.textAnim.PlayText(commant, null);
    }
}
