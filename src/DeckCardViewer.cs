//
// Clase de gestion de la visualisation de la pile de cartes.
//

using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Keeps the deck as a list of card objects whose last element is the top card, and drives how they
/// are shown, dealt, opened and shuffled. Cards come in through AddCard (parented to this object,
/// placed face down with an optional tween), and leave through DealCard or RemoveCard. OpenCard
/// flips the top card in place, and GetOpenCard reports it only once that flip has finished.
/// ShuffleDeckCard swaps cards at random, repeats until CheckShuffleOk accepts the order, and in
/// debug builds may then rearrange cards for a chosen hand. The order can be copied out and
/// restored as card indices, either through a binary stream (WriteSendData/ReadSendData) or a
/// string (CreateDeckCardData/SetDeckCardData).
/// </summary>
public class DeckCardViewer : MonoBehaviour {

    /// <summary>
    /// Number of random swaps done in each pass of the private ShuffleDeckCard overload.
    /// </summary>
    private const int SHUFFLE_CNT = 64;
    /// <summary>
    /// For each player, four orderings of the same eight offsets, counted down from the top card
    /// (position cards.Count - 1 - offset). MY uses offsets 4-7 and 16-19, and ENEMY uses 8-11 and
    /// 20-23. SetPlayerHandsCard picks one ordering at random to decide where the wanted cards go.
    /// </summary>
    private Dictionary<GameController.PlayerType, List<List<int>>> PLAYER_HANS_INDEX = new Dictionary <GameController.PlayerType, List<List<int>>> {
        {GameController.PlayerType.MY , new List<List<int>> {
            new List<int> () { 4, 6, 7, 16, 5, 17, 18, 19 },
            new List<int> () { 16, 5, 18, 6, 19, 7, 17, 4 },
            new List<int> () { 16, 7, 4, 17, 5, 18, 19, 6 },
            new List<int> () { 6, 16, 4, 19, 18, 17, 5, 7 },
        }},
        {GameController.PlayerType.ENEMY , new List<List<int>> {
            new List<int> () { 8, 10, 11, 20, 9, 21, 22, 23 },
            new List<int> () { 20, 9, 22, 10, 23, 11, 21, 8 },
            new List<int> () { 20, 11, 8, 21, 9, 22, 23, 10 },
            new List<int> () { 10, 20, 8, 23, 22, 21, 9, 11 },
        }},
    };

    /// <summary>
    /// Selects which arrangement ShuffleDeckCard applies after a successful shuffle in debug
    /// builds. NONE matches no case in that switch, so the shuffled order is left as it is.
    /// </summary>
    public enum DebugSetHandsCardState {
        NONE,

        KOU_5,  //光5
        INO_SHIKA_CHO_3,  //猪鹿蝶3
        SAKAZUKI_1,  //盃1
        AKA_AO_TAN_6,  //赤青短6
        AKA_TAN_3,  //赤短3
        AO_TAN_3, //青短3
        CHECK_FIRST_WINNING_SUCCESS, //役無し勝利（機械の配られた手役かつプレイヤーの場札が上がりじゃない）
    }
    /// <summary>
    /// Static, so it is shared by every instance. It is read only inside ShuffleDeckCard and only
    /// when Debug.isDebugBuild is true.
    /// </summary>
    public static DebugSetHandsCardState debugHandsCardState;

    /// <summary>
    /// Player whose offsets from PLAYER_HANS_INDEX receive the debug cards.
    /// CHECK_FIRST_WINNING_SUCCESS ignores it.
    /// </summary>
    public static GameController.PlayerType debugTargetPlayer;

    /// <summary>
    /// Index 0 is the bottom of the deck. The last element is the top, which DealCard, OpenCard and
    /// GetOpenCard all use.
    /// </summary>
    public List<CardObject> cards {
        get;
        private set;
    }

    /// <summary>
    /// Set true by ShuffleDeckCard and SetDeckCardData. Cleared by Init and ClearShuffleFlg, and
    /// copied across by WriteSendData/ReadSendData.
    /// </summary>
    public bool shuffleFlg{
        get;
        private set;
    }

    // コンポーネント初期化処理
    void Awake() {
        // The list must exist before Init, because Init clears it instead of creating it.
        cards = new List<CardObject>();
        Init();
    }

    //初期化
    public void Init() {
        cards.Clear();
        shuffleFlg = false;
    }

