/*
 * Holds sprites, voice clips, colors and mode art assigned in the inspector, and builds two card
 * catalogs in memory: a story list that yields leveled copies and weighted three-card draws, and
 * an equipment list whose entries are handed out as stored. Lookups by name scan their arrays in
 * order and return null on a miss. Getters keyed by an enum index their arrays directly, so those
 * arrays must follow enum order. Init must run before any card getter, because InitCard replaces
 * both lists and takes each card's sprite from cardSprites. The draw reads the current save
 * through BundlePackage to filter and level its candidates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResourceBundle : ScriptableObject
{
    /// <summary>
    /// Holds four sprites for one mode, covering the normal and plus variants in their off and on
    /// states. GetModeSprite returns one of these per MODE value.
    /// </summary>
    [System.Serializable]
    public class ModeSprite
    {
        public Sprite normalOff;
        public Sprite normalOn;
        public Sprite plusOff;
        public Sprite plusOn;
    }

    #region SO 받아오는 변수들
    [Header("Sprite")]
    [SerializeField] private Sprite[] backgrounds;
    [SerializeField] private Sprite[] characters;
    [SerializeField] private Sprite[] cardSprites;
    [SerializeField] private Sprite[] cardFrames;
    [SerializeField] private ModeSprite[] modeSprites;

    [Header("Audio")]
    [SerializeField] private AudioClip[] voices;

    [Header("Card")]
    [SerializeField] private Color[] cardTypeColors;
    [SerializeField] private List<Card> storyCardList;
    [SerializeField] private List<Card> equipCardList;
    #endregion

    #region Getter 함수들

    /// <summary>
    /// Returns the first background whose asset name equals name, or null when none matches. A null
    /// or empty name falls back to a fixed default name rather than returning null.
    /// </summary>
    public Sprite GetBackground(string name)
    {
        if(string.IsNullOrEmpty(name))
            name = "b00";

        for(int i = 0; i < backgrounds.Length; ++i)
        {
            if(backgrounds[i].name == name)
                return backgrounds[i];
        }
        return null;
    }

    public Sprite GetMemberSprite(string name)
    {
        if(string.IsNullOrEmpty(name))
            return null;

        for(int i = 0; i < characters.Length; ++i)
        {
            if(characters[i].name == name)
                return characters[i];
        }

        return null;
    }

    /// <summary>
    /// Lower-cases the enum name and strips every "2" before comparing, so CARD.TrueEye2 looks up
    /// "trueeye" and shares the sprite of CARD.TrueEye. The comparison is exact, so sprite asset
    /// names must be all lower case.
    /// </summary>
    public Sprite GetCardSprite(CARD id)
    {
        var name = id.ToString().ToLower();

        if(string.IsNullOrEmpty(name))
            return null;

        for(int i = 0; i < cardSprites.Length; ++i)
        {
            if(cardSprites[i].name == name.Replace("2", string.Empty))
                return cardSprites[i];
        }

        return null;
    }

    public AudioClip GetVoice(string name)
    {
        if(string.IsNullOrEmpty(name))
            return null;

        for(int i = 0; i < voices.Length; ++i)
        {
            if(voices[i].name == name)
                return voices[i];
        }
        return null;
    }

    /// <summary>
    /// Both getters index by the enum's integer value, so cardFrames and cardTypeColors need one
    /// entry per CARD_TYPE in enum order, or the access throws.
    /// </summary>
    public Sprite GetCardFrame(CARD_TYPE cardType) => cardFrames[(int)cardType];
    public Color GetCardTypeColor(CARD_TYPE cardType) => cardTypeColors[(int)cardType];
    #endregion

    #region 카드 인스턴스 만드는 함수들

    public void Init()
    {
        InitCard();
    }

    /// <summary>
    /// Rebuilds both lists from scratch on each call and discards whatever was serialized into
    /// them. Story list order matters, because GetCardGacha walks the candidates in this order.
    /// Equipment cards pass the base story id to GetCardSprite, so each one shares the artwork of
    /// its story counterpart.
    /// </summary>
    private void InitCard()
    {
        storyCardList = new List<Card>();

        storyCardList.Add(new Card(CARD.Break, CARD_TYPE.Passive1, GetCardSprite(CARD.Break), true, 0.7f,
        "깨부", "게임 오버 시\n<color=#39F1F0>{0}%</color>의 확률로\n개같이 부활\n<size=90%>(체력 100% 회복)</size>", new int[] { 15, 20, 30 }));

        storyCardList.Add(new Card(CARD.Tree, CARD_TYPE.Passive1, GetCardSprite(CARD.Tree), true, 0.9f,
        "참나무", "매 게임마다\n피격 시 데미지를\n5초간 막아주는 나무를\n<color=#39F1F0>{0}</color>개 소지 한다", new int[] { 1, 2, 3 }));

        storyCardList.Add(new Card(CARD.Noobpro, CARD_TYPE.Passive1, GetCardSprite(CARD.Noobpro), true, 0.8f,
        "눕프로해커", "MISS 판정 시\n<color=#39F1F0>{0}%</color> 확률로\n레게노가 된다.", new int[] { 10, 20, 30 }));

        storyCardList.Add(new Card(CARD.TrueEye, CARD_TYPE.Passive1, GetCardSprite(CARD.TrueEye), true, 0.7f,
        "객관안", "모든 노트의 판정 범위가\n<color=#39F1F0>{0}%</color> 증가한다.", new int[] { 10, 20, 30 }));

        storyCardList.Add(new Card(CARD.FalseEye, CARD_TYPE.Debuff, GetCardSprite(CARD.FalseEye), true, 0.2f,
        "서른안", "모든 노트의 판정 범위가\n<color=#F93763>{0}%</color> 감소한다.", new int[] { 10, 20, 30 }));

        storyCardList.Add(new Card(CARD.Penchi, CARD_TYPE.Passive1, GetCardSprite(CARD.Penchi), true, 0.5f,
        "팬치", "스테이지 클리어 시\n체력을 <color=#39F1F0>{0}%</color> 회복한다.", new int[] { 20, 30, 40 }));

        storyCardList.Add(new Card(CARD.Snail, CARD_TYPE.Passive1, GetCardSprite(CARD.Snail), true, 1.2f,
        "깜찍이", "100콤보당\n<color=#39F1F0>{0}%</color>의 체력을 회복한다.", new int[] { 3, 5, 10 }));

        storyCardList.Add(new Card(CARD.Tool, CARD_TYPE.Passive1, GetCardSprite(CARD.Tool), true, 0.9f,
        "치즐도구", "받는 데미지가\n영구적으로 <color=#39F1F0>{0}</color> 감소한다.", new int[] { 1, 2, 3 }));

        storyCardList.Add(new Card(CARD.Bmw, CARD_TYPE.Passive1, GetCardSprite(CARD.Bmw), true, 1f,
        "페리도트그린", "최대 체력이\n추가로 <color=#39F1F0>{0}</color> 증가한다.", new int[] { 15, 20, 25 }));

        storyCardList.Add(new Card(CARD.Wakcho, CARD_TYPE.Item, GetCardSprite(CARD.Wakcho), true, 0.5f,
        "?쓰지마세요 그럼", "다음 이세돌이\n<color=#F93763>방해 효과</color>를\n사용하지 못하게 한다.\n<size=90%>(자동 사용)</size>", new int[] { }));

        storyCardList.Add(new Card(CARD.Water, CARD_TYPE.Item, GetCardSprite(CARD.Water), false, 1f,
        "산펠레그리노", "최대 체력의\n<color=#39F1F0>50%</color>를 회복한다.", new int[] { }));

        storyCardList.Add(new Card(CARD.Gomem, CARD_TYPE.Item, GetCardSprite(CARD.Gomem), false, 0.6f,
        "고멤무스메", "보상 카드 목록을\n다시 뽑는다.", new int[] { }));

        storyCardList.Add(new Card(CARD.Subscribe, CARD_TYPE.Item, GetCardSprite(CARD.Subscribe), false, 0.5f,
        "구독", "목숨을 <color=#39F1F0>1</color>개\n추가로 획득 한다.", new int[] { 1 }));

        storyCardList.Add(new Card(CARD.Pop, CARD_TYPE.Nothing, GetCardSprite(CARD.Pop), false, 0.3f,
        "튀어오르기", "아무일도 일어나지 않는다.", new int[] { }));

        storyCardList.Add(new Card(CARD.Thief, CARD_TYPE.Item, GetCardSprite(CARD.Thief), false, 0.6f,
        "돚거", "무작위 소지 카드의\n레벨을 <color=#39F1F0>1</color> 올린다.", new int[] { }));

        storyCardList.Add(new Card(CARD.Drops, CARD_TYPE.Item, GetCardSprite(CARD.Drops), false, 0.4f,
        "!드롭스", "모든 소지 카드의\n레벨을 <color=#39F1F0>1</color> 올린다.", new int[] { }));
        
        equipCardList = new List<Card>();

        equipCardList.Add(new Card(CARD.Noobpro2, CARD_TYPE.Equip, GetCardSprite(CARD.Noobpro), true, 0f,
        "눕프로해커J", "MISS 판정 시\n<color=#39F1F0>{0}%</color> 확률로\n레게노가 된다.", new int[] { 10, 0 }));
        
        equipCardList.Add(new Card(CARD.Snail2, CARD_TYPE.Equip, GetCardSprite(CARD.Snail), true, 0f,
        "깜찍이J", "노트를 150개 타격 시\n체력을 <color=#39F1F0>{0}%</color> 회복한다.", new int[] { 5, 0 }));
        
        equipCardList.Add(new Card(CARD.Tree2, CARD_TYPE.Equip, GetCardSprite(CARD.Tree), true, 0f,
        "참나무J", "피격 시 데미지를\n5초간 막아주는 나무를\n<color=#39F1F0>{0}</color>개 소지 한다", new int[] { 1, 0 }));
        
        equipCardList.Add(new Card(CARD.TrueEye2, CARD_TYPE.Equip, GetCardSprite(CARD.TrueEye), true, 0f,
        "객관안J", "모든 노트의 판정 범위가\n<color=#39F1F0>{0}%</color> 증가한다.", new int[] { 20, 0 }));
        
        equipCardList.Add(new Card(CARD.Bmw2, CARD_TYPE.Equip, GetCardSprite(CARD.Bmw), true, 0f,
        "페리도트그린J", "최대 체력이\n추가로 <color=#39F1F0>{0}%</color> 증가한다.", new int[] { 20, 0 }));
        
        equipCardList.Add(new Card(CARD.Tool2, CARD_TYPE.Equip, GetCardSprite(CARD.Tool), true, 0f,
        "치즐도구J", "받는 데미지가\n<color=#39F1F0>{0}%</color> 감소한다.", new int[] { 15, 0 }));
        
        equipCardList.Add(new Card(CARD.Break2, CARD_TYPE.Equip, GetCardSprite(CARD.Break), true, 0f,
        "깨부J", "게임 오버 시\n<color=#39F1F0>{0}%</color>의 확률로\n개같이 부활\n<size=90%>(체력 100% 회복)</size>", new int[] { 20, 0 }));

        equipCardList.Add(new Card(CARD.Wakcho2, CARD_TYPE.Equip, GetCardSprite(CARD.Wakcho), true, 0f,
        "?죽지마세요 그럼", "체력이 {0}이하가 되어도\n<color=#F93763>게임오버</color> 되지 않는다.", new int[2] { 0, 0 }));
    }
    /// <summary>
    /// Builds a new array on each call from the equipment list's own entries. Unlike GetCard, it
    /// makes no GetCopy call.
    /// </summary>
    public Card[] GetNormalCard()
    {
        return equipCardList.ToArray();
    }

    /// <summary>
    /// Copies the first story card with a matching id and applies level − 1 LevelUp calls. Level 1
    /// returns the base copy, level 3 applies two calls, and a level of 0 or less also returns the
    /// base copy. First throws InvalidOperationException when the id is not in the story list.
    /// </summary>
    public Card GetCard(CARD id, int level)
    {
        var card = storyCardList.Where(c => c.id == id).First().GetCopy();

        for(int i = 1; i < level; ++i)
        {
            card.LevelUp();
        }

        return card;
    }

    /// <summary>
    /// Returns the stored equipment entry without calling GetCopy. First throws
    /// InvalidOperationException when the id is absent. GetEquipCard(CARD) below does the same
    /// lookup.
    /// </summary>
    public Card GetCardEquip(CARD id)
    {
        return equipCardList.Where(c => c.id == id).First();
    }

    /// <summary>
    /// Draws up to three distinct story cards, weighted by each card's weight, after filtering the
    /// catalog and leveling each card against the current save.
    /// </summary>
    public Card[] GetCardGacha()
    {
        var saveData = BundlePackage.storyBundle.save;

        // The query is deferred, so it re-scans haveCards on every Contains call in the loop
        // below. Cards the player already owns at max level are left out of the pool.
        IEnumerable<CARD> maxEquipedCards = saveData.haveCards.Where(c => c.isMaxLevel).Select(c => c.id);
        List<Card> dictionaryCards = new List<Card>();

        // 딕셔너리 카드 등록
        for(int i = 0; i < storyCardList.Count; ++i)
        {
            if(!maxEquipedCards.Contains(storyCardList[i].id))
            {
                var card = storyCardList[i].GetCopy();

                // 레벨 업 해서 대입
                IEnumerable<HaveCard> hc = saveData.haveCards.Where(c => c.id == card.id);

                // A saved level of k applies k LevelUp calls to the fresh copy. Cards the player
                // does not own stay at base level.
                if(hc.Count() > 0) 
                { 
                    var haveCard = hc.First();

                    for (int k = 0; k < haveCard.level; k++)
                        card.LevelUp();
                }

                // 와쵸 조건
                if(card.id == CARD.Wakcho && BundlePackage.storyBundle.IsExistCard(CARD.Wakcho))
                    continue;

                // 싼펠! 조건
                if(card.id == CARD.Water && saveData.hp >= saveData.maxHp)
                    continue;

                // 와!쵸! 조건
                if(card.id == CARD.Wakcho && saveData.storyLevel == 9)
                    continue;

                // A card reaches this line only after the exclusions above. Wakcho is dropped when
                // the story bundle already holds it or at story level 9, and Water is dropped when
                // hp is at or above maxHp.
                dictionaryCards.Add(card);
            }
        }

        // 가챠 로직
        Card[] gachaResult = new Card[3];

        for(int i = 0; i < 3; ++i)
        {
            // Rolls a point between zero and the total weight of the remaining candidates.
            // Example: weights 0.7, 0.9 and 0.8 total 2.4. A Random.value of 0.5 gives 1.2, and
            // the running sums 0.7 then 1.6 pick the second card.
            var sum = dictionaryCards.Select(q => q.weight).Sum() * Random.value;
            var cumulative = 0f;

            for(int j = 0; j < dictionaryCards.Count; ++j)
            {
                cumulative += dictionaryCards[j].weight;
                if(sum <= cumulative)
                {
                    gachaResult[i] = dictionaryCards[j];
                    // Removing the pick shrinks the pool for the next roll, so the three results
                    // never repeat. If fewer than three candidates exist, the later slots keep
                    // their default null.
                    dictionaryCards.RemoveAt(j);
                    break;
                }
            }
        }

        return gachaResult;
    }
    #endregion

    #region 모드
    /// <summary>
    /// Indexes modeSprites by the MODE integer value, so the array must follow enum order.
    /// </summary>
    public ModeSprite GetModeSprite(MODE mode) => modeSprites[(int)mode];
    #endregion

    #region 카드 장착
    /// <summary>
    /// Gives index-based access to the list built by InitCard. The id overload does the same lookup
    /// as GetCardEquip.
    /// </summary>
    public Card GetEquipCard(int index) => equipCardList[index];
    public Card GetEquipCard(CARD id) => equipCardList.Where(c => c.id == id).First();
    #endregion
}
