/*
 * Reward card pick. Start opens the window and draws cards from the resource bundle's gacha, left
 * and right move the selection, and Return applies the chosen card to the story save. Cards are
 * drawn again after each pick until pickCount counted picks are made; then the save is written,
 * onEndSelect runs and the scene unloads itself. pickCount and onEndSelect are static fields that
 * are read here but never set.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 스토리 클리어 보상 카드 선택. (SelectCard 씬, ResultManager가 Additive로 연다)
/// </summary>
public class CardSelector : MonoBehaviour
{
    public static System.Action onEndSelect;
    public static int pickCount;

    [Header("Card")]
    [SerializeField] private UIButton[] cardButtons;
    [SerializeField] private TMP_Text[] nameTexts;
    [SerializeField] private TMP_Text[] levelTexts;
    [SerializeField] private TMP_Text[] descriptionTexts;

    private const string SCENE_NAME = "SelectCard";

    private Card[] cards;
    private int index;
    private int picked;
    private bool isEnd;

    private StorySaveData save => BundlePackage.storyBundle.save;

    private void Start()
    {
        Windows.OpenWindow(gameObject);
        DrawCards();
    }

    private void Update()
    {
        // 팝업 같은 다른 창이 위에 열려 있으면 입력을 받지 않는다.
        if (isEnd || !Windows.IsTop(transform))
            return;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Select(index - 1);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Select(index + 1);
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
            Pick(cards[index]);
        }
    }

    #region 카드 목록
    private void DrawCards()
    {
        // Null gacha entries are dropped, so fewer cards than buttons can come back, and the extra
        // buttons are hidden.
        cards = BundlePackage.resourceBundle.GetCardGacha().Where(card => card != null).ToArray();

        for (int i = 0; i < cardButtons.Length; i++)
        {
            bool isShow = i < cards.Length;
            cardButtons[i].gameObject.SetActive(isShow);
            if (!isShow)
                continue;

            nameTexts[i].text = cards[i].name;
            levelTexts[i].text = cards[i].maxLevel > 0 ? $"Lv.{cards[i].level}" : string.Empty;
            descriptionTexts[i].text = cards[i].Description;
        }

        index = 0;
        UpdateSelect();
    }

    private void Select(int next)
    {
        // Clamped, not wrapped: pressing left on the first card changes nothing and plays no
        // sound.
        next = Mathf.Clamp(next, 0, cards.Length - 1);
        if (next == index)
            return;

        index = next;
        UpdateSelect();
        AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
    }

    private void UpdateSelect()
    {
        for (int i = 0; i < cardButtons.Length; i++)
            cardButtons[i].Select(i == index);
    }
    #endregion

    #region 카드 효과
    private void Pick(Card card)
    {
        string notice = $"{card.name} 획득!";

        // A new copy starts at level 0, so ChangeLevel counts the full Bmw gain from nothing.
        if (card.isHave)
        {
            var haveCard = BundlePackage.storyBundle.GetHaveCard(card.id);
            if (haveCard == null)
            {
                haveCard = new HaveCard(card) { level = 0 };
                save.haveCards.Add(haveCard);
            }
            ChangeLevel(haveCard, card.level);
        }
        else
        {
            switch (card.id)
            {
                case CARD.Water:
                    // Water heals half of maxHp, capped at maxHp: with a max of 100, 30 becomes 80
                    // and 70 becomes 100.
                    save.hp = Mathf.Clamp(save.hp + Mathf.RoundToInt(save.maxHp * 0.5f), 0, save.maxHp);
                    break;
                case CARD.Subscribe:
                    save.life += card.Value;
                    break;
                case CARD.Thief:
                    // Thief raises one random card below max level by one and names it in the
                    // notice; if no such card exists, the plain notice stays.
                    var targets = save.haveCards.Where(c => !c.isMaxLevel).ToArray();
                    if (targets.Length > 0)
                    {
                        var target = targets[Random.Range(0, targets.Length)];
                        ChangeLevel(target, target.level + 1);
                        notice = $"{target.name} Lv.{target.level}!";
                    }
                    break;
                case CARD.Drops:
                    foreach (var haveCard in save.haveCards.Where(c => !c.isMaxLevel))
                        ChangeLevel(haveCard, haveCard.level + 1);
                    break;
            }
        }

        // After the notice, a Gomem card skips ++picked by short-circuit; with pickCount 2, the
        // second counted pick ends the selection.
        SystemPopup.Instance.Show(notice);

        // 고멤무스메(다시 뽑기)는 선택 횟수에 들지 않는다.
        if (card.id == CARD.Gomem || ++picked < pickCount)
            DrawCards();
        else
            EndSelect();
    }

    /// <summary>
    /// 소지 카드 레벨 변경. 페리도트그린은 늘어난 수치만큼 최대 체력(과 체력)도 오른다.
    /// </summary>
    private void ChangeLevel(HaveCard haveCard, int level)
    {
        if (haveCard.id == CARD.Bmw)
        {
            // Max HP and HP both grow by the change in the Bmw value, where level 0 counts as 0;
            // if level 1 is worth, say, 10, a new card adds 10.
            int addHp = BmwValue(level) - BmwValue(haveCard.level);
            save.maxHp += addHp;
            save.hp += addHp;
        }
        // Set last, because the line above must read the old level.
        haveCard.level = level;
    }

    private int BmwValue(int level) => level > 0 ? BundlePackage.resourceBundle.GetCard(CARD.Bmw, level).Value : 0;
    #endregion

    private void EndSelect()
    {
        isEnd = true;
        BundlePackage.storyBundle.Save();

        // ResultManager가 매번 새로 등록하므로 호출 후 비운다.
        var onEnd = onEndSelect;
        // Cleared before the call, so a listener that registers a new callback keeps it.
        onEndSelect = null;
        onEnd?.Invoke();

        Windows.CloseWindow(gameObject);
        // Unloads only this scene, leaving the scene that opened it loaded.
        SceneManager.UnloadSceneAsync(SCENE_NAME);
    }
}