    /// <summary>
    /// Stream layout is an Int32 count, one Int32 cardIndex per card from bottom to top, then the
    /// Boolean flag. ReadSendData reads in exactly this order.
    /// </summary>
    public void WriteSendData(System.IO.BinaryWriter w)
    {
        w.Write(cards.Count);
        foreach(CardObject card in cards)
        {
            w.Write(card.cardIndex);
        }
        w.Write(shuffleFlg);
    }

    /// <summary>
    /// Rebuilds the deck from the WriteSendData layout. An index with no matching CardObject is
    /// logged and skipped, yet its Int32 is still consumed, so the later reads stay aligned. In
    /// that case cards.Count ends up smaller than the count that was read.
    /// </summary>
    public void ReadSendData(System.IO.BinaryReader r)
    {
        // This string is only added to, and only output, in debug builds.
        var debStr = string.Empty;

        cards.Clear();
        var count = r.ReadInt32();
        if(Debug.isDebugBuild)
        {
            debStr += "cnt:" + count;
        }
        for(var i = 0;i < count;i++)
        {
            var cardIndex = r.ReadInt32();
            var cardObj = CardObject.GetCardObject(cardIndex);
            if(cardObj == null)
            {
                Debug.Log("cardObj not found cardIndex:" + cardIndex);
                continue;
            }
            // Added without a tween, so each card is placed at once and no GAME_START_DEAL counter
            // is raised.
            AddCard(cardObj, false, 0.5f);
            if(Debug.isDebugBuild)
            {
                debStr += "," + cardIndex;
            }
        }
        shuffleFlg = r.ReadBoolean();
        if(Debug.isDebugBuild)
        {
            DebugProgressInfo.instance.AppendLine("ReadSendData:" + debStr, true);
        }
        // Sets each card's layer from its final list position, so a card lower in the deck gets a
        // lower value than the cards above it.
        for(var i = 0;i < cards.Count;i++)
        {
            cards[i].ChangeSpLayer(i);
        }

    }

    public void ClearShuffleFlg()
    {
        shuffleFlg = false;
    }

    /// <summary>
    /// Puts cardObj on top of the deck. The viewer itself is moved back to
    /// Constants.DECK_VIEWER_POS on every call. The card goes to deck state, is not darkened and
    /// cannot be hit, then reaches local zero at the small scale, either at once or by tween.
    /// </summary>
    public void AddCard(CardObject cardObj, bool tweenFlg = true, float duration = 0.5f, float delay = 0f) {
        transform.localPosition = Constants.DECK_VIEWER_POS;
        cardObj.transform.parent = transform;
        cardObj.ChangeState (CardObject.CardState.CARD_STATE_DECK);
        cardObj.ChangeDark (false);
        cardObj.SetHitEnable (false);
        cards.Add (cardObj);
        Vector3 scale = Vector3.one * CardObject.CARD_SCALES [CardObject.CardScaleType.SCALE_S];
        if (tweenFlg) {
            // Raised here and lowered in OnFinish, so GAME_START_DEAL counts deal tweens that are
            // still running.
            CounterEventManager.instance.AddCounter (CounterEventManager.CounterEventType.GAME_START_DEAL);
            MyTween tween = MyTween.Add (cardObj.gameObject, duration, delay, MyTween.Loop.ONCE);
            tween.Move (Vector3.zero, null);
            tween.Scale (scale, null);
            tween.Rotate (0f);
            tween.OnFinish += delegate {
                cardObj.ChangeReverse (true);
                // cards.Count is read when the tween finishes, not when the card was added. If
                // three cards are added with tweens before any of them finishes, all three get 3.
                cardObj.ChangeSpLayer("DeckCards", cards.Count);
                CounterEventManager.instance.SubCounter (CounterEventManager.CounterEventType.GAME_START_DEAL);
            };
        } else {
            cardObj.transform.localPosition = Vector3.zero;
            cardObj.transform.localScale = scale;
            cardObj.transform.localEulerAngles = Vector3.zero;
            cardObj.ChangeReverse (true);
            cardObj.ChangeSpLayer("DeckCards", cards.Count);
        }
    }

    /// <summary>
    /// Only takes the card out of the list. Its parent, state and transform are left unchanged.
    /// </summary>
    public void RemoveCard(CardObject cardObj) {
        cards.Remove (cardObj); 
    }

