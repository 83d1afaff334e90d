/*
 * Lays out one player's hand as a fan of cards along an arc, where list order sets each card's
 * slot and tilt. Added cards are parented here and turned face up or down depending on whose hand
 * it is and whether the local user is a player or a spectator. After each layout the first and
 * last cards get a widened hit area. The static WriteSendData/ReadSendData pair serializes both
 * hands as a count followed by card indices. Both choose the hand order from the same rule, so a
 * reader restores each hand from the bytes written for it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public partial class HandCardViewer : MonoBehaviour
{
    /// <summary>
    /// Caps the span between the first and last card centers: pitch is min(100, 550/(n-1)), so
    /// (n-1)*pitch never exceeds 550.
    /// </summary>
    private const float handCardWidthMax = 550f;
    private const float handCardPitchMax = 100f;
    /// <summary>
    /// Radius of the arc: a card tilted by angle degrees drops by 700*(1-cos angle).
    /// </summary>
    private const float handCardOriginR = 700f;
    /// <summary>
    /// The per-card tilt is min(8, 45/(n-1)), so the outermost card on each side tilts at most 22.5
    /// degrees.
    /// </summary>
    private const float handCardAngleMax = 45f;
    private const float handCardAnglePitch = 8f;

    public List<CardObject> cards { get; private set; }
    public GameController.PlayerType playerType { get; private set; }
    public bool viewFlg { get; private set; }

    private void Awake()
    {
        cards = new List<CardObject>();
    }

    /// <summary>
    /// Layout is a count, then each cardIndex in list order; ReadSendData reads the same layout
    /// back.
    /// </summary>
    private void WriteSendData(BinaryWriter w)
    {
        w.Write(cards.Count);
        foreach (CardObject card in cards)
        {
            w.Write(card.cardIndex);
        }
    }

    private void ReadSendData(BinaryReader r)
    {
        cards.Clear();

        // Cards are added without their own layout step, and one untweened ResetPosition then
        // snaps them all into place.
        int cardNum = r.ReadInt32();
        for (int i = 0; i < cardNum; i++)
        {
            int cardIndex = r.ReadInt32();
            AddCard(CardObject.GetCardObject(cardIndex), false);
        }

        ResetPosition(false);
    }

    /// <summary>
    /// このオブジェクトの初期化を行います
    /// </summary>
    /// <param name="playerType">プレイヤーの種類</param>
    /// <param name="cards">持っているカードリスト</param>
    public void Init(GameController.PlayerType playerType, List<CardObject> cards = null)
    {
        this.playerType = playerType;

        viewFlg = true;

        // The enemy hand is turned 180 degrees about z so its fan opens toward the opposite side.
        if (playerType == GameController.PlayerType.MY)
        {
            transform.localPosition = Constants.MY_HAND_VIEWER_POS;
        }
        else
        {
            transform.localPosition = Constants.ENEMY_HAND_VIEWER_POS;
            transform.localEulerAngles = Vector3.forward * 180f;
        }

        // A passed list is used as the same instance, not copied; otherwise the existing list is
        // emptied.
        if (cards != null)
        {
            this.cards = cards;
        }
        else
        {
            this.cards.Clear();
        }
    }

    public void SetTmpHitDisable(bool setFlg)
    {
        foreach (CardObject card in cards)
        {
            card.SetTmpHitDisable(setFlg);
        }
    }

    public void AddCard(CardObject cardObj, bool resetPosition = true)
    {
        PhotonGameManager pgm = RPCManager.instance.pgm;
        GamePlayerData myPlayerData = pgm.myPlayerData;

        // 領域貼り付け
        cardObj.transform.parent = transform;

        cardObj.transform.localScale = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_M];

        // A player sees their own hand face up and the opponent's face down.
        if (myPlayerData.isPlayer())
        {
            // cardStateのセットと裏向き表向きの設定
            if (playerType == GameController.PlayerType.MY)
            {
                cardObj.ChangeState(CardObject.CardState.CARD_STATE_SELF_HAND);
                cardObj.ChangeReverse(false);
            }
            else
            {
                cardObj.ChangeState(CardObject.CardState.CARD_STATE_ENEMY_HAND);
                cardObj.ChangeReverse(true);
            }
        }
        else
        {
            // A spectator sees the MY hand face up unless playerData2's OPEN_HAND_FLG property
            // says otherwise; with no playerData2 the default true stays.
            if (playerType == GameController.PlayerType.MY)
            {
                cardObj.ChangeState(CardObject.CardState.CARD_STATE_SELF_HAND);

                bool openHandFlg = true;
                GamePlayerData playerData2 = pgm.playerData2;
                if (playerData2 != null)
                {
                    GamePlayerData.GetCustomProperties<bool>(
                        playerData2.GetPlayerCustomProperties()
                        , Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG
                        , ref openHandFlg);
                }
                cardObj.ChangeReverse(!openHandFlg);
            }
            else
            {
                cardObj.ChangeState(CardObject.CardState.CARD_STATE_ENEMY_HAND);
                cardObj.ChangeReverse(true);
            }
        }

        cardObj.ChangeSpLayer("HandCards");

        // カード反応領域をオフに
        cardObj.SetHitEnable(false);

        cards.Add(cardObj);

        if (resetPosition)
        {
            ResetPosition(true);
        }
    }

    /// <summary>
    /// The card may have been an edge card with a widened collider, so its default collider is
    /// restored before it leaves the hand.
    /// </summary>
    public void RemoveCard(CardObject cardObj)
    {
        var cardBoxCollider = cardObj.GetComponent<BoxCollider2D>();
        cardBoxCollider.size = Constants.DEFAULT_CARD_SCALE;
        cardBoxCollider.offset = Vector2.zero;

        cards.Remove(cardObj);

        ResetPosition(true);
    }

    public void ResetPosition(bool tweenFlg = true)
    {
        if (cards.Count == 0)
        {
            return;
        }

        foreach (CardObject card in cards)
        {
            // Every collider is reset to default first, so a card that was an edge card before
            // this layout loses its widened area.
            ResetPosition(card, tweenFlg);

            var cardCollider = card.GetComponent<BoxCollider2D>();
            cardCollider.size = Constants.DEFAULT_CARD_SCALE;
            cardCollider.offset = Vector2.zero;
        }

        // Only with two or more cards do the outermost cards get the wider hit area. The left card
        // uses the negated offset, so both areas extend outward; a single card keeps the default.
        if (cards.Count >= 2)
        {
            CardObject leftCard = cards[0];
            var leftCardCollider = leftCard.GetComponent<BoxCollider2D>();
            leftCardCollider.size = Constants.HAND_EDGE_CARD_HIT_SCALE;
            leftCardCollider.offset = Constants.HAND_EDGE_CARD_HIT_CENTER * -1f;

            CardObject rightCard = cards[cards.Count - 1];
            var rightCardCollider = rightCard.GetComponent<BoxCollider2D>();
            rightCardCollider.size = Constants.HAND_EDGE_CARD_HIT_SCALE;
            rightCardCollider.offset = Constants.HAND_EDGE_CARD_HIT_CENTER;
        }
    }

    /// <summary>
    /// Returns a tween only when tweening and the card is away from its rest pose; otherwise it
    /// returns null.
    /// </summary>
    public MyTween ResetPosition(CardObject cardObj, bool tweenFlg = true)
    {
        Vector3 restPosVector3 = Vector3.zero;
        float handCardAngle = 0f;
        GetRestPosition(cardObj, ref restPosVector3, ref handCardAngle);

        MyTween tween = null;

        if (tweenFlg)
        {
            if (!Mathf.Approximately(cardObj.transform.localPosition.x, restPosVector3.x) ||
                !Mathf.Approximately(cardObj.transform.localPosition.y, restPosVector3.y) ||
                !Mathf.Approximately(cardObj.transform.localEulerAngles.z, handCardAngle))
            {
                tween = cardObj.MoveAndRoll(restPosVector3, handCardAngle, 0.2f, 0f, true);
            }
        }
        else
        {
            cardObj.transform.localEulerAngles = new Vector3(0f, 0f, handCardAngle);
            cardObj.transform.localPosition = restPosVector3;
        }

        return tween;
    }

    /// <summary>
    /// 手札の扇形の中でのカードの定位置と角度を求めます
    /// </summary>
    private void GetRestPosition(CardObject cardObj, ref Vector3 pos, ref float angle)
    {
        // A card not in the list gets index -1 and is placed one pitch left of the first slot.
        // Example with 4 cards: center 1.5, pitch min(100, 183.3)=100, anglePitch min(8, 15)=8.
        // Index 0 gives angle 12, x -150 and y about -700*0.0219, or -15.3.
        int index = cards.IndexOf(cardObj);
        float center = (cards.Count - 1) * 0.5f;
        float pitch = handCardPitchMax;
        float anglePitch = handCardAnglePitch;
        if (cards.Count > 1)
        {
            pitch = Mathf.Min(handCardPitchMax, handCardWidthMax / (cards.Count - 1));
            anglePitch = Mathf.Min(handCardAnglePitch, handCardAngleMax / (cards.Count - 1));
        }

        angle = (center - index) * anglePitch;
        // Cards left of center get positive angles and negative x, so tilt and height mirror
        // around the middle card.
        pos = new Vector3((index - center) * pitch, -handCardOriginR * (1f - Mathf.Cos(angle * Mathf.Deg2Rad)), 0f);
    }

    /// <summary>
    /// Besides toggling the hit area, each card's dark state is cleared.
    /// </summary>
    public void ChangeHitEnableAll(bool enable)
    {
        foreach (CardObject card in cards)
        {
            card.SetHitEnable(enable);
            card.ChangeDark(false);
        }
    }

    /// <summary>
    /// true shows card faces and false shows backs; the flag is kept in viewFlg.
    /// </summary>
    public void ChangeReverseAll(bool viewFlg)
    {
        this.viewFlg = viewFlg;
        foreach (CardObject card in cards)
        {
            card.ChangeReverse(!viewFlg);
        }
    }

    public void SetNormal(CardObject cardObj)
    {
        CardObject.CardState changeCardState = (playerType == GameController.PlayerType.MY) ?
            CardObject.CardState.CARD_STATE_SELF_HAND : CardObject.CardState.CARD_STATE_ENEMY_HAND;
        // A card already in its owner's hand state is left alone, which avoids restarting its move
        // and scale.
        if (cardObj.cardState == changeCardState)
        {
            return;
        }

        cardObj.ChangeState(changeCardState);
        MyTween tween = ResetPosition(cardObj);
        // NormalScale receives the move tween, which may be null when the card is already in
        // place.
        cardObj.NormalScale(tween);

        cardObj.ChangeSpLayer("HandCards");
    }

    public void SetSelect(CardObject cardObj)
    {
        CardObject.CardState changeCardState = CardObject.CardState.CARD_STATE_HAND_SELECT;
        if (cardObj.cardState == changeCardState)
        {
            return;
        }

        cardObj.ChangeState(changeCardState);
        // Scales the card up over 0.4 and lifts it 15 units from its current position, not from
        // its rest pose.
        MyTween tween = cardObj.SelectScale(true, 0.4f, 0f);
        Vector3 posVec = cardObj.transform.localPosition;
        posVec.y += 15f;
        tween.Move(posVec);
    }

    /// <summary>
    /// Unlike ResetPosition, this always tweens, targets the rest pose raised by 15, and puts the
    /// card on the SelectCards layer.
    /// </summary>
    public MyTween ResetPositionWithSelectCard(CardObject cardObj)
    {
        Vector3 restPosVector3 = Vector3.zero;
        float handCardAngle = 0f;
        GetRestPosition(cardObj, ref restPosVector3, ref handCardAngle);
        restPosVector3.y += 15f;

        MyTween tween = cardObj.MoveAndRoll(restPosVector3, handCardAngle, 0.4f, 0f, true);
        cardObj.ChangeSpLayer("SelectCards");

        return tween;
    }

    public static HandCardViewer CreateObject(GameObject parentObj, bool activeFlg = true)
    {
        // Creates an empty object and parents it with the same save-and-restore of its local
        // transform used elsewhere.
        GameObject gameObj = new GameObject("HandCardViewer");

        Vector3 posTemp = gameObj.transform.localPosition;
        Quaternion rotTemp = gameObj.transform.localRotation;
        Vector3 scaleTemp = gameObj.transform.localScale;
        gameObj.transform.parent = parentObj.transform;
        gameObj.transform.localPosition = posTemp;
        gameObj.transform.localRotation = rotTemp;
        gameObj.transform.localScale = scaleTemp;
        gameObj.gameObject.SetActive(activeFlg);

        return gameObj.AddComponent<HandCardViewer>();
    }

    public static void WriteSendData(BinaryWriter w, Dictionary<GameController.PlayerType, HandCardViewer> dicHandViewer)
    {
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
        GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;

        // For a player, the hand of the user who is not playerData1 is written first in both
        // branches, so the order on the stream is the same for both players.
        if (myPlayerData.isPlayer())
        {
            if (myPlayerData.photonPlayerId == playerData1.photonPlayerId)
            {
                dicHandViewer[GameController.PlayerType.ENEMY].WriteSendData(w);
                dicHandViewer[GameController.PlayerType.MY].WriteSendData(w);
            }
            else
            {
                dicHandViewer[GameController.PlayerType.MY].WriteSendData(w);
                dicHandViewer[GameController.PlayerType.ENEMY].WriteSendData(w);
            }
        }
        else if (myPlayerData.isSpectator())
        {
            dicHandViewer[GameController.PlayerType.MY].WriteSendData(w);
            dicHandViewer[GameController.PlayerType.ENEMY].WriteSendData(w);
        }
    }

    /// <summary>
    /// The branches mirror WriteSendData exactly, so each hand consumes the bytes written for it.
    /// </summary>
    public static void ReadSendData(BinaryReader r, Dictionary<GameController.PlayerType, HandCardViewer> dicHandViewer)
    {
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
        GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;

        if (myPlayerData.isPlayer())
        {
            if (myPlayerData.photonPlayerId == playerData1.photonPlayerId)
            {
                dicHandViewer[GameController.PlayerType.ENEMY].ReadSendData(r);
                dicHandViewer[GameController.PlayerType.MY].ReadSendData(r);
            }
            else
            {
                dicHandViewer[GameController.PlayerType.MY].ReadSendData(r);
                dicHandViewer[GameController.PlayerType.ENEMY].ReadSendData(r);
            }
        }
        else if (myPlayerData.isSpectator())
        {
            dicHandViewer[GameController.PlayerType.MY].ReadSendData(r);
            dicHandViewer[GameController.PlayerType.ENEMY].ReadSendData(r);
        }
    }
}
