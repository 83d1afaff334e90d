/*
 * Keeps the cards a player has taken, grouped by card type in one list per type. It lays them out
 * under its own transform as a compact row per type, with each type's row starting 135 units
 * further along x. Init places the viewer for its side and empties the lists. AddCard reparents
 * and registers cards and tweens them into place, SetGetCardScaleUp spreads one type's cards out
 * enlarged, and SetGetCardScaleBack returns every row to the compact layout. The static
 * WriteSendData and ReadSendData serialize both sides' viewers as card indexes and rebuild them on
 * the receiving side through AddCard, so the two must keep the same order.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class GetCardViewer : MonoBehaviour
{
    /// <summary>
    /// Gap between neighbouring cards in a compact row: the default card width at the SCALE_SS
    /// scale the cards are shrunk to.
    /// </summary>
    private static readonly float BASE_OFFSET_POS_X = Constants.DEFAULT_CARD_SCALE.x * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_SS];
    /// <summary>
    /// Widest a type's row may be. Once BASE_OFFSET_POS_X times the card count passes it, the gap
    /// becomes 75 divided by the count, e.g. 10 cards gives a gap of 7.5.
    /// </summary>
    private const float SET_POS_WIDTH_MAX = 75f;

    /// <summary>
    /// Set by Init. It decides the viewer's position and rotation, the state given to added cards
    /// and the signs of the offsets in SetGetCardScaleUp.
    /// </summary>
    public GameController.PlayerType playerType { get; private set; }

    /// <summary>
    /// Holds a list for every CardType value from Awake on, so indexing by any card type finds a
    /// list. A card's position in its list gives its x slot and its sorting order.
    /// </summary>
    public Dictionary<CardObject.CardType, List<CardObject>> dicCardList;

    private void Awake()
    {
        // dicCardListを初期化します
        dicCardList = new Dictionary<CardObject.CardType, List<CardObject>>();
        foreach (CardObject.CardType cardType in System.Enum.GetValues(typeof(CardObject.CardType)))
        {
            dicCardList.Add(cardType, new List<CardObject>());
        }
    }

    /// <summary>
    /// Flattens all type lists into one and writes the count, then each card's cardIndex.
    /// ReadSendData reads these back with ReadInt32, so the two stay in step only while cardIndex
    /// is written as a 32-bit int. The type grouping is not sent, because the receiver regroups
    /// cards by their own card type.
    /// </summary>
    private void WriteSendData(BinaryWriter w)
    {
        List<CardObject> castCardList = new List<CardObject>();
        foreach (List<CardObject> list in dicCardList.Values)
        {
            foreach(CardObject card in list)
            {
                castCardList.Add(card);
            }
        }

        w.Write(castCardList.Count);
        foreach (CardObject card in castCardList)
        {
            w.Write(card.cardIndex);
        }
    }

    private void ReadSendData(BinaryReader r)
    {
        // The received cards replace the ones held, as Init clears them.
        foreach (List<CardObject> heldList in dicCardList.Values)
        {
            heldList.Clear();
        }
        List<CardObject> cardList = new List<CardObject>();
        // An empty viewer still writes a count of 0. That leaves cardList empty here, so AddCard
        // returns at once and the viewer stays cleared.
        int cardNum = r.ReadInt32();
        for (int i = 0; i < cardNum; i++)
        {
            int cardIndex = r.ReadInt32();
            // Indexes are turned back into card objects through GetCardObject. Which type list
            // each card joins comes from the card itself in AddCard.
            cardList.Add(CardObject.GetCardObject(cardIndex));
        }

        AddCard(cardList);
    }

    /// <summary>
    /// このオブジェクトの初期化を行います
    /// </summary>
    /// <param name="playerType">プレイヤーの種類</param>
    public void Init(GameController.PlayerType playerType)
    {
        this.playerType = playerType;

        if (playerType == GameController.PlayerType.MY)
        {
            transform.localPosition = Constants.MY_GET_VIEWER_POS;

        }
        else
        {
            transform.localPosition = Constants.ENEMY_GET_VIEWER_POS;
            // Vector3.forward * 180 turns the viewer half a circle about z, so the enemy rows run
            // the other way and upside down. SetGetCardScaleUp's enemy branch relies on this turn.
            transform.localEulerAngles = Vector3.forward * 180f;
        }

        // リストの中身を削除し初期化します
        foreach (CardObject.CardType cardType in System.Enum.GetValues(typeof(CardObject.CardType)))
        {
            // Only the lists are emptied; card objects already parented here are left as they are.
            dicCardList[cardType].Clear();
        }
    }

    /// <summary>
    /// このクラスが持っている取得カードのTmpHitDisableを切り替える
    /// </summary>
    /// <param name="setFlg">カードのTmpHitDisableにセットするフラグ</param>
    public void SetTmpHitDisable(bool setFlg)
    {
        foreach (List<CardObject> cardList in dicCardList.Values)
        {
            foreach (CardObject card in cardList)
            {
                card.SetTmpHitDisable(setFlg);
            }
        }
    }

    /// <summary>
    /// カード取得時の主要な演出をセットする
    /// </summary>
    /// <param name="cards">引数で指定したカード群にのみ追加演出を行う</param>
    public void AddCard(List<CardObject> cards)
    {
        // cardsをnullで渡した場合は何もしない
        if (cards == null || cards.Count == 0)
        {
            return;
        }

        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;

        // Every added card is shrunk to SCALE_SS, the same scale SetGetCardScaleBack returns cards
        // to.
        Vector3 scaleVec = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_SS];

        // All cards are registered before any layout is done, so the counts and indexes used below
        // already include the whole batch. Each card's sorting order is its type's count before it
        // is added, plus one. The first card of a type gets 1, and each later one draws above
        // those before it.
        foreach (CardObject cardObj in cards)
        {
            // 領域貼り付け
            cardObj.transform.parent = transform;
            cardObj.ChangeReverse(false);

            // renderingFlgをDarkOffに
            cardObj.ChangeDark(false);

            // カードの状態を変更
            cardObj.ChangeState((playerType == GameController.PlayerType.MY) ?
                CardObject.CardState.CARD_STATE_SELF_GET : CardObject.CardState.CARD_STATE_ENEMY_GET);

            // ColliderのonにしたいがTmpHitDisableを再生している間は当たり判定がBoxColliderからDestroyableColliderに変化する関係上、OffにしておいてTmpEnableでHitEnableにする
            cardObj.SetHitEnable(true);
            // SortingOrderをGetCardsに変更
            cardObj.ChangeSpLayer("GetCards", dicCardList[cardObj.cardInfo.cardType].Count + 1);

            // 死んだカードリストに追加
            dicCardList[cardObj.cardInfo.cardType].Add(cardObj);
        }

        foreach (CardObject targetCard in cards)
        {

            // 引数で指定したカードはカードをめくった時に演出を変えます
            int playIndex = 0;

            // ソートされた先のカードの集合の取得枚数が MAX_WIDTH を超えるならば特殊移動
            if (BASE_OFFSET_POS_X * dicCardList[targetCard.cardInfo.cardType].Count > SET_POS_WIDTH_MAX)
            {
                int j = 0;
                // Spacing shrinks so the whole row spans SET_POS_WIDTH_MAX, and every card of the
                // type, old and new, is moved to its new slot.
                float offsetPosXTmp = SET_POS_WIDTH_MAX / dicCardList[targetCard.cardInfo.cardType].Count;
                foreach (CardObject cardObj in dicCardList[targetCard.cardInfo.cardType])
                {
                    // The type's enum value picks the column: x is the spacing times j plus 135
                    // times the type. For example, type 2, j 3 and spacing 7.5 give 22.5 + 270 =
                    // 292.5.
                    float posXTemp = j * offsetPosXTmp + 135f * (int)targetCard.cardInfo.cardType;

                    // Cards held before this call keep their y and z, slide only along x and are
                    // staggered 0.05 s apart. Cards from this batch are also scaled and turned.
                    if (cards.IndexOf(cardObj) < 0)
                    {
                        // 既にもっていた場合は移動

                        MyTween tween = MyTween.Add(cardObj.gameObject, 0.25f, j * 0.05f, MyTween.Loop.ONCE);
                        tween.Move(new Vector3(posXTemp, cardObj.transform.localPosition.y, cardObj.transform.localPosition.z));

                        // Each tween raises the GAME_CHECK_WINNING_HAND counter once and lowers it
                        // when that tween finishes. The counter drops back only after every layout
                        // tween started here has ended.
                        CounterEventManager.instance.AddCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
                        tween.OnFinish += () =>
                        {
                            CounterEventManager.instance.SubCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
                        };
                    }
                    else
                    {
                        // 新規の場合は移動+スケールアップ
                        MyTween tween = MyTween.Add(cardObj.gameObject, 0.4f, playIndex * 0.08f, MyTween.Loop.ONCE);
                        tween.Move(Vector3.right * posXTemp);
                        tween.Scale(scaleVec);
                        // Angles below 180 map to 0 and the rest to 360, the nearer upright angle;
                        // for example, a card at 350 gets 360.
                        tween.Rotate(cardObj.transform.localEulerAngles.z < 180f ? 0 : 360);

                        // SortingOrderをGetCardsに変更
                        cardObj.ChangeSpLayer("GetCards");

                        CounterEventManager.instance.AddCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
                        tween.OnFinish += () =>
                        {
                            CounterEventManager.instance.SubCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
                        };
                    }
                    j++;
                }
            }
            else
            {
                MyTween tween = MyTween.Add(targetCard.gameObject, 0.4f, playIndex * 0.08f, MyTween.Loop.ONCE);
                // Without compression only this card moves, to slot IndexOf times
                // BASE_OFFSET_POS_X in its type's column, because the cards already held keep
                // their slots.
                tween.Move(new Vector3(BASE_OFFSET_POS_X * dicCardList[targetCard.cardInfo.cardType].IndexOf(targetCard) + 135f * (int)targetCard.cardInfo.cardType, 0f, 0f));
                tween.Scale(scaleVec);
                tween.Rotate(targetCard.transform.localEulerAngles.z < 180f ? 0 : 360);

                CounterEventManager.instance.AddCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
                tween.OnFinish += () =>
                {
                    CounterEventManager.instance.SubCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);
                };
            }
        }
    }

    /// <summary>
    /// Spreads one type's cards into a centred row at SCALE_M. Hit detection is switched off for
    /// them until SetGetCardScaleBack turns it back on once each card has returned.
    /// </summary>
    public void SetGetCardScaleUp(CardObject.CardType cardType)
    {
        List<CardObject> targetList = dicCardList[cardType];

        // With no cards of that type there is nothing to show, and this also keeps the division by
        // the count below from using zero.
        if (targetList.Count == 0)
        {
            return;
        }

        float widthOffset = Constants.DEFAULT_CARD_SCALE.x * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_M];
        float maxWidth = widthOffset * targetList.Count;
        // Row width is capped at 600/640 of UIRoot.Width, e.g. 600 when the width is 640. Past
        // that cap, the gap is squeezed so the cards share that width.
        float realWidth = 600 * UIRoot.Width / 640;
        if (maxWidth > realWidth)
        {
            maxWidth = realWidth;
            widthOffset = maxWidth / targetList.Count;
        }

        int i = 0;

        Vector3 posVec = Vector3.zero;
        Vector3 scaleVec = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_M];

        foreach (CardObject card in targetList)
        {
            MyTween tween = MyTween.Add(card.gameObject, 0.2f, 0f, MyTween.Loop.ONCE);

            // SortingOrderをGetScaleUpに変更
            card.ChangeSpLayer("GetScaleUp");
            card.SetHitEnable(false);

            if (playerType == GameController.PlayerType.MY)
            {
                // Slot i sits at -maxWidth/2 + widthOffset/2 + widthOffset*i; for example, a gap
                // of 100 and 3 cards give -100, 0 and 100, so the row is centred. Subtracting the
                // viewer's own position and adding 35 to y puts the row at y 35 in the viewer's
                // parent's space.
                posVec.x = -(maxWidth / 2f - widthOffset / 2f - widthOffset * i) - card.transform.parent.transform.localPosition.x;
                posVec.y = -card.transform.parent.transform.localPosition.y + 35f;
            }
            else
            {
                // The enemy viewer's half turn negates local x and y. The signs here therefore
                // flip, so the row again lands centred at y 35 in the parent's space, in mirrored
                // order.
                posVec.x = -(maxWidth / 2f - widthOffset / 2f - widthOffset * i) + card.transform.parent.transform.localPosition.x;
                posVec.y = card.transform.parent.transform.localPosition.y - 35f;
                tween.Rotate(180f);
            }

            // z is kept, so the card's depth does not change.
            posVec.z = card.transform.localPosition.z;

            tween.Move(posVec);

            tween.Scale(scaleVec);
            i++;
        }
    }

    /// <summary>
    /// カードリストを元に戻す演出
    /// </summary>
    public void SetGetCardScaleBack()
    {
        Vector3 scaleVec = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_SS];

        foreach (List<CardObject> targetList in dicCardList.Values)
        {
            int i = 0;

            // Same layout rule as AddCard: compressed spacing past SET_POS_WIDTH_MAX,
            // BASE_OFFSET_POS_X otherwise, and a column offset of 135 per type.
            if (BASE_OFFSET_POS_X * targetList.Count > SET_POS_WIDTH_MAX)
            {
                float baseWidth = SET_POS_WIDTH_MAX / targetList.Count;
                foreach (CardObject card in targetList)
                {
                    MyTween tween = MyTween.Add(card.gameObject, 0.2f, 0f, MyTween.Loop.ONCE);
                    tween.Move(new Vector3(i * baseWidth + 135f * (int)card.cardInfo.cardType, 0, 0));
                    tween.Scale(scaleVec);
                    tween.Rotate(card.transform.localEulerAngles.z < 180f ? 0 : 360);
                    // tween is declared inside the loop, so each closure finds its own card. The
                    // card gets its GetCards layer and hit detection back only once it has
                    // arrived.
                    tween.OnFinish += () =>
                    {
                        CardObject tweenCardObj = tween.gameObject.GetComponent<CardObject>();
                        // SortingOrderをGetCardsに変更
                        tweenCardObj.ChangeSpLayer("GetCards");
                        tweenCardObj.SetHitEnable(true);
                    };

                    i++;
                }
            }
            else
            {
                foreach (CardObject card in targetList)
                {
                    MyTween tween = MyTween.Add(card.gameObject, 0.2f, 0f, MyTween.Loop.ONCE);
                    tween.Move(new Vector3(BASE_OFFSET_POS_X * targetList.IndexOf(card) + 135f * (int)card.cardInfo.cardType, 0, 0));
                    tween.Scale(scaleVec);
                    tween.Rotate(card.transform.localEulerAngles.z < 180f ? 0 : 360);
                    tween.OnFinish += () =>
                    {
                        CardObject tweenCardObj = tween.gameObject.GetComponent<CardObject>();
                        // SortingOrderをGetCardsに変更
                        tweenCardObj.ChangeSpLayer("GetCards");
                        tweenCardObj.SetHitEnable(true);
                    };

                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Creates a viewer under parentObj with local position zero, no rotation and unit scale. The
    /// fresh object's values are read before reparenting and written back after it, because setting
    /// parent keeps the world transform instead.
    /// </summary>
    public static GetCardViewer CreateObject(GameObject parentObj, bool activeFlg = true)
    {
        GameObject go = new GameObject("GetCardViewer");

        Vector3 posTemp = go.transform.localPosition;
        Quaternion rotTemp = go.transform.localRotation;
        Vector3 scaleTemp = go.transform.localScale;
        go.transform.parent = parentObj.transform;
        go.transform.localPosition = posTemp;
        go.transform.localRotation = rotTemp;
        go.transform.localScale = scaleTemp;
        // With activeFlg false, Unity holds back Awake, and so the building of dicCardList, until
        // the object is first activated.
        go.gameObject.SetActive(activeFlg);

        return go.AddComponent<GetCardViewer>();
    }

    /// <summary>
    /// Between two players the order agrees: playerData1 writes its ENEMY viewer first, and the
    /// other player writes its MY viewer first. The stream therefore always carries the other
    /// player's cards before playerData1's. A spectator writes MY then ENEMY, and anyone who is
    /// neither writes nothing.
    /// </summary>
    public static void WriteSendData(BinaryWriter w, Dictionary<GameController.PlayerType, GetCardViewer> dicGetCardViewer)
    {
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
        GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;

        if (myPlayerData.isPlayer())
        {
            if (myPlayerData.photonPlayerId == playerData1.photonPlayerId)
            {
                dicGetCardViewer[GameController.PlayerType.ENEMY].WriteSendData(w);
                dicGetCardViewer[GameController.PlayerType.MY].WriteSendData(w);
            }
            else
            {
                dicGetCardViewer[GameController.PlayerType.MY].WriteSendData(w);
                dicGetCardViewer[GameController.PlayerType.ENEMY].WriteSendData(w);
            }
        }
        else if (myPlayerData.isSpectator())
        {
            dicGetCardViewer[GameController.PlayerType.MY].WriteSendData(w);
            dicGetCardViewer[GameController.PlayerType.ENEMY].WriteSendData(w);
        }
    }

    /// <summary>
    /// Must read in the same order WriteSendData writes, since each block is only a count and
    /// indexes, with no mark of whose cards they are. A reader who is playerData1 takes the first
    /// block as its enemy's.
    /// </summary>
    public static void ReadSendData(BinaryReader r, Dictionary<GameController.PlayerType, GetCardViewer> dicGetCardViewer)
    {
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
        GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;

        if (myPlayerData.isPlayer())
        {
            if (myPlayerData.photonPlayerId == playerData1.photonPlayerId)
            {
                dicGetCardViewer[GameController.PlayerType.ENEMY].ReadSendData(r);
                dicGetCardViewer[GameController.PlayerType.MY].ReadSendData(r);
            }
            else
            {
                dicGetCardViewer[GameController.PlayerType.MY].ReadSendData(r);
                dicGetCardViewer[GameController.PlayerType.ENEMY].ReadSendData(r);
            }
        }
        else if (myPlayerData.isSpectator())
        {
            dicGetCardViewer[GameController.PlayerType.MY].ReadSendData(r);
            dicGetCardViewer[GameController.PlayerType.ENEMY].ReadSendData(r);
        }
    }
}