    //カードを配る
    public CardObject DealCard() {
        if (cards.Count - 1 < 0) {
            return null;
        }
        CardObject cardObj = cards [cards.Count - 1];
        cards.Remove (cardObj);
        return cardObj;
    }

    //カードを開く
    public  CardObject OpenCard() {
        if (cards.Count - 1 < 0) {
            return null;
        }
        CardObject cardObj = cards [cards.Count - 1];
        cardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);
        Vector3 scale = Vector3.one * CardObject.CARD_SCALES [CardObject.CardScaleType.SCALE_L];
        MyTween tween = MyTween.Add (cardObj.gameObject, 0.05f, 0f, MyTween.Loop.ONCE);
        // First half of the flip: a 0.05 s squash to x 1, y 1.1 times the large scale and z 0.
        // ChangeReverse(false) then runs at that midpoint.
        tween.Scale (new Vector3 (1f, scale.y * 1.1f, 0f), null);
        tween.OnFinish += delegate {
            cardObj.ChangeReverse(false);
             // Reuses the captured variable for the second 0.05 s tween, which settles at the
             // large scale.
             tween = MyTween.Add (cardObj.gameObject, 0.05f, 0f, MyTween.Loop.ONCE);
            tween.Scale (scale, null);
            tween.OnFinish += delegate {
                // Only now does the card become hittable and report DECK_OPEN, and only now is
                // GAME_END_OPEN_DECK marked as allowed.
                cardObj.ChangeState(CardObject.CardState.CARD_STATE_DECK_OPEN);
                cardObj.SetHitEnable(true);
                CounterEventManager.instance.SetCan(CounterEventManager.CounterEventType.GAME_END_OPEN_DECK);
            };
        };

