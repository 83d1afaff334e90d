/*
 * Lays out the table cards over twelve slot markers in two rows of six, plus five spare markers in
 * a third row, and animates cards from a hand or the deck onto a same-month table card or onto a
 * free marker. Each FieldEmptyData pairs one marker with the card lying on it, and the marker's
 * EMPTY_ON/EMPTY_OFF state tracks the same occupancy. fieldCards, fieldGetCards and
 * dicMonthGroupCardData are kept alongside those pairs, and fieldDepthCnt hands out sorting
 * depths. Init must run after Awake has built the collections and before any card is added. The
 * TakeOut methods chain tweens through OnFinish callbacks that end by moving cards into
 * fieldGetCards and raising counter events. WriteSendData and ReadSendData carry slot occupancy,
 * month groups and the lowered flag in one fixed binary order.
 */
using System.Collections.Generic;
using UnityEngine;

// 場札Viewer クラス
public class FieldCardViewer : MonoBehaviour
{
    /// <summary>
    /// One table slot: fieldEmptyCard is the marker object, created once and then only re-stated.
    /// fieldCard is the card lying on it, or null while the slot is free. AddFieldCard sets the
    /// pair together with the marker's state, and RemoveFieldCard and Init clear it together with
    /// that state, so the two stay in agreement.
    /// </summary>
    public class FieldEmptyData
    {
        /// <summary>
        /// A new slot always starts free; the marker can only be replaced from inside this class or
        /// a subclass.
        /// </summary>
        public FieldEmptyData(CardObject fieldEmptyCard) { this.fieldEmptyCard = fieldEmptyCard; this.fieldCard = null; }

        // 空札
        public CardObject fieldEmptyCard { get; protected set; }
        // 場札データ
        public CardObject fieldCard { get; set; }
    }

    /// <summary>
    /// Settings for one take-out animation, built in TakeOutCardTween and handed through each
    /// OnFinish step of the tween chain. Those steps read it, and the swipe step scales and then
    /// zeroes swipeVec in place, so one instance must not be shared between two animations.
    /// </summary>
    private class TakeOutTweenData
    {
        // 移動カード
        public CardObject cardObj;
        // 移動先カード
        public CardObject targetCard;
        // 移動カードの状態
        public CardObject.CardState cardState;
        // 移動先の状態
        public CardObject.CardState targetCardState;
        // 最終的なレイヤーの深度
        public int tweenEndDepth;
        // 最終的なレイヤーの名前
        public string tweenEndSortingLayerName = string.Empty;
        // 役出ているか
        public bool winningFlg;
        // 移動したカードのずれ
        public Vector3 offset = Vector3.zero;
        // スワイプ移動差分
        public Vector3 swipeVec = Vector3.zero;
        // カードの重なりの深さの割合
        public float pow;
        // カードの回転量
        public float angle;
    }

    // 送信用の空カードのデータ
    private const int SEND_EMPTY_CARD_INDEX = -100;
    // 空札の数
    private const int EMPTY_NUM = 12;
    // 空札の予備の数
    private const int EMPTY_SPARE_NUM = 5;
    // 場札Viewerの位置
    private static readonly Vector3 FIELD_CARD_VIEWER_POS = new Vector3(50f, 35f, 0f);
    // 月のグループのずれ
    private static readonly Vector3 MONTH_GROUP_OFFSET = new Vector3(0f, -6f, 0f);

    // CardObjectのDepth
    private int fieldDepthCnt = 0;
    // 場札Viewのダウンしているか
    private bool fieldDownFlg = false;

    // 場札
    public List<CardObject> fieldCards { get; protected set; }
    // 場札獲得中の札
    public List<CardObject> fieldGetCards { get; protected set; }
    // 場札の空札データリスト
    public List<FieldEmptyData> fieldEmptyDataList { get; protected set; }
    // 月ごとにグループ化した場札のリスト
    public Dictionary<CardObject.Month, List<CardObject>> dicMonthGroupCardData { get; protected set; }