        return cardObj;
    }

    /// <summary>
    /// Returns the top card only once OpenCard has finished with it. An empty deck, an unopened top
    /// card, or one still flipping all give null.
    /// </summary>
    public CardObject GetOpenCard() {
        if (cards.Count - 1 < 0) {
            return null;
        }
        CardObject cardObj = cards [cards.Count - 1];
        if(cardObj.cardState != CardObject.CardState.CARD_STATE_DECK_OPEN){
            return null;
        }
        return cardObj;
    }

    /// <summary>
    /// Passes the temporary hit flag on to every card still in the deck.
    /// </summary>
    public void SetTmpHitDisable(bool setFlg) {
        foreach (CardObject cardObj in cards) {
            cardObj.SetTmpHitDisable(setFlg);
        }
    }

    /// <summary>
    /// Decks of 0 or 1 cards are left untouched, and shuffleFlg stays false for them. If the caller
    /// passes a seeded Random, the same starting order always gives the same result. Without one,
    /// the seed is taken from DateTime.Now.Ticks.
    /// </summary>
    public void ShuffleDeckCard(System.Random random = null) {
        if (cards.Count <= 1) {
            return;
        }
        if(random == null){
            random = new System.Random ((int)DateTime.Now.Ticks);
        }
        // With 48 cards, centerIndex is 24. Each of the three rounds then shuffles positions 0-23,
        // then 24-47, then all 48, at 64 swaps per pass, which is 576 swaps in total.
        int centerIndex = cards.Count / 2;
        for (var i = 0; i < 3;i++) {
            ShuffleDeckCard(random, 0, centerIndex, SHUFFLE_CNT);
            ShuffleDeckCard(random, centerIndex, cards.Count, SHUFFLE_CNT);
            ShuffleDeckCard(random, 0, cards.Count, SHUFFLE_CNT);
        }

        if(!CheckShuffleOk()){
            // Shuffles the already mixed list again with the same Random and checks again. There
            // is no limit on how many times this can repeat.
            ShuffleDeckCard(random);
        } else {
            if (Debug.isDebugBuild) {
                // A debug arrangement is applied after the order has passed CheckShuffleOk, and
                // the result is not checked again.
                switch (debugHandsCardState) {
                    case DebugSetHandsCardState.KOU_5:
                        SetPlayerHandsCardKou(random, debugTargetPlayer);
                        break;
                    case DebugSetHandsCardState.SAKAZUKI_1:
                        SetPlayerHandsCardSakazuki(random, debugTargetPlayer);
                        break;
                    case DebugSetHandsCardState.INO_SHIKA_CHO_3:
                        SetPlayerHandsCardInoShikaChou(random, debugTargetPlayer);
                        break;
                    case DebugSetHandsCardState.AKA_AO_TAN_6:
                        SetPlayerHandsCardAkaAotan(random, debugTargetPlayer);
                        break;
                    case DebugSetHandsCardState.AKA_TAN_3:
                        SetPlayerHandsCardAkatan(random, debugTargetPlayer);
                        break;
                    case DebugSetHandsCardState.CHECK_FIRST_WINNING_SUCCESS:
                        SetCheckFirstWinningSuccess();
                        break;
                }
            }
            // Layers are set from list position only on the accepted pass, after any debug
            // rearrangement, including the new list built by SetCheckFirstWinningSuccess.
            for (var i = 0; i < cards.Count; i++) {
                cards [i].ChangeSpLayer (i);
            }
        }
        shuffleFlg = true;
    }

    /// <summary>
    /// Performs num swaps of two random positions in [min, max). When r equals q the swap changes
    /// nothing.
    /// </summary>
    private void ShuffleDeckCard(System.Random random, int min, int max, int num) {
        for (var i = 0; i < num; i++) {
            int r, q;
            // Indices are drawn from [min, max - 1], so with min 0 and max 48 a swap can touch
            // positions 0 to 47.
            r = min + random.Next(max - min);
            q =  min + random.Next(max - min);
            CardObject buf = cards[r];
            cards[r] = cards[q];
            cards[q] = buf;
        }

    }

    /// <summary>
    /// Counts months over the cards at offsets 8-11 and 20-23 from the top, which are the same
    /// offsets as ENEMY's entries in PLAYER_HANS_INDEX. It rejects the order if any month appears
    /// there 4 times. With 48 cards the loops visit indices 39 down to 36, then 27 down to 24. The
    /// deck needs at least 24 cards, or the indices go negative.
    /// </summary>
    private bool CheckShuffleOk() {
        var monthCountDict = new Dictionary<CardObject.Month, int>();
        foreach (CardObject.Month month in Enum.GetValues(typeof(CardObject.Month))) {
            monthCountDict.Add(month, 0);
        }

        for(var i = cards.Count-1-8; i > cards.Count-1-8 - 4; i--) {
            monthCountDict[cards[i].cardInfo.month]++;
        }
        for (var i = cards.Count-1-8-12; i > cards.Count-1-8 - 4 - 12; i--) {
            monthCountDict[cards[i].cardInfo.month]++;
        }
        foreach (CardObject.Month month in Enum.GetValues(typeof(CardObject.Month))) {
            if (monthCountDict[month] == 4) {
                return false;
            }

        }
        return true;
    }

    /// <summary>
    /// Moves up to targetNum cards that match checkFunc into the positions of one randomly chosen
    /// PLAYER_HANS_INDEX ordering. targetNum is capped at 8, the length of an ordering. Matches are
    /// collected from the bottom up, so fewer than targetNum are used if the deck holds fewer.
    /// </summary>
    private void SetPlayerHandsCard(System.Random random, GameController.PlayerType playerType, int targetNum,  Func<CardObject, bool> checkFunc) {
        if (targetNum > 8) {
            targetNum = 8;
        }
        var targetCardIndexList = new List<int>();
        var count = 0;
        for (var i = 0; i < cards.Count; i++) {
            var card = cards[i];
            if (checkFunc.Invoke(card)) {
                targetCardIndexList.Add(i);
                count++;
            }

            if (count >= targetNum) {
                break;
            }
        }

        // Random.Next upper bound is exclusive, so any pattern in the list for each player can be
        // chosen.
        var handIndex = new List<int>(PLAYER_HANS_INDEX[playerType][random.Next(0, PLAYER_HANS_INDEX[playerType].Count)]);
        
        //すでに存在するカードの位置と被るときはそのままにする
        var newHandIndex = new List<int>();
        // A matching card that already sits on one of the chosen positions stays put, and both
        // that card and that position are dropped. Each drop removes one item from each list, so
        // there are never more target cards than free positions, and handIndex[i] below stays in
        // range.
        foreach(var index in handIndex) {
            var setIndex = cards.Count - 1 - index;
            if (!targetCardIndexList.Contains(setIndex)) {
                newHandIndex.Add(index);
            } else {
                targetCardIndexList.Remove(setIndex);
            }
        }
        handIndex = newHandIndex;

        // Swaps the i-th remaining match with the i-th remaining position, in the order of the
        // chosen ordering. For example, a match at index 2 and a first remaining offset of 4 swap
        // cards[2] with cards[43] in a 48-card deck.
        for (var i = 0; i < targetCardIndexList.Count; i++) {
            var index1 = targetCardIndexList[i];
            var index2 = cards.Count - 1 - handIndex[i];
            CardObject  buf = cards[index1];
            cards[index1] = cards[index2];
            cards[index2] = buf;
        }

    }

    private void SetPlayerHandsCardKou(System.Random random, GameController.PlayerType playerType, int targetNum = 5) {
        SetPlayerHandsCard(random, playerType, targetNum, (CardObject card) => {
            return CardObject.IsKou(card);
        });
    }

    private void SetPlayerHandsCardSakazuki(System.Random random, GameController.PlayerType playerType, int targetNum = 1) {
        SetPlayerHandsCard(random, playerType, targetNum, (CardObject card) => {
            return CardObject.IsSakazuki(card);
        });
    }

    /// <summary>
    /// Any card that passes one of the three tests counts, so the 3 cards found are the first 3
    /// matches from the bottom, whichever tests they pass.
    /// </summary>
    private void SetPlayerHandsCardInoShikaChou(System.Random random, GameController.PlayerType playerType, int targetNum = 3) {
        SetPlayerHandsCard(random, playerType, targetNum, (CardObject card) => {
            return CardObject.IsInoshishi(card) || CardObject.IsShika(card) || CardObject.IsChou(card);
        });
    }

    private void SetPlayerHandsCardAkaAotan(System.Random random, GameController.PlayerType playerType, int targetNum = 6) {
        SetPlayerHandsCard(random, playerType, targetNum, (CardObject card) => {
            return CardObject.IsAkaTan(card) || CardObject.IsAoTan(card);
        });
    }
    private void SetPlayerHandsCardAkatan(System.Random random, GameController.PlayerType playerType, int targetNum = 3) {
        SetPlayerHandsCard(random, playerType, targetNum, (CardObject card) => {
            return CardObject.IsAkaTan(card);
        });
    }

    private void SetPlayerHandsCardAotan(System.Random random, GameController.PlayerType playerType, int targetNum = 3) {
        SetPlayerHandsCard(random, playerType, targetNum, (CardObject card) => {
            return CardObject.IsAoTan(card);
        });
    }


    /// <summary>
    /// Replaces the whole list with a fixed order built from the cards returned by GetCardObject,
    /// so the shuffle result and debugTargetPlayer play no part. Cards outside the four groups come
    /// first, in Month then MonthIndex order, followed by the single card in decembers.
    /// </summary>
    private void SetCheckFirstWinningSuccess() {
        var septembers = new List<CardObject>();
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._8,CardObject.MonthIndex._1)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._8,CardObject.MonthIndex._2)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._8,CardObject.MonthIndex._3)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._1,CardObject.MonthIndex._1)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._3,CardObject.MonthIndex._1)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._11,CardObject.MonthIndex._1)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._12,CardObject.MonthIndex._1)));
        septembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._12,CardObject.MonthIndex._2)));

        var others = new List<CardObject>();
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._1,CardObject.MonthIndex._3)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._1,CardObject.MonthIndex._4)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._2,CardObject.MonthIndex._1)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._2,CardObject.MonthIndex._2)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._3,CardObject.MonthIndex._3)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._3,CardObject.MonthIndex._4)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._4,CardObject.MonthIndex._1)));
        others.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._4,CardObject.MonthIndex._2)));


        var januarys = new List<CardObject>();
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._9,CardObject.MonthIndex._1)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._9,CardObject.MonthIndex._2)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._9,CardObject.MonthIndex._3)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._8,CardObject.MonthIndex._4)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._1,CardObject.MonthIndex._2)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._3,CardObject.MonthIndex._2)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._11,CardObject.MonthIndex._2)));
        januarys.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._12,CardObject.MonthIndex._3)));

        var decembers = new List<CardObject>();
        decembers.Add(CardObject.GetCardObject(CardObject.CalcCardIndex(CardObject.Month._9,CardObject.MonthIndex._4)));

        var newCards = new List<CardObject>();

        //残りのカードを列挙していく
        foreach (CardObject.Month month in Enum.GetValues(typeof(CardObject.Month))) {
            foreach (CardObject.MonthIndex monthIndex in Enum.GetValues(typeof(CardObject.MonthIndex))) {
                var card = CardObject.GetCardObject(CardObject.CalcCardIndex(month, monthIndex));
                if (septembers.Contains(card) || others.Contains(card) || januarys.Contains(card) || decembers.Contains(card)) {
                    continue;
                }
                newCards.Add(card);
            }
        }

        //順番に配置していく
        foreach (CardObject card in decembers) {
            newCards.Add(card);
        }
        // Appends blocks of four in the order januarys, septembers, others, twice. In a 48-card
        // deck this puts septembers at offsets 4-7 and 16-19 (MY's), januarys at 8-11 and 20-23
        // (ENEMY's), and others at 0-3 and 12-15, with others[7] as the top card.
        for (var i = 0; i < 2; i++) {
            for (var j = 0; j < 3; j++) {
                for (var k = 0; k < 4; k++) {
                    var index = i * 4 + k;
                    switch (j) {
                        case 0:
                            newCards.Add(januarys[index]);
                            break;
                        case 1:
                            newCards.Add(septembers[index]);
                            break;
                        case 2:
                            newCards.Add(others[index]);
                            break;
                    }
                }
            }
        }

        cards = newCards;
    }
    /// <summary>
    /// Encodes the count and the card indices from bottom to top through Util.Serialize. Unlike
    /// WriteSendData, shuffleFlg is not included. SetDeckCardData reads this format back.
    /// </summary>
    public string CreateDeckCardData() {
        var debStr = string.Empty;
        return Util.Serialize(w => {
            w.Write(cards.Count);
            if (Debug.isDebugBuild) {
                debStr += "cnt:" + cards.Count;
            }
            foreach (var card in cards) {
                w.Write(card.cardIndex);
                if (Debug.isDebugBuild) {
                    debStr += "," + card.cardIndex;
                }
            }
            if(Debug.isDebugBuild) {
                DebugProgressInfo.instance.AppendLine("CreateDeckCardData:" + debStr, true);
            }
        });
    }

    /// <summary>
    /// Rebuilds the deck from a CreateDeckCardData string, skipping indices with no matching card
    /// in the same way as ReadSendData. Layers come only from AddCard's running count. shuffleFlg
    /// is set true even when no card was read.
    /// </summary>
    public void SetDeckCardData(string deckCardDataList) {
        var debStr = string.Empty;
        cards.Clear();
        Util.Desirialize(deckCardDataList, r => {
            var count = r.ReadInt32();
            if(Debug.isDebugBuild) {
                debStr += "cnt:" + count;
            }
            for(var i = 0; i < count; i++) {
                var cardIndex = r.ReadInt32();
                if(Debug.isDebugBuild) {
                    debStr += "," + cardIndex;
                }
                var cardObj = CardObject.GetCardObject(cardIndex);
                if (cardObj == null) {
                    Debug.Log("cardObj not found cardIndex:" + cardIndex);
                    continue;
                }
                AddCard(cardObj, false, 0.5f);
            }
            if (Debug.isDebugBuild) {
                DebugProgressInfo.instance.AppendLine("SetDeckCardData:" + debStr, true);
            }
        });
        shuffleFlg = true;
    }

    /// <summary>
    /// Moves the card back to the deck's local origin over 0.4 s. The tween is returned so the
    /// caller can attach its own OnFinish.
    /// </summary>
    public MyTween ResetPosition(CardObject cardObj) {
        MyTween tween = MyTween.Add (cardObj.gameObject, 0.4f, 0f, MyTween.Loop.ONCE);
        tween.Move (Vector3.zero, null);
        return tween;
    }

    /// <summary>
    /// Creates the viewer under parentObj. The new object's default local position, rotation and
    /// scale are saved and then written back after parenting, because assigning transform.parent
    /// keeps the world position and would change the local values. The active state is set before
    /// AddComponent, so an inactive viewer does not run Awake until it is activated, and cards
    /// stays null until then.
    /// </summary>
    public static DeckCardViewer CreateObject(GameObject parentObj, bool activeFlg = true) {
        GameObject obj = new GameObject("DeckCardViewer");
        Vector3 localPos = obj.transform.localPosition;
        Quaternion localRot = obj.transform.localRotation;
        Vector3 localScale = obj.transform.localScale;
        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = localPos;
        obj.transform.localRotation = localRot;
        obj.transform.localScale = localScale;
        obj.gameObject.SetActive(activeFlg);
        return obj.AddComponent<DeckCardViewer>();
    }
}