    /// <summary>
    /// Unity runs Awake when the object first becomes active. If CreateObject was called with
    /// activeFlg false, these lists stay null until activation, and Init or Clear called before
    /// then would fail.
    /// </summary>
    private void Awake()
    {
        fieldCards = new List<CardObject>();
        fieldGetCards = new List<CardObject>();
        fieldEmptyDataList = new List<FieldEmptyData>();
        dicMonthGroupCardData = new Dictionary<CardObject.Month, List<CardObject>>();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // 位置補正
        transform.localPosition = Constants.FIELD_VIEWER_POS;

        // 深さの初期化
        fieldDepthCnt = 0;
        // 入力管理の取得
        var inputMgr = GameController.instance.gameObject.GetComponent<GameInputManager>();

        // 場札の空札
        if (fieldEmptyDataList.Count == 0)
        {
            // Width and height of one card at SCALE_S; slot spacing is exactly one card, so
            // neighbouring markers touch edge to edge.
            var baseCardScaleSize = Constants.DEFAULT_CARD_SCALE * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S];
            // 12枚分は確保する必要が有ります
            for (int i = 0; i < EMPTY_NUM; i++)
            {
                // Columns come from i % 6 and rows from i / 6, both centred on the viewer; with a
                // card width w and height h, slot 7 lands at x = 1*w - 2.5w = -1.5w and y = 1*h -
                // 0.5h = +0.5h.
                Vector3 emptyPos = Vector3.zero;
                emptyPos.x = i % 6 * baseCardScaleSize.x - baseCardScaleSize.x * 5 / 2f;
                emptyPos.y = i / 6 * baseCardScaleSize.y - baseCardScaleSize.y * 1 / 2f;
                var emptyCard = CardObject.CreateObject(gameObject);
                emptyCard.InitEmpty(CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON, "FieldEmptyCards", i, false, emptyPos, i, inputMgr);
                // Main slots can be hit at once, so a player can drop a card on them; the spare
                // markers below start with hit disabled.
                emptyCard.SetHitEnable(true);
                emptyCard.transform.localScale = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S];
                fieldEmptyDataList.Add(new FieldEmptyData(emptyCard));
            }
            // Spare markers continue the numbering, so they sit at list positions 12 to 16 and
            // every index check against EMPTY_NUM separates them from the main rows.
            var sapreEmptyIndex = EMPTY_NUM;
            for (int i = 0; i < EMPTY_SPARE_NUM; i++)
            {
                Vector3 emptyPos = Vector3.zero;
                // The five spares sit centred in a third row one card above the top main row:
                // spare 0 at x = -2w, spare 4 at x = +2w, all at y = 1.5h.
                emptyPos.x = i * baseCardScaleSize.x - baseCardScaleSize.x * (EMPTY_SPARE_NUM - 1) / 2f;
                emptyPos.y = 2 * baseCardScaleSize.y - baseCardScaleSize.y / 2f;
                var emptyCard = CardObject.CreateObject(gameObject);
                emptyCard.InitEmpty(CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON, "FieldEmptyCards", i + sapreEmptyIndex, false, emptyPos, i + sapreEmptyIndex, inputMgr);
                emptyCard.SetHitEnable(false);
                emptyCard.transform.localScale = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S];
                fieldEmptyDataList.Add(new FieldEmptyData(emptyCard));
            }
        }
        else
        {
            // On a later Init the markers already exist, so they are only reset: every slot,
            // spares included, becomes free, hit-enabled and loses its card reference. No marker
            // is recreated.
            foreach (var emptyData in fieldEmptyDataList)
            {
                // 空の場札が配置する準備を行います
                emptyData.fieldEmptyCard.ChangeState(CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON);
                emptyData.fieldEmptyCard.SetHitEnable(true);
                emptyData.fieldCard = null;
            }
        }

        // データの初期化
        Clear();
        // 場札Viewerの位置
        SetFieldPos(false, true);
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        // Only the card lists and month groups are emptied; slot pairs, fieldDepthCnt and
        // fieldDownFlg keep their values, which is why Init resets those itself before calling
        // here.
        foreach (var dicMonthGroup in dicMonthGroupCardData)
        {
            dicMonthGroup.Value.Clear();
        }
        dicMonthGroupCardData.Clear();
        fieldCards.Clear();
        fieldGetCards.Clear();
    }

    /// <summary>
    /// 送信データの書き込み
    /// </summary>
    /// <param name="w"></param>
    public void WriteSendData(System.IO.BinaryWriter w)
    {
        // Layout written: slot count, then an (index, card index) pair per slot, then group count,
        // then per group the month, card count and card indices, then the lowered flag.
        // ReadSendData reads them back in exactly this order.
        int emptyIndex = 0;

        // 空の場札
        w.Write(fieldEmptyDataList.Count);
        foreach (var emptyData in fieldEmptyDataList)
        {
            w.Write(emptyIndex++);
            // A free slot is written with SEND_EMPTY_CARD_INDEX in place of a card index.
            w.Write(null != emptyData.fieldCard ? emptyData.fieldCard.cardIndex : SEND_EMPTY_CARD_INDEX);
        }

        // 月グループ
        w.Write(dicMonthGroupCardData.Count);
        // Each group writes its own count before its indices, so the reader can consume the group
        // even when it chooses to discard it.
        foreach (var monthKey in dicMonthGroupCardData.Keys)
        {
            // 月
            w.Write((int)monthKey);
            // 件数
            w.Write(dicMonthGroupCardData[monthKey].Count);
            foreach (var monthCardObj in dicMonthGroupCardData[monthKey])
            {
                w.Write(monthCardObj.cardIndex);
            }
        }

        // 場下げを行っているか
        w.Write(fieldDownFlg);
    }

    /// <summary>
    /// 受信したデータの読み込み
    /// </summary>
    /// <param name="r"></param>
    public void ReadSendData(System.IO.BinaryReader r)
    {
        // Cards still on the field give their slots back first, so each received card goes to the
        // slot that the sender used.
        foreach (var cardObj in new List<CardObject>(fieldCards))
        {
            // The loop walks a copy because RemoveFieldCard removes from fieldCards; each call
            // also frees the card's slot and steps fieldDepthCnt back by one.
            RemoveFieldCard(cardObj);
        }
        fieldCards.Clear();
        // The count sent is the sender's full slot list, spares included, so a receiver with the
        // same seventeen slots reads one pair for each of them.
        int emptyNum = r.ReadInt32();
        for (int i = 0; i < emptyNum; i++)
        {
            var emptyIndex = r.ReadInt32();
            var cardIndex = r.ReadInt32();
            // When GetCardObject gives back null for an index, such as the free-slot marker,
            // nothing is placed and that slot stays free.
            var cardObj = CardObject.GetCardObject(cardIndex);
            if (null != cardObj)
            {
                // The int overload places without a tween. A received index of 12 or more fails
                // its range test, so such a card goes to the first slot not switched off instead.
                AddFieldCard(cardObj, emptyIndex, false);
            }
        }

        // The old group lists are dropped here and rebuilt only for months that still have a card
        // on the table.
        dicMonthGroupCardData.Clear();
        var monthKeyNum = r.ReadInt32();
        for (int i = 0; i < monthKeyNum; i++)
        {
            // 月
            var monthKey = (CardObject.Month)r.ReadInt32();
            // The group is attached only when a table card of the same month was just placed; the
            // found card itself is not used past this check.
            CardObject group = null;
            foreach (var cardObj in fieldCards)
            {
                if (cardObj.cardInfo.month != monthKey) continue;
                group = cardObj;
                break;
            }
            // あるとは限りません
            if (null == group)
            {
                // Its count and card indices are still read, so the fields after it stay in step.
                var skipNum = r.ReadInt32();
                for (int j = 0; j < skipNum; j++)
                {
                    r.ReadInt32();
                }
                continue;
            }

            dicMonthGroupCardData.Add(monthKey, new List<CardObject>());

            var monthNum = r.ReadInt32();
            for (int j = 0; j < monthNum; j++)
            {
                var cardIndex = r.ReadInt32();
                var cardObj = CardObject.GetCardObject(cardIndex);
                if (null != cardObj)
                {
                    dicMonthGroupCardData[monthKey].Add(cardObj);
                }
            }

            // The first listed group card gets the highest depth: with two cards, the first gets
            // depth 2 and the second depth 1 in FieldGroupCards.
            int layerCnt = dicMonthGroupCardData[monthKey].Count;
            Vector3 pos = MONTH_GROUP_OFFSET;
            foreach (var monthCardObj in dicMonthGroupCardData[monthKey])
            {
                monthCardObj.transform.parent = gameObject.transform;
                // Group cards are set to CARD_STATE_NONE with hit disabled, so matching and hit
                // checks see only the table card of the month.
                monthCardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);
                monthCardObj.ChangeReverse(false);
                monthCardObj.ChangeDark(false);
                monthCardObj.ChangeSpLayer("FieldGroupCards", layerCnt);
                monthCardObj.SetHitEnable(false);
                layerCnt--;
            }
        }

        // Applied without a tween; SetFieldPos does nothing when the flag already matches.
        bool downFlg = r.ReadBoolean();
        SetFieldPos(downFlg, false);
    }

    /// <summary>
    /// 場札カードの月ごとにグループ化
    /// </summary>
    public void SetMonthGtoup()
    {
        // 同じ札をグループを取得
        Dictionary<CardObject.Month, List<CardObject>> dicMonthGroup = new Dictionary<CardObject.Month, List<CardObject>>();
        // Buckets every table card by month. Only a month holding exactly three cards becomes a
        // group below: one card stays in its slot and the other two stack under it.
        foreach (var cardObj in fieldCards)
        {
            if (!dicMonthGroup.ContainsKey(cardObj.cardInfo.month))
            {
                dicMonthGroup.Add(cardObj.cardInfo.month, new List<CardObject>());
            }
            dicMonthGroup[cardObj.cardInfo.month].Add(cardObj);
        }

        foreach (var groupData in dicMonthGroup)
        {
            // 3枚以外は対象外
            if (groupData.Value.Count != 3) continue;

            // ソートしてからグループ化を行わないと分からない
            List<CardObject> updateLayerGroups = groupData.Value;
            // Sorting by monthIndex fixes which card stays. With monthIndex values 2, 0 and 1, the
            // card with 0 stays on the table and the cards with 1 and 2 become the group.
            updateLayerGroups.Sort((a, b) => { return ((int)a.cardInfo.monthIndex) - ((int)b.cardInfo.monthIndex); });
            CardObject firstGroup = updateLayerGroups[0];
            firstGroup.ChangeSpLayer("FieldCards");
            // The staying card is removed from the local bucket only; it keeps its slot and its
            // place in fieldCards.
            updateLayerGroups.Remove(firstGroup);

            // Dictionary.Add throws when the month already has an entry, so this relies on any
            // earlier group of that month having been taken or cleared.
            dicMonthGroupCardData.Add(groupData.Key, new List<CardObject>());

            // Depths count down from the group size, so of two grouped cards the first drawn sits
            // above the second.
            var depthCount = updateLayerGroups.Count;
            foreach (var groupCard in updateLayerGroups)
            {
                // Grouped cards give up their slots, which frees those markers and lowers
                // fieldDepthCnt once per card.
                RemoveFieldCard(groupCard);
                groupCard.ChangeState(CardObject.CardState.CARD_STATE_NONE);
                groupCard.ChangeSpLayer("FieldGroupCards", depthCount);
                dicMonthGroupCardData[groupData.Key].Add(groupCard);
                depthCount--;
            }

            // Animates the staying card, and with it the new group, to the staying card's slot.
            ResetPosition(firstGroup);
        }
    }

    /// <summary>
    /// 一時的に当たり判定をなくします
    /// </summary>
    /// <param name="setFlg"></param>
    public void SetTmpHitDisable(bool setFlg)
    {
        // Passes the flag to every card the viewer holds: table cards, taken cards, every slot
        // marker and every grouped card, so one call covers the whole table.
        foreach (var cardObj in fieldCards)
        {
            cardObj.SetTmpHitDisable(setFlg);
        }
        foreach (var cardObj in fieldGetCards)
        {
            cardObj.SetTmpHitDisable(setFlg);

        }
        foreach (var cardObj in fieldEmptyDataList)
        {
            cardObj.fieldEmptyCard.SetTmpHitDisable(setFlg);
        }
        foreach (var cardList in dicMonthGroupCardData.Values)
        {
            foreach (var monthCardObj in cardList)
            {
                monthCardObj.SetTmpHitDisable(setFlg);
            }
        }
    }

    #region アクセス用

    /// <summary>
    /// 指定のカードを場に追加
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetEmptyCard"></param>
    /// <param name="moveFlg"></param>
    /// <returns></returns>
    public bool AddFieldCard(CardObject cardObj, CardObject targetEmptyCard = null, bool moveFlg = true)
    {
        // Turns a marker object into a slot index by identity, or with no marker picks the
        // lowest-index free slot. A marker not found leaves -1, and the int overload then falls
        // back to GetFieldEmptyData.
        int emptyIndex = -1;
        if (null != targetEmptyCard)
        {
            for (int i = 0; i < fieldEmptyDataList.Count; ++i)
            {
                if (fieldEmptyDataList[i].fieldEmptyCard == targetEmptyCard)
                {
                    emptyIndex = i;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < fieldEmptyDataList.Count; ++i)
            {
                if (fieldEmptyDataList[i].fieldEmptyCard.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON)
                {
                    emptyIndex = i;
                    break;
                }
            }
        }
        // All public and private add paths end in the int overload, which does the placing.
        return AddFieldCard(cardObj, emptyIndex, moveFlg);
    }

    /// <summary>
    /// 指定のカードを場に追加
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetEmptyCard"></param>
    /// <param name="moveFlg"></param>
    /// <returns></returns>
    public bool AddFieldCard(CardObject cardObj, int targetIndex = -1, bool tweenMoveFlg = true)
    {
        // The card is reparented, turned face up, undimmed, given the next depth and made hittable
        // before any slot is sought. A false return therefore still leaves these changes and a
        // raised fieldDepthCnt.
        cardObj.transform.parent = gameObject.transform;
        cardObj.ChangeState(CardObject.CardState.CARD_STATE_FIELD);
        cardObj.ChangeReverse(false);
        cardObj.ChangeDark(false);
        cardObj.ChangeSpLayer("FieldCards", fieldDepthCnt++);
        cardObj.SetHitEnable(true);

        // 空札の取得
        FieldEmptyData emptyFieldData = null;
        // A direct index is honoured only for a free main slot 0 to 11; a spare index, a taken
        // slot or -1 falls through to the first slot not switched off.
        if (0 <= targetIndex && EMPTY_NUM > targetIndex && CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON == fieldEmptyDataList[targetIndex].fieldEmptyCard.cardState)
        {
            // 指定の場所に空のカードが有るときはそこに入る
            emptyFieldData = fieldEmptyDataList[targetIndex];
        }
        else
        {
            emptyFieldData = GetFieldEmptyData();
        }
        if (null == emptyFieldData)
        {
            return false;
        }
        // Placing into a spare slot lowers the viewer by half a card so the third row shows.
        if (EMPTY_NUM <= fieldEmptyDataList.IndexOf(emptyFieldData))
        {
            // 場札スペースの使用
            SetFieldPos(true, true);
        }

        // カードの位置に移動
        if (tweenMoveFlg)
        {
            // The card glides over 0.5 s to the marker's position and scale; without the tween it
            // stays where it is and ResetPosition can move it later.
            MyTween tween = MyTween.Add(cardObj.gameObject, 0.5f, 0f);
            tween.Move(emptyFieldData.fieldEmptyCard.transform.localPosition);
            tween.Scale(emptyFieldData.fieldEmptyCard.transform.localScale);
        }
        // カードを登録
        fieldCards.Add(cardObj);

        // 場の空札
        emptyFieldData.fieldEmptyCard.ChangeState(CardObject.CardState.CARD_STATE_FIELD_EMPTY_OFF);
        // Marking the marker EMPTY_OFF and hit-disabled is what keeps the later free-slot searches
        // from choosing this slot again.
        emptyFieldData.fieldEmptyCard.SetHitEnable(false);
        emptyFieldData.fieldCard = cardObj;
        return true;
    }

    /// <summary>
    /// 指定のカードを場から外す
    /// </summary>
    /// <param name="cardObj"></param>
    /// <returns></returns>
    public bool RemoveFieldCard(CardObject cardObj)
    {
        // The card leaves fieldCards even when it held no slot, for example a taken card already
        // out of the list.
        bool removeFlg = false;

        fieldCards.Remove(cardObj);
        foreach (var emptyData in fieldEmptyDataList)
        {
            if (emptyData.fieldCard != cardObj)
            {
                continue;
            }
            emptyData.fieldCard = null;
            emptyData.fieldEmptyCard.ChangeState(CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON);
            emptyData.fieldEmptyCard.SetHitEnable(true);
            removeFlg = true;
            break;
        }

        // Depth is only returned when a slot was actually freed, which balances the increment made
        // when the card was added through AddFieldCard.
        if (removeFlg)
        {
            // 深度ひとつ分もどしておきます
            fieldDepthCnt--;
        }

        return removeFlg;
    }


    /// <summary>
    /// 場の獲得カードをクリア
    /// </summary>
    public void ClearGetFieldCard()
    {
        // Frees the slot of each taken card. Cards without a slot, such as grouped cards, only
        // leave the list.
        foreach (var fieldGetCard in fieldGetCards)
        {
            RemoveFieldCard(fieldGetCard);
        }
        fieldGetCards.Clear();
    }

    /// <summary>
    /// 場札カードの位置をインデックスの昇順で整理
    /// </summary>
    public void ResetPosition()
    {
        // Every placed card gets 0.4 s and a delay growing 0.05 s per card in slot order: cards in
        // slots 0, 3 and 12 start at 0, 0.05 and 0.1 s.
        int fieldCnt = 0;
        foreach (var fieldEmptyData in fieldEmptyDataList)
        {
            if (null == fieldEmptyData.fieldCard)
            {
                continue;
            }

            ResetPosition(fieldEmptyData, 0.4f, 0.05f * fieldCnt);
            fieldCnt++;
        }
    }

    /// <summary>
    /// 場札カードの位置を再設定
    /// </summary>
    public void ResetPosition(float duration, float delay)
    {
        // Same as the staggered version, but every card uses the one delay given, so they all move
        // together.
        foreach (var fieldEmptyData in fieldEmptyDataList)
        {
            if (null == fieldEmptyData.fieldCard)
            {
                continue;
            }

            ResetPosition(fieldEmptyData, duration, delay);
        }
    }

    /// <summary>
    /// 指定の場札カードの移動を開始
    /// </summary>
    /// <param name="cardObj"></param>
    public void ResetPosition(CardObject cardObj, float duration = 0.4f, float delay = 0f)
    {
        // Does nothing when the card holds no slot, such as a grouped or taken card.
        foreach (var fieldEmptyData in fieldEmptyDataList)
        {
            if (cardObj != fieldEmptyData.fieldCard)
            {
                continue;
            }

            ResetPosition(fieldEmptyData, duration, delay);
        }
    }

    /// <summary>
    /// 場札カードが限界の場合に予備領域の場札を前倒しに移動
    /// </summary>
    public void ArrangePreparation()
    {
        // Indexes positions 12 to 16 directly, so all seventeen slots must exist, which Init
        // guarantees.
        List<FieldEmptyData> sparefieldEmptyDataList = new List<FieldEmptyData>();

        // 予備領域の場札リストを生成
        for (int i = EMPTY_NUM; i < EMPTY_NUM + EMPTY_SPARE_NUM; i++)
        {
            if (null != fieldEmptyDataList[i].fieldCard)
            {
                sparefieldEmptyDataList.Add(fieldEmptyDataList[i]);
            }
        }

        // 予備領域に場札がない場合は終了
        if (sparefieldEmptyDataList.Count == 0)
        {
            // With no card in the spares the viewer goes back to its normal position.
            SetFieldPos(false, true);
            return;
        }

        // 場者あげ場札カウントを作成
        bool downFlg = false;
        // Main slots are judged free by a null fieldCard rather than by marker state.
        List<FieldEmptyData> emptyFieldEmptyDataList = new List<FieldEmptyData>();
        for (int i = 0; i < EMPTY_NUM; i++)
        {
            if (null == fieldEmptyDataList[i].fieldCard)
            {
                emptyFieldEmptyDataList.Add(fieldEmptyDataList[i]);
            }
        }

        // 空カードを順に埋めて行く
        foreach (var emptyFieldData in emptyFieldEmptyDataList)
        {
            // Moves the first spare card into the next free main slot; removing before adding
            // frees its spare marker and keeps fieldDepthCnt balanced, and the int overload tweens
            // it over.
            var spareFieldData = sparefieldEmptyDataList[0];
            var fieldCard = spareFieldData.fieldCard;
            RemoveFieldCard(fieldCard);
            AddFieldCard(fieldCard, fieldEmptyDataList.IndexOf(emptyFieldData));
            // RemoveFieldCard just made the spare marker hittable again; spares stay unhittable
            // here.
            spareFieldData.fieldEmptyCard.SetHitEnable(false);
            sparefieldEmptyDataList.Remove(spareFieldData);
            // With two spare cards and three free main slots, both move and the viewer returns to
            // normal. With three spare cards and one free slot, one moves and the viewer stays
            // lowered.
            if (sparefieldEmptyDataList.Count == 0)
            {
                downFlg = true;
                break;
            }
        }

        // 場さげ状態でないとエフェクトがずれる
        if (downFlg)
        {
            // 場をさげる
            SetFieldPos(false, true);
        }
    }

    /// <summary>
    /// 手札と同じ絵柄の場札を有効化
    /// </summary>
    /// <param name="cardObj"></param>
    public int SetActiveMatchingFieldCard(CardObject cardObj)
    {
        // Only cards in CARD_STATE_FIELD are tested, so cards mid-animation or grouped are left
        // alone. A same-month card becomes hittable and bright, any other becomes unhittable and
        // dark.
        int matchingCount = 0;
        foreach (var fieldCardObj in fieldCards)
        {
            if (CardObject.CardState.CARD_STATE_FIELD != fieldCardObj.cardState)
            {
                continue;
            }

            bool matchingFlg = fieldCardObj.EqualMonth(cardObj); ;
            fieldCardObj.SetHitEnable(matchingFlg);
            fieldCardObj.ChangeDark(!matchingFlg);

            // Group cards share the brightness of their month's table card but keep hit disabled.
            if (dicMonthGroupCardData.ContainsKey(fieldCardObj.cardInfo.month))
            {
                foreach (var fieldGroupCardObj in dicMonthGroupCardData[fieldCardObj.cardInfo.month])
                {
                    fieldGroupCardObj.ChangeDark(!matchingFlg);
                }
            }

            if (matchingFlg)
            {
                matchingCount++;
            }
        }

        // Free markers take hits only when no table card matches, so while any match exists, a
        // card can't be dropped on an empty slot.
        bool isHitValue = matchingCount == 0;
        foreach (var emptyData in fieldEmptyDataList)
        {
            if (CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON != emptyData.fieldEmptyCard.cardState) continue;

            emptyData.fieldEmptyCard.SetHitEnable(isHitValue);
        }
        return matchingCount;
    }

    /// <summary>
    /// 場札の絵柄の有効化をクリア
    /// </summary>
    public void ClearMatchingFieldCard()
    {
        // Restores every CARD_STATE_FIELD card and its group to bright and hittable; marker hit
        // states set by SetActiveMatchingFieldCard are not touched.
        foreach (var fieldCardObj in fieldCards)
        {
            if (CardObject.CardState.CARD_STATE_FIELD != fieldCardObj.cardState) continue;

            fieldCardObj.SetHitEnable(true);
            fieldCardObj.ChangeDark(false);

            if (dicMonthGroupCardData.ContainsKey(fieldCardObj.cardInfo.month))
            {
                foreach (var fieldGroupCardObj in dicMonthGroupCardData[fieldCardObj.cardInfo.month])
                {
                    fieldGroupCardObj.ChangeDark(false);
                }
            }
        }
    }

    /// <summary>
    /// 場札の当たり判定を変更
    /// </summary>
    /// <param name="enable"></param>
    public void ChangeHitEnableAll(bool enable)
    {
        // Covers all table cards whatever their state and every marker, occupied or spare
        // included.
        ChangeHitEnableFieldCard(enable);
        ChangeHitEnableFieldEmpty(enable);
    }

    #endregion

    #region 取得用

    /// <summary>
    /// 合致する場札のリストを取得
    /// </summary>
    /// <param name="cardObj"></param>
    /// <returns></returns>
    public List<CardObject> GetMatchingFieldCardList(CardObject cardObj)
    {
        // Skips cards not in CARD_STATE_FIELD, so a card already chosen as a take-out target, set
        // to NONE, is no longer returned.
        List<CardObject> matchingFieldCardList = new List<CardObject>();

        foreach (var fieldCardObj in fieldCards)
        {
            if (CardObject.CardState.CARD_STATE_FIELD != fieldCardObj.cardState)
            {
                continue;
            }
            if (!fieldCardObj.EqualMonth(cardObj))
            {
                continue;
            }
            matchingFieldCardList.Add(fieldCardObj);
        }
        return matchingFieldCardList;
    }

    /// <summary>
    /// 手札と同じ絵柄の場札が有るか
    /// </summary>
    /// <param name="cardObj"></param>
    /// <returns></returns>
    public bool isMatchingFieldCard(CardObject cardObj)
    {
        // Same test as GetMatchingFieldCardList, returning on the first match.
        foreach (var fieldCardObj in fieldCards)
        {
            if (CardObject.CardState.CARD_STATE_FIELD != fieldCardObj.cardState)
            {
                continue;
            }
            if (!fieldCardObj.EqualMonth(cardObj))
            {
                continue;
            }
            return true;
        }
        return false;
    }
    #endregion

    #region 手札やデッキ札を場に移動

    /// <summary>
    /// 手札を場の札の上に移動
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="takeOutType"></param>
    public bool TakeOutHandCard2Field(CardObject cardObj, CardObject targetCard, GameController.TakeOutType takeOutType, bool winningFlg = false)
    {
        // A refused request is only logged in debug builds; the caller learns of it from the false
        // result.
        if (cardObj.cardState != CardObject.CardState.CARD_STATE_HAND_SELECT
            && cardObj.cardState != CardObject.CardState.CARD_STATE_SELF_HAND
            && cardObj.cardState != CardObject.CardState.CARD_STATE_ENEMY_HAND
            && targetCard.cardState != CardObject.CardState.CARD_STATE_FIELD)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine(string.Format("TakeOutHandCard2Field error cardState:{0} targetCard:{1}", cardObj.cardState, targetCard.cardState));
            }
            return false;
        }

        // 移動時の共通処理
        SetStateTakeOut2CardField(cardObj, targetCard);
        // アニメ開始
        TakeOutCardTween(cardObj, targetCard, CardObject.CardState.CARD_STATE_SELF_HAND, takeOutType, CardObject.CardState.CARD_STATE_FIELD, fieldDepthCnt++, "GetTmpCards", winningFlg);
        // The source state is always passed as CARD_STATE_SELF_HAND, even for an enemy hand card;
        // that value later picks which counter event fires at the end of the animation.
        return true;
    }

    /// <summary>
    /// 手札をスワイプで場の札上に移動
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="swipeVec"></param>
    /// <param name="winningFlg"></param>
    /// <returns></returns>
    public bool TakeOutSwipeHandCard2Field(CardObject cardObj, CardObject targetCard, Vector3 swipeVec, bool winningFlg = false)
    {
        if (cardObj.cardState != CardObject.CardState.CARD_STATE_HAND_SELECT
            && targetCard.cardState != CardObject.CardState.CARD_STATE_FIELD)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine(string.Format("TakeOutSwipeHandCard2Field error cardState:{0} targetCard:{1}", cardObj.cardState, targetCard.cardState));
            }
            return false;
        }

        // 移動時の共通処理
        SetStateTakeOut2CardField(cardObj, targetCard);
        // アニメ開始
        var tweenData = new TakeOutTweenData();
        // Only the swipe vector is preset; TakeOutCardTween fills in the rest of this object.
        tweenData.swipeVec = swipeVec;
        TakeOutCardTween(cardObj, targetCard, CardObject.CardState.CARD_STATE_SELF_HAND, GameController.TakeOutType.TAKEOUT_TYPE_SWIPE, CardObject.CardState.CARD_STATE_FIELD, 
            fieldDepthCnt++, "GetTmpCards", winningFlg, tweenData);
        return true;
    }

    /// <summary>
    /// 山札から場の札の上に移動
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="takeOutType"></param>
    public bool TakeOutDeckCard2Field(CardObject cardObj, CardObject targetCard, GameController.TakeOutType takeOutType, bool winningFlg = false)
    {
        // Passing CARD_STATE_DECK_OPEN as the source makes the end step raise the deck-side
        // counter events.
        if (cardObj.cardState != CardObject.CardState.CARD_STATE_DECK_OPEN
            && targetCard.cardState != CardObject.CardState.CARD_STATE_FIELD)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine(string.Format("TakeOutDeckCard2Field error cardState:{0} targetCard:{1}", cardObj.cardState, targetCard.cardState));
            }
            return false;

        }

        // 移動時の共通処理
        SetStateTakeOut2CardField(cardObj, targetCard);
        // アニメ開始
        TakeOutCardTween(cardObj, targetCard, CardObject.CardState.CARD_STATE_DECK_OPEN, takeOutType, CardObject.CardState.CARD_STATE_FIELD, fieldDepthCnt++, "GetTmpCards", winningFlg);
        return true;
    }

    /// <summary>
    /// 手札を場の空カードの上に移動
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="takeOutType"></param>
    public bool TakeOutHandCard2FieldEmpty(CardObject cardObj, CardObject targetCard, GameController.TakeOutType takeOutType)
    {
        if (cardObj.cardState != CardObject.CardState.CARD_STATE_HAND_SELECT
            && cardObj.cardState != CardObject.CardState.CARD_STATE_SELF_HAND
            && cardObj.cardState != CardObject.CardState.CARD_STATE_ENEMY_HAND)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("TakeOutHandCard2FieldEmpty error cardState:" + cardObj.cardState);
            }
            return false;
        }
        FieldEmptyData emptyData = null;
        emptyData = GetFieldEmptyData(targetCard);
        // The target must be a known marker that is still free; any other target is refused
        // without changing the card.
        if (null == emptyData || CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON != emptyData.fieldEmptyCard.cardState)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("TakeOutHandCard2FieldEmpty error emptyData:" + (null != emptyData ? emptyData.fieldEmptyCard.cardState.ToString() : "null"));
            }
            return false;
        }
        // A strict test, so the viewer is lowered here only for spare positions 13 to 16; for a
        // spare slot AddFieldCard also checks for itself whether to lower.
        if (EMPTY_NUM < fieldEmptyDataList.IndexOf(emptyData))
        {
            // 場の下げ上げを行います
            SetFieldPos(true, true);
        }
        // The slot is claimed now, before the tween, so no other card can take it during the
        // animation. For a spare marker the int overload may pick a different free slot.
        AddFieldCard(cardObj, emptyData, false);
        // CARD_STATE_NONE keeps the card out of matching until the strike step sets it back to
        // CARD_STATE_FIELD.
        cardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);
        // fieldDepthCnt is raised a second time here, after AddFieldCard already used one depth.
        TakeOutCardTween(cardObj, emptyData.fieldEmptyCard, CardObject.CardState.CARD_STATE_SELF_HAND, takeOutType, CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON, fieldDepthCnt++, "FieldCards");
        return true;
    }

    /// <summary>
    /// 手札をスワイプして場の空カードの上に移動
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="swipeVec"></param>
    public bool TakeOutSwipeHandCard2FieldEmpty(CardObject cardObj, CardObject targetCard, Vector3 swipeVec)
    {
        if (cardObj.cardState != CardObject.CardState.CARD_STATE_HAND_SELECT)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("TakeOutSwipeHandCard2FieldEmpty error cardState:" + cardObj.cardState);
            }
            return false;
        }
        FieldEmptyData emptyData = null;
        emptyData = GetFieldEmptyData(targetCard);
        // Same free-marker check as the non-swipe version; only the preset swipe vector and the
        // forced swipe type differ.
        if (null == emptyData || CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON != emptyData.fieldEmptyCard.cardState)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("TakeOutSwipeHandCard2FieldEmpty error emptyData:" + (null != emptyData ? emptyData.fieldEmptyCard.cardState.ToString() : "null"));
            }
            return false;
        }
        if (EMPTY_NUM < fieldEmptyDataList.IndexOf(emptyData))
        {
            // 場の下げ上げを行います
            SetFieldPos(true, true);
        }
        AddFieldCard(cardObj, emptyData, false);
        cardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);
        var tweenData = new TakeOutTweenData();

        tweenData.swipeVec = swipeVec;
        TakeOutCardTween(cardObj, emptyData.fieldEmptyCard, CardObject.CardState.CARD_STATE_SELF_HAND, GameController.TakeOutType.TAKEOUT_TYPE_SWIPE, 
            CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON, fieldDepthCnt++, "FieldCards", false, tweenData);
        return true;
    }

    /// <summary>
    /// 山札から場の空カードの上に移動
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="takeOutType"></param>
    public bool TakeOutDeckCard2FieldEmpty(CardObject cardObj, CardObject targetCard, GameController.TakeOutType takeOutType)
    {
        if (cardObj.cardState != CardObject.CardState.CARD_STATE_DECK_OPEN)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("TakeOutDeckCard2FieldEmpty error cardState:" + cardObj.cardState);
            }
            return false;
        }
        FieldEmptyData emptyData = null;
        emptyData = GetFieldEmptyData(targetCard);
        if (null == emptyData || CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON != emptyData.fieldEmptyCard.cardState)
        {
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("TakeOutDeckCard2FieldEmpty error emptyData:" + (null != emptyData ? emptyData.fieldEmptyCard.cardState.ToString() : "null"));
            }
            return false;
        }
        // Same spare-row check as the hand version, then the same claim-then-animate order.
        if (EMPTY_NUM < fieldEmptyDataList.IndexOf(emptyData))
        {
            // 場の下げ上げを行います
            SetFieldPos(true, true);
        }
        AddFieldCard(cardObj, emptyData, false);
        cardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);

        TakeOutCardTween(cardObj, emptyData.fieldEmptyCard, CardObject.CardState.CARD_STATE_DECK_OPEN, takeOutType, CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON, fieldDepthCnt++, "FieldCards");
        return true;
    }
    #endregion
    #region 場札を戻す

    /// <summary>
    /// 場札を通常状態の大きさに戻す
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="tweenFlg"></param>
    public MyTween SetFieldCardStateNormal(CardObject cardObj, bool tweenFlg = true, float duration = 0.4f, float delay = 0f)
    {
        MyTween tween = null;
        // When tweenFlg is true the returned tween is the scale tween from NormalScale, which
        // callers may add moves to; otherwise the layer is set at once and the result comes
        // straight from NormalScale.
        tween = cardObj.NormalScale(tweenFlg, duration, delay);
        if (tweenFlg)
        {
            // 移動終了イベント
            tween.OnFinish += () =>
            {
                cardObj.ChangeSpLayer("FieldCards");
            };
        }
        else
        {
            cardObj.ChangeSpLayer("FieldCards");
        }
        return tween;
    }

    /// <summary>
    /// 指定の札からリセットを行う
    /// </summary>
    /// <param name="fieldEmptyData"></param>
    /// <param name="duration"></param>
    /// <param name="delay"></param>
    private void ResetPosition(FieldEmptyData emptyData, float duration, float delay)
    {
        // A free slot has nothing to move.
        if (null == emptyData.fieldCard)
        {
            // 最後の移動が終わってるものは移動前情報になります
            return;
        }
        // Table cards always settle at SCALE_S, the same size as the markers.
        Vector3 scaleSize = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S];
        Vector3 targetPos = emptyData.fieldEmptyCard.transform.localPosition;
        MyTween tween = null;

        // グループ化している札が居る場合は先に移動
        CardObject.Month baseMonthType = emptyData.fieldCard.cardInfo.month;
        if (dicMonthGroupCardData.ContainsKey(baseMonthType))
        {
            // 場の数にもよりますが数字が大きい場合は
            // 移動が被るのでソートを行ってから順に実行
            // 場の数よりも数字が小さい場合は動きやすくずらす
            int emptyDataIndex = fieldEmptyDataList.IndexOf(emptyData);
            // Slots 6 and up, the top row and the spares, stack the group above the card. Slots 0
            // to 5 hang the group below it.
            if (6 <= emptyDataIndex)
            {
                for (int i = 0; i < dicMonthGroupCardData[baseMonthType].Count; i++)
                {
                    var monthCardObj = dicMonthGroupCardData[baseMonthType][i];
                    tween = MyTween.Add(monthCardObj.gameObject, duration, delay);
                    // Subtracting the downward offset lifts cards: with two group cards, card 0
                    // goes 6 units above the slot, card 1 onto the slot, and the table card 12
                    // units above it.
                    tween.Move(targetPos - MONTH_GROUP_OFFSET * (dicMonthGroupCardData[baseMonthType].Count - 1 - i));
                }
                targetPos -= MONTH_GROUP_OFFSET * 2;
            }
            else
            {
                for (int i = 0; i < dicMonthGroupCardData[baseMonthType].Count; i++)
                {
                    var monthCardObj = dicMonthGroupCardData[baseMonthType][i];
                    tween = MyTween.Add(monthCardObj.gameObject, duration, delay);
                    // Below the slot instead: group card 0 sits 6 units down, card 1 12 units
                    // down, and the table card stays on the slot.
                    tween.Move(targetPos + MONTH_GROUP_OFFSET * (i + 1));
                }
            }
        }

        // カードの位置に移動
        tween = SetFieldCardStateNormal(emptyData.fieldCard, true, duration, delay);
        tween.Move(targetPos);
        tween.Scale(scaleSize);
        // The target angle is whichever whole turn is nearer: a card at 350 degrees heads for 360,
        // a card at 10 degrees for 0.
        tween.Rotate(emptyData.fieldCard.transform.localEulerAngles.z < 180f ? 0 : 360);
    }

    /// <summary>
    /// 場札のViewerの位置
    /// </summary>
    private void SetFieldPos(bool downFlg, bool tweenFlg = true)
    {
        // Repeat calls with the same flag are ignored, so no extra tween is queued and the
        // position is left as it is.
        if (fieldDownFlg == downFlg)
        {
            return;
        }

        fieldDownFlg = downFlg;
        Vector3 targetPos = FIELD_CARD_VIEWER_POS;
        if (fieldDownFlg)
        {
            // Lowered means shifted down by half a SCALE_S card height from FIELD_CARD_VIEWER_POS.
            targetPos.y -= Constants.DEFAULT_CARD_SCALE.y * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S] / 2;
        }

        // 移動させます
        if (tweenFlg)
        {
            // A 0.5 s move of the whole viewer; every child card moves with it.
            MyTween tween = MyTween.Add(gameObject, 0.5f, 0f);
            tween.Move(targetPos);
        }
        else
        {
            transform.localPosition = targetPos;
        }
    }

    /// <summary>
    /// 場札にカードを追加
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetIndex"></param>
    /// <param name="tweenMoveFlg"></param>
    /// <returns></returns>
    private bool AddFieldCard(CardObject cardObj, FieldEmptyData targetEmptyCard = null, bool tweenMoveFlg = true)
    {
        // Resolves a slot object to its list index, -1 when absent, and otherwise picks the first
        // free slot; the int overload then places the card.
        int emptyIndex = -1;
        if (null != targetEmptyCard)
        {
            emptyIndex = fieldEmptyDataList.IndexOf(targetEmptyCard);
        }
        else
        {
            for (int i = 0; i < fieldEmptyDataList.Count; ++i)
            {
                if (fieldEmptyDataList[i].fieldEmptyCard.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON)
                {
                    emptyIndex = i;
                    break;
                }
            }
        }
        return AddFieldCard(cardObj, emptyIndex, tweenMoveFlg);
    }

    /// <summary>
    /// タイポアニメ無しで場札にカードを追加
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetIndex"></param>
    /// <param name="tweenMoveFlg"></param>
    /// <returns></returns>
    private bool AddFieldCardWithNoneMove(CardObject cardObj, FieldEmptyData targetEmptyCard = null, bool tweenFlg = true)
    {
        // Resolves the slot the same way as the private AddFieldCard overload and passes tweenFlg
        // straight through as the move flag.
        int emptyIndex = -1;
        if (null != targetEmptyCard)
        {
            emptyIndex = fieldEmptyDataList.IndexOf(targetEmptyCard);
        }
        else
        {
            for (int i = 0; i < fieldEmptyDataList.Count; ++i)
            {
                if (fieldEmptyDataList[i].fieldEmptyCard.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON)
                {
                    emptyIndex = i;
                    break;
                }
            }
        }
        return AddFieldCard(cardObj, emptyIndex, tweenFlg);
    }

    /// <summary>
    /// 場の取れる位置
    /// </summary>
    /// <param name="cardObj"></param>
    /// <returns></returns>
    private FieldEmptyData GetFieldEmptyData(CardObject cardObj=null)
    {
        FieldEmptyData emptyData = null;
        // 試しにインデックス順に
        if (null == cardObj)
        {
            // Without a marker, picks the lowest-index slot whose marker is not EMPTY_OFF, so main
            // slots 0 to 11 are always tried before the spares.
            foreach (var emptyFieldData in fieldEmptyDataList)
            {
                if (CardObject.CardState.CARD_STATE_FIELD_EMPTY_OFF == emptyFieldData.fieldEmptyCard.cardState)
                {
                    continue;
                }
                emptyData = emptyFieldData;
                break;
            }
        }
        else
        {
            // With a marker, matches by object identity whatever its state; callers check the
            // state themselves.
            foreach (var emptyFieldData in fieldEmptyDataList)
            {
                if (emptyFieldData.fieldEmptyCard == cardObj)
                {
                    emptyData = emptyFieldData;
                    break;
                }
            }
        }

        return emptyData;
    }

    /// <summary>
    /// 手札やデッキから場に移動する時の状態遷移
    /// </summary>
    /// <param name="takeCardObj"></param>
    /// <param name="targetCardObj"></param>
    private void SetStateTakeOut2CardField(CardObject takeCardObj, CardObject targetCardObj)
    {
        // Readies the moving card for animation: face up, bright, under this viewer, in no game
        // state and unhittable.
        takeCardObj.ChangeReverse(false);
        takeCardObj.ChangeDark(false);
        takeCardObj.transform.parent = transform;
        takeCardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);
        takeCardObj.SetHitEnable(false);
        // The target leaves CARD_STATE_FIELD at once, so matching calls skip it while the strike
        // plays.
        targetCardObj.ChangeState(CardObject.CardState.CARD_STATE_NONE);
        targetCardObj.SetHitEnable(false);
        // The target's grouped cards are made unhittable too, so nothing in the month can be
        // picked during the animation.
        if (dicMonthGroupCardData.ContainsKey(targetCardObj.cardInfo.month))
        {
            foreach (var groupedCardObj in dicMonthGroupCardData[targetCardObj.cardInfo.month])
            {
                groupedCardObj.SetHitEnable(false);
            }
        }
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// </summary>
    /// <param name="cardObj"></param>
    /// <param name="targetCard"></param>
    /// <param name="cardState"></param>
    /// <param name="targetCardState"></param>
    /// <param name="depth"></param>
    /// <param name="winningFlg"></param>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTween(CardObject cardObj, CardObject targetCard, CardObject.CardState cardState, GameController.TakeOutType takeOutType,
                                        CardObject.CardState targetCardState, int depth, string sortingLayerName, bool winningFlg = false, TakeOutTweenData takeOutTweenData = null)
    {
        // Callers pass their own data only to preset swipeVec; every other field is overwritten
        // below.
        if (null == takeOutTweenData) takeOutTweenData = new TakeOutTweenData();

        takeOutTweenData.cardObj = cardObj;
        takeOutTweenData.targetCard = targetCard;
        takeOutTweenData.cardState = cardState;
        takeOutTweenData.targetCardState = targetCardState;
        takeOutTweenData.tweenEndDepth = depth;
        takeOutTweenData.tweenEndSortingLayerName = sortingLayerName;
        takeOutTweenData.winningFlg = winningFlg;

        // 移動カードのずれ
        takeOutTweenData.offset = targetCard.transform.localPosition - cardObj.transform.localPosition;
        // 移動カードの重なりの深さの割合
        takeOutTweenData.pow = Mathf.Sqrt(Mathf.Pow(takeOutTweenData.offset.x, 2f) + Mathf.Pow(takeOutTweenData.offset.y, 2f)) / 15f;
        // pow is the flat distance from card to target over 15, taken before offset is normalised;
        // for an offset of (30, 40) it is 50 / 15, about 3.33.
        takeOutTweenData.offset = Vector3.Normalize(takeOutTweenData.offset);
        // 移動カードの回転量
        float angle = Mathf.Atan2(takeOutTweenData.offset.x, takeOutTweenData.offset.y);
        // angle is |atan2(x, y)| in degrees minus 90, over 5: a target straight right gives 0,
        // straight up -18, straight down +18.
        if (angle < 0) angle *= -1;
        takeOutTweenData.angle = (angle * Mathf.Rad2Deg - 90) / 5;
        // 描画用のレイヤー指定
        cardObj.ChangeSpLayer("SelectCards");

        // Each type starts its own tween chain; any other type starts none and leaves the card on
        // the SelectCards layer.
        switch (takeOutType)
        {
            case GameController.TakeOutType.TAKEOUT_TYPE_SELECT:
                TakeOutCardTweenSelectScaleUpFunc(takeOutTweenData);
                break;
            case GameController.TakeOutType.TAKEOUT_TYPE_DRAG:
                TakeOutCardTweenSelectDragUpFunc(takeOutTweenData);
                break;
            case GameController.TakeOutType.TAKEOUT_TYPE_SWIPE:
                TakeOutCardTweenSwipeUpFunc(takeOutTweenData);
                break;
            case GameController.TakeOutType.TAKEOUT_TYPE_AUTO:
                TakeOutCardTweenAutoStrikeFunc(takeOutTweenData);
                break;
        }
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// 通常状態から振りかぶり移動
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenSelectScaleUpFunc(TakeOutTweenData takeOutTweenData)
    {
        float scaleLL;
        float scaleLLendTime;

        // 役が出ているか
        if (takeOutTweenData.winningFlg)
        {
            // A scoring hand grows the card to SCALE_LLL over 0.25 s; otherwise to SCALE_LL in
            // 0.025 s.
            scaleLL = CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_LLL];
            scaleLLendTime = 0.25f;
        }
        else
        {
            scaleLL = CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_LL];
            scaleLLendTime = 0.025f;
        }

        MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, scaleLLendTime, 0f);
        tween.Scale(Vector3.one * scaleLL);
        // アニメ終了
        tween.OnFinish += () =>
        {
            TakeOutCardTweenStrikeFunc(takeOutTweenData);
        };
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// ドラッグ中から振りかぶり移動
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenSelectDragUpFunc(TakeOutTweenData takeOutTweenData)
    {
        // A brief grow to SCALE_LL in 0.0125 s before the pull-back strike.
        MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, 0.0125f, 0f);
        tween.Scale(Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_LL]);
        // アニメ終了
        tween.OnFinish += () =>
        {
            TakeOutCardTweenDragStrikeFunc(takeOutTweenData);
        };
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// スワイプから振りかぶり移動
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenSwipeUpFunc(TakeOutTweenData takeOutTweenData)
    {
        const float SWIPE_MAX_LENGTH = 50f;

        // オプション分を掛けておく
        // 最小値と最大値分だけ足しておく
        if (Mathf.Pow(takeOutTweenData.swipeVec.x, 2f) + Mathf.Pow(takeOutTweenData.swipeVec.y, 2f) <= Mathf.Pow(SWIPE_MAX_LENGTH, 2f))
        {
            // Short swipes are magnified and long ones barely: a 30-unit swipe becomes 180, an
            // 80-unit swipe becomes 100.
            takeOutTweenData.swipeVec *= 6;
        }
        else
        {
            takeOutTweenData.swipeVec *= 1.25f;
        }

        // Over 0.2 s the card follows the swipe outward and grows to SCALE_LL before striking.
        MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, 0.2f, 0f);
        tween.Move(takeOutTweenData.cardObj.transform.localPosition + takeOutTweenData.swipeVec);
        tween.Scale(Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_LL]);

        // アニメ終了
        tween.OnFinish += () =>
        {
            TakeOutCardTweenStrikeFunc(takeOutTweenData);
            // swipeVec is zeroed after the strike tween is created; that tween never reads it.
            takeOutTweenData.swipeVec = Vector3.zero;
        };
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// 振りかぶった位置から移動先へ打つ
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenStrikeFunc(TakeOutTweenData takeOutTweenData)
    {
        MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, 0.3f, 0f);
        // The card stops short of the target by pow along the approach, about 3.33 units for a
        // 50-unit distance, with a back-in ease for a wind-up.
        tween.Move(takeOutTweenData.targetCard.transform.localPosition - takeOutTweenData.offset * takeOutTweenData.pow, new MyTween.Easing(MyTween.EaseBackIn));
        tween.Scale(Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S], new MyTween.Easing(MyTween.EaseExpoIn));

        // アニメ終了
        tween.OnFinish += () =>
        {
            TakeOutCardTweenStrikeMoveFunc(takeOutTweenData);
        };
    }

    /// <summary>
    /// カードを打つアニメ
    /// 自動で打つ
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenAutoStrikeFunc(TakeOutTweenData takeOutTweenData)
    {
        const float STRIKE_MOVE_END_TIME = 0.2f;

        // Auto play skips the wind-up: 0.2 s straight to the short-of-target point, shrinking
        // without an ease.
        MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, STRIKE_MOVE_END_TIME, 0f);
        tween.Move(takeOutTweenData.targetCard.transform.localPosition - takeOutTweenData.offset * takeOutTweenData.pow, new MyTween.Easing(MyTween.EaseBackIn));
        tween.Scale(Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S]);

        // アニメ終了
        tween.OnFinish += () =>
        {
            TakeOutCardTweenStrikeMoveFunc(takeOutTweenData);
        };
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// ドラッグ中からドラッグ中のままに振りかぶり移動
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenDragStrikeFunc(TakeOutTweenData takeOutTweenData)
    {
        MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, 0.075f, 0f);
        // The card moves from its own drag position away from the target by pow, rather than
        // toward it, while shrinking to SCALE_S.
        tween.Move(takeOutTweenData.cardObj.transform.localPosition - takeOutTweenData.offset * takeOutTweenData.pow, new MyTween.Easing(MyTween.EaseBackIn));
        tween.Scale(Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_S], new MyTween.Easing(MyTween.EaseExpoIn));

        // アニメ終了
        tween.OnFinish += () =>
        {
            TakeOutCardTweenStrikeMoveFunc(takeOutTweenData);
        };
    }

    /// <summary>
    /// カードを場に打つアニメ
    /// (ドラッグ中の位置または場から)打ちつけるアニメ
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenStrikeMoveFunc(TakeOutTweenData takeOutTweenData)
    {
        // 強くSEを鳴らす
        if (takeOutTweenData.winningFlg)
        {
            // 画面を揺らす
            ShakeField();
            // Every strike path ends here; a scoring hand also shakes the camera and uses the
            // strong sound.
            SoundManager.instance.PlaySe(SoundManager.SeType.TAKE_OUT_CARD_STRONG);
        }
        else
        {
            SoundManager.instance.PlaySe(SoundManager.SeType.TAKE_OUT_CARD);
        }

        // 場の札に移動する時
        if (CardObject.CardState.CARD_STATE_FIELD == takeOutTweenData.targetCardState)
        {
            // 戻すアニメを少しずらす
            const float BACK_MOVE_POW = 1.25f;
            const float BACK_MOVE_ANGLE = 1.25f;
            // On a table card the target is knocked forward by pow and tilted by angle over 0.4 s,
            // while the moving card carries on 1.25 times as far and tilts 1.25 times as much,
            // 0.01 s later.
            float backMovePow = BACK_MOVE_POW;
            float backMoveAngle = BACK_MOVE_ANGLE;
            // 移動先
            MyTween tween = MyTween.Add(takeOutTweenData.targetCard.gameObject, 0.4f, 0f);
            tween.Move(takeOutTweenData.targetCard.transform.localPosition + takeOutTweenData.offset * takeOutTweenData.pow);
            tween.Rotate(takeOutTweenData.targetCard.transform.localEulerAngles.z - takeOutTweenData.angle);

            // 移動カード
            tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, 0.4f, 0.01f);
            tween.Move(takeOutTweenData.cardObj.transform.localPosition + takeOutTweenData.offset * takeOutTweenData.pow * backMovePow);
            tween.Rotate(takeOutTweenData.cardObj.transform.localEulerAngles.z - takeOutTweenData.angle * backMoveAngle);

            // 移動先と同じ札を調べ
            // どちらもダーク状態にします
            takeOutTweenData.cardObj.ChangeDark(true);
            // Both cards and the target's group are dimmed as taken; the end step then registers
            // them in fieldGetCards.
            takeOutTweenData.targetCard.ChangeDark(true);
            if (dicMonthGroupCardData.ContainsKey(takeOutTweenData.targetCard.cardInfo.month))
            {
                foreach (var groupCard in dicMonthGroupCardData[takeOutTweenData.targetCard.cardInfo.month])
                {
                    groupCard.ChangeDark(true);
                }
            }

            // アニメ終了
            tween.OnFinish += () =>
            {
                // The end step hangs on the moving card's tween, not on the target's.
                TakeOutCardTweenChangeStateFieldFunc(takeOutTweenData);
            };
        }
        // 場の空札に移動する時
        else if (CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON == takeOutTweenData.targetCardState)
        {
            // 移動先
            MyTween tween = MyTween.Add(takeOutTweenData.cardObj.gameObject, 0.3f, 0f);
            tween.Move(takeOutTweenData.cardObj.transform.localPosition + takeOutTweenData.offset * takeOutTweenData.pow);
            tween.Rotate(takeOutTweenData.cardObj.transform.localEulerAngles.z - takeOutTweenData.angle);
            // For a free slot the card becomes hittable and CARD_STATE_FIELD at once, when the
            // tween starts, rather than when it finishes.
            takeOutTweenData.cardObj.SetHitEnable(true);
            takeOutTweenData.cardObj.ChangeState(CardObject.CardState.CARD_STATE_FIELD);

            // アニメ終了
            tween.OnFinish += () =>
            {
                TakeOutCardTweenChangeStateFieldEmptyFunc(takeOutTweenData);
            };
        }

        // 場の札にエフェクト
        const float BACK_TWEEN_POW = 1.25f;
        // Nearby cards are shoved: anything within 1.25 card heights of the moving card (2.5 for a
        // scoring hand) moves 10 units away (20) over 0.5 s.
        const float BACK_TWEEN_OFFSET = 10f;
        const float BACK_TWEEN_ANGLE = 1f;
        // 役出ているか
        float backTweenPow = takeOutTweenData.winningFlg ? BACK_TWEEN_POW * 2 : BACK_TWEEN_POW;
        float offset = takeOutTweenData.winningFlg ? BACK_TWEEN_OFFSET * 2 : BACK_TWEEN_OFFSET;
        float backTweenAngle = takeOutTweenData.winningFlg ? BACK_TWEEN_ANGLE * 2 : BACK_TWEEN_ANGLE;

        // 近くの場札を押しのける
        foreach (var fieldCardObj in fieldCards)
        {
            // 皺を寄せてしまった札は除外
            if (fieldCardObj == takeOutTweenData.targetCard || fieldCardObj == takeOutTweenData.cardObj) continue;
            // 距離を指定以下の場札のみ影響を受ける
            Vector3 powOffset = fieldCardObj.transform.localPosition - takeOutTweenData.cardObj.transform.localPosition;
            if (Mathf.Pow(powOffset.x, 2f) + Mathf.Pow(powOffset.y, 2f) > Mathf.Pow(Constants.DEFAULT_CARD_SCALE.y * backTweenPow, 2f))
            {
                continue;
            }
            // 逃げる方向の球面上から求めた範囲の角度
            Vector3 targetOffset = Vector3.Normalize(powOffset);
            float posY = Vector3.Dot(targetOffset, Vector3.left);
            // The tilt grows as a card sits more to the left: straight left gives 1 * 57.3 / 10,
            // about 5.7 degrees (11.5 for a scoring hand), straight right about -5.7, straight
            // above 0.
            float posPow = posY * backTweenAngle * Mathf.Rad2Deg / BACK_TWEEN_OFFSET;

            MyTween groupTween = MyTween.Add(fieldCardObj.gameObject, 0.5f, 0f);
            groupTween.Move(fieldCardObj.transform.localPosition + targetOffset * offset);
            groupTween.Rotate(fieldCardObj.transform.localEulerAngles.z + posPow);
        }

        // 場を獲得した場札にエフェクト
        foreach (var fieldGetCardObj in fieldGetCards)
        {
            // 距離を指定以下の場札のみ影響を受ける
            Vector3 powOffset = fieldGetCardObj.transform.localPosition - takeOutTweenData.targetCard.transform.localPosition;
            // Taken cards are measured from the target card, not from the moving card, but use the
            // same radius, push and tilt.
            if (Mathf.Pow(powOffset.x, 2f) + Mathf.Pow(powOffset.y, 2f) > Mathf.Pow(Constants.DEFAULT_CARD_SCALE.y * backTweenPow, 2f))
            {
                continue;
            }
            // 逃げる方向の球面上から求めた範囲の角度
            Vector3 targetOffset = Vector3.Normalize(powOffset);
            float posY = Vector3.Dot(targetOffset, Vector3.left);
            float posPow = posY * backTweenAngle * Mathf.Rad2Deg / BACK_TWEEN_OFFSET;

            MyTween groupTween = MyTween.Add(fieldGetCardObj.gameObject, 0.5f, 0f);
            groupTween.Move(fieldGetCardObj.transform.localPosition + targetOffset * offset);
            groupTween.Rotate(fieldGetCardObj.transform.localEulerAngles.z + posPow);
        }

        // The final layer is set as this step starts, not when its tweens end.
        takeOutTweenData.cardObj.ChangeSpLayer(takeOutTweenData.tweenEndSortingLayerName, takeOutTweenData.tweenEndDepth);
    }

    /// <summary>
    /// 状態遷移
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenChangeStateFieldFunc(TakeOutTweenData takeOutTweenData)
    {
        // 取った札として登録
        fieldGetCards.Add(takeOutTweenData.cardObj);
        // Taken cards stay in fieldCards and keep their slots until ClearGetFieldCard frees them.
        fieldGetCards.Add(takeOutTweenData.targetCard);

        // グループ化している札を取得している場合
        if (dicMonthGroupCardData.ContainsKey(takeOutTweenData.targetCard.cardInfo.month))
        {
            // Grouped cards of the month are taken with the target, and the group entry is removed
            // so its month can form a new group later.
            foreach (var groupCard in dicMonthGroupCardData[takeOutTweenData.targetCard.cardInfo.month])
            {
                fieldGetCards.Add(groupCard);
            }

            // 取った場札リストには取った札として入れたのでクリア
            dicMonthGroupCardData[takeOutTweenData.targetCard.cardInfo.month].Clear();
            dicMonthGroupCardData.Remove(takeOutTweenData.targetCard.cardInfo.month);
        }

        // 場を獲得した時は、場を獲得したことによるカウンターを設定
        if (takeOutTweenData.cardState == CardObject.CardState.CARD_STATE_SELF_HAND)
        {
            // ゲームスタート時のカウンター設定
            CounterEventManager.instance.SetCan(CounterEventManager.CounterEventType.GAME_START_OPEN_DECK);
            // A hand source raises GAME_START_OPEN_DECK; a deck source raises
            // GAME_GET_FIELD_GET_CARD and calls SubCounter on GAME_CHECK_WINNING_HAND.
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("CounterEventManager SetCan GAME_START_OPEN_DECK");
            }
        }
        else
        {
            CounterEventManager.instance.SetCan(CounterEventManager.CounterEventType.GAME_GET_FIELD_GET_CARD);
            CounterEventManager.instance.SubCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
        }
    }

    /// <summary>
    /// 状態遷移
    /// </summary>
    /// <param name="takeOutTweenData"></param>
    private void TakeOutCardTweenChangeStateFieldEmptyFunc(TakeOutTweenData takeOutTweenData)
    {
        // 場を獲得した時は、場を獲得したことによるカウンターを設定
        if (takeOutTweenData.cardState == CardObject.CardState.CARD_STATE_SELF_HAND)
        {
            // A placement on a free slot raises the same counter events as a capture, split on the
            // same source state.
            CounterEventManager.instance.SetCan(CounterEventManager.CounterEventType.GAME_START_OPEN_DECK);
            if (Debug.isDebugBuild)
            {
                DebugProgressInfo.instance.AppendLine("CounterEventManager SetCan GAME_START_OPEN_DECK");
            }
        }
        else
        {
            CounterEventManager.instance.SetCan(CounterEventManager.CounterEventType.GAME_GET_FIELD_GET_CARD);
            CounterEventManager.instance.SubCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
        }
    }
    /// <summary>
    /// 役が出た時のフィールド画面揺らし
    /// </summary>
    private void ShakeField()
    {
        const int SHAKE_COUNT = 2;      // 上下に揺れる回数
        
        // The device vibrates as well as the camera shaking.
        VibrationManager.Vibration();

        // The main camera, not this viewer, is shaken, so the whole screen moves down and up
        // SHAKE_COUNT times.
        ShakeTween tween = ShakeTween.Add(GameController.instance.mainCamera.gameObject, ShakeTween.ShakeType.DOWN_UP, SHAKE_COUNT, 10f, 0.02f);
        tween.Shake();
    }
    /// <summary>
    /// 場札の当たり判定を変更
    /// </summary>
    /// <param name="enable"></param>
    private void ChangeHitEnableFieldCard(bool enable)
    {
        // Every card in fieldCards is set, whatever its state, unlike the matching calls.
        foreach (var cardObj in fieldCards)
        {
            cardObj.SetHitEnable(enable);
        }
    }

    /// <summary>
    /// 場の空きの当たり判定を変更
    /// </summary>
    /// <param name="enable"></param>
    private void ChangeHitEnableFieldEmpty(bool enable)
    {
        // Every marker is set, occupied and spare ones included, so enabling here also makes
        // occupied markers hittable.
        foreach (var emptyData in fieldEmptyDataList)
        {
            emptyData.fieldEmptyCard.SetHitEnable(enable);
        }
    }
    #endregion

    #region CreateObject

    /// <summary>
    /// GameObjectのアタッチ
    /// </summary>
    /// <param name="parentObj"></param>
    /// <returns></returns>
    public static FieldCardViewer CreateObject(GameObject parentObj, bool activeFlg = true)
    {
        GameObject gameObject = new GameObject("FieldCardViewer");
        // Unity's parent setter keeps the world pose, so the default local values are saved first
        // and applied again after parenting, leaving an identity local pose under the parent.
        Vector3 pos = gameObject.transform.localPosition;
        Quaternion quaternion = gameObject.transform.localRotation;
        Vector3 scale = gameObject.transform.localScale;
        gameObject.transform.parent = parentObj.transform;
        gameObject.transform.localPosition = pos;
        gameObject.transform.localRotation = quaternion;
        gameObject.transform.localScale = scale;
        // Activating before AddComponent lets Awake run during AddComponent; with activeFlg false
        // it waits until the object is activated.
        gameObject.SetActive(activeFlg);
        return gameObject.AddComponent<FieldCardViewer>();
    }
    #endregion
}
