/*
 * Turns raw press, drag and release events from card objects into game actions: selecting a hand
 * card, taking a card out onto the field, or enlarging a captured card. It reports these to the
 * single listener set by Init. A gesture runs OnDownCard, then any number of OnDragCard calls,
 * then OnUpCard. The press records the card in selectCardObj, a drag past a small threshold turns
 * on dragMode, and the release picks a target and an outcome before ClearParam resets all gesture
 * state. Without a listener, every handler only clears state.
 */
using UnityEngine;

public class GameInputManager : MonoBehaviour, CardObject.InputEventListner
{
    public interface InputEventListner
    {
        void OnInputEventSelectHandCard( CardObject cardObj );
        void OnInputEventCancelSelectHandCard( );
        void OnInputEventCancelSelectCard( CardObject cardObj );
        void OnInputEventResetpositionHandCard( CardObject cardObj );
        void OnInputEventTakeOutCard( CardObject cardObj, CardObject targetCardObj, GameController.TakeOutType takeOutType );
        void OnInputEventResetpositionFieldCard( CardObject cardObj );
        void OnInputEventScaleUpGetCard( GameController.PlayerType playerType, CardObject cardObj );
        void OnInputEventScaleBackGetCard( );
        void OnInputEventStartDragCard( CardObject cardObj );
        void OnInputEventMoveDragCard( CardObject cardObj, Vector3 vec );
        void OnInputEventEndDragCard( CardObject cardObj );
        CardObject OnInputEventGetSelectCard( );
    }
    
    /// <summary>
    /// Upward distance, in local units, that a selected hand card must travel from where it was
    /// pressed to count as a swipe take-out.
    /// </summary>
    private const float NONE_TAKEOUT_VALUE = 100f;

    /// <summary>
    /// Card pressed in the current gesture. While it is non-null, further presses cannot start a
    /// new gesture until release.
    /// </summary>
    private CardObject selectCardObj;
    private bool dragMode = false;
    /// <summary>
    /// Local y of the hand card when it was pressed; IsTakeOutAria measures from this baseline.
    /// </summary>
    private float selectPosY = 0f;

    /// <summary>
    /// Set just before a take-out is reported and cleared only at the end of OnUpCard. A nested
    /// OnUpCard during the listener call therefore cannot report a second take-out.
    /// </summary>
    private bool onUpExecFlg = false;

    private InputEventListner listner;

    /// <summary>
    /// Last drag delta passed to the listener. Each drag event replaces it rather than adding to
    /// it, and ClearParam resets it to zero.
    /// </summary>
    public Vector3 dragVec
    {
        get;
        private set;
    }

    public void Init( InputEventListner listner )
    {
        ClearParam( );
        this.listner = listner;
    }

    /// <summary>
    /// True only for a card in the hand-select state that has risen more than NONE_TAKEOUT_VALUE
    /// above selectPosY. For a press at y -300, a card now at -150 gives 150 and counts; one at
    /// -230 gives 70 and does not.
    /// </summary>
    public bool IsTakeOutAria( )
    {
        if ( selectCardObj == null || selectCardObj.cardState != CardObject.CardState.CARD_STATE_HAND_SELECT )
        {
            return false;
        }

        float posDif = selectCardObj.transform.localPosition.y - selectPosY;

        if ( posDif > NONE_TAKEOUT_VALUE )
        {
            return true;
        }

        return false;
    }

    #region public CardObject.InputEventListner

    public void ClearParam( )
    {
        selectPosY = 0f;
        selectCardObj = null;
        dragMode = false;
        dragVec = Vector3.zero;
    }

    /// <summary>
    /// Presses in a strip at the bottom centre of the view are ignored and the gesture is cleared.
    /// The strip is 120 high and 600 wide when a hand card is already selected, otherwise 100 high
    /// and 560 wide. Outside the strip, only the first press records its card and informs the
    /// listener according to the card's state. States with no listener call are still recorded so
    /// OnUpCard can act on them.
    /// </summary>
    public void OnDownCard( CardObject cardObj )
    {
        if ( this.listner == null )
        {
            ClearParam( );
            return;
        }

        CardObject selectCard = listner.OnInputEventGetSelectCard( );
        if ( selectCard != null && selectCard.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT )
        {
            // Pointer position converted to world coordinates by the main camera. The strip is
            // measured up from -UIRoot.Height / 2, so with a height of 1280 it ends at y -520.
            var pos = (Vector2)GameController.instance.mainCamera.GetComponent<Camera>().ScreenToWorldPoint( Input.mousePosition );
            //選択中のカードだったら座標見て選択解除。それ以外ならリターン。
            if ( pos.y <= -UIRoot.Height / 2 + 120 && pos.x >= -300f && pos.x <= 300f )
            {
                ClearParam();
                return;
            }
        }
        else
        {
            var pos = (Vector2)GameController.instance.mainCamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
            if (pos.y <= -UIRoot.Height / 2 + 100 && pos.x >= -280f && pos.x <= 280f)
            {
                ClearParam();
                return;
            }
        }

        if ( this.selectCardObj != null )
        {
            return;
        }

        // Reset so a later swipe test only uses a baseline taken from a hand card pressed in this
        // gesture.
        selectPosY = 0f;
        //選択確定
		if ( cardObj != null )
		{
			// The baseline is recorded before the listener is told, so it holds the card's
			// position at the moment of the press.
			if (cardObj.cardState == CardObject.CardState.CARD_STATE_SELF_HAND)
			{
				selectPosY = cardObj.transform.localPosition.y;
                listner.OnInputEventSelectHandCard( cardObj );
			}
            else if (cardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT)
            {
                //解除
            }
            else if ( cardObj.cardState == CardObject.CardState.CARD_STATE_FIELD )
            {
                //選択中のカードが無い時以外選択不可
                if ( selectCard == null )
                {
                    listner.OnInputEventResetpositionFieldCard( cardObj );
                }
            }
            else if ( cardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON )
            {
                //選択解除
            }
            else if (cardObj.cardState == CardObject.CardState.CARD_STATE_SELF_GET)
            {
                listner.OnInputEventScaleUpGetCard( GameController.PlayerType.MY, cardObj );
            }
            else if (cardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_GET)
            {
                listner.OnInputEventScaleUpGetCard(GameController.PlayerType.ENEMY, cardObj);
            }
        }

        this.selectCardObj = cardObj;
    }

    /// <summary>
    /// Resolves a target card and reports one outcome for the recorded card. It then ends the drag
    /// if one was running and clears all gesture state. A release with no recorded card only does
    /// the cleanup.
    /// </summary>
    public void OnUpCard( CardObject cardObj )
    {
        if ( this.listner == null )
        {
            ClearParam( );
            return;
        }

        if ( selectCardObj != null )
        {
			if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_SELF_GET ||
                 selectCardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_GET )
            {
                listner.OnInputEventScaleBackGetCard();
            }

            CardObject targetCardObj = null;

            // During a drag, the target comes from a hit test instead of using cardObj directly.
            // The test starts from the released card when there is one, otherwise from the pointer
            // position.
            if ( dragMode )
            {
                if ( cardObj != null )
                {
                    //一応タップしたカードから当たり判定をとる。
                    GameObject hitObj = HanafudaUtil.GetHitObject( cardObj.gameObject );
                    if ( hitObj != null )
                    {
                        targetCardObj = hitObj.GetComponent<CardObject>( );
                    }
                }
                else
                {
                    var pos = (Vector2)GameController.instance.mainCamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
                    GameObject hitObj = HanafudaUtil.GetHitObject( pos, selectCardObj.gameObject );
                    if ( hitObj != null )
                    {
                        targetCardObj = hitObj.GetComponent<CardObject>( );
                    }
                }
            }
            else
            {
                targetCardObj = cardObj;
            }

            if ( targetCardObj != null )
            {
                // Outcomes in order. A selected hand card released on a field card or empty field
                // slot is taken out as a drag. A release on a field card or slot while the
                // listener holds a hand or open deck card takes that card out as a select. A hand
                // card released elsewhere is taken out as a swipe if raised far enough, or sent
                // back to the hand. Anything else cancels the selection.
                if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT &&
                     ( targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD ||
                       targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON ) )
                {
                    if ( !onUpExecFlg )
                    {
                        onUpExecFlg = true;
                        listner.OnInputEventTakeOutCard( selectCardObj, targetCardObj, GameController.TakeOutType.TAKEOUT_TYPE_DRAG );
                    }
                }
                else if ( targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD ||
                          targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON )
                {
                    CardObject selectCard = listner.OnInputEventGetSelectCard( );
                    if ( selectCard != null && ( selectCard.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT ||
                                                 selectCard.cardState == CardObject.CardState.CARD_STATE_DECK_OPEN ) )
                    {
                        if ( !onUpExecFlg )
                        {
                            onUpExecFlg = true;
                            listner.OnInputEventTakeOutCard( selectCard, targetCardObj, GameController.TakeOutType.TAKEOUT_TYPE_SELECT );
                        }
                    }
                    else
                    {
                        listner.OnInputEventCancelSelectCard( selectCardObj );
                    }
                }
                else if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT )
                {
                    if ( IsTakeOutAria( ) )
                    {
                        if ( !onUpExecFlg )
                        {
                            onUpExecFlg = true;
                            listner.OnInputEventTakeOutCard( selectCardObj, selectCardObj, GameController.TakeOutType.TAKEOUT_TYPE_SWIPE );
                        }
                    }
                    else
                    {
                        listner.OnInputEventResetpositionHandCard( selectCardObj );
                    }
                }
                else
                {
                    listner.OnInputEventCancelSelectCard( selectCardObj );
                }
            }
            else if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT )
            {
                if ( IsTakeOutAria( ) )
                {
                    if ( !onUpExecFlg )
                    {
                        onUpExecFlg = true;
                        listner.OnInputEventTakeOutCard( selectCardObj, selectCardObj, GameController.TakeOutType.TAKEOUT_TYPE_SWIPE );
                    }
                }
                else
                {
                    listner.OnInputEventResetpositionHandCard( selectCardObj );
                }
            }
            else if (selectCardObj.cardState == CardObject.CardState.CARD_STATE_SELF_GET ||
                     selectCardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_GET )
            {
                listner.OnInputEventScaleBackGetCard();
            }
            else
            {
                listner.OnInputEventCancelSelectCard( selectCardObj );
            }
        }

        // Reported after the outcome, so the drag end follows any take-out for the same card.
        if ( dragMode && selectCardObj != null )
        {
            //UIDragDropItem.Drop()相当を呼ぶ為ドロップ処理をねじ込む
            listner.OnInputEventEndDragCard( selectCardObj );
        }

        onUpExecFlg = false;
        ClearParam( );
    }

    public void OnReleaseCard( )
    {

    }

    /// <summary>
    /// Drag mode starts only when a single delta reaches 5 units. For example, (3, 4) has squared
    /// length 25, which is not below 25, so the drag starts; (3, 3) gives 18 and is ignored. Field
    /// cards can be dragged only when the listener has no selected card. A captured card dragged
    /// over another captured card leaves drag mode off, so nothing is forwarded. Once dragging,
    /// each delta is sent to the listener.
    /// </summary>
    public void OnDragCard( CardObject cardObj, Vector2 delta )
    {
        if ( this.listner == null )
        {
            ClearParam( );
            return;
        }

        if ( selectCardObj != null )
        {
            if ( !dragMode )
            {
                //ドラッグ量があまりない場合はスルー
                if ( Mathf.Pow( delta.x, 2f ) + Mathf.Pow( delta.y, 2f ) < Mathf.Pow(5f, 2f ) )
                {
                    return;
                }

                if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT )
                {
                    listner.OnInputEventStartDragCard( selectCardObj );
                    dragMode = true;
                }
                else if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD )
                {
                	CardObject selectCard = listner.OnInputEventGetSelectCard(  );
                	if ( selectCard == null )
                	{
                		listner.OnInputEventStartDragCard( selectCardObj );
                		dragMode = true;
                	}
                    //選択解除、ドロップで判定する
                }
                else if ( ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_SELF_GET || selectCardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_GET ) &&
                          cardObj != null && ( cardObj.cardState == CardObject.CardState.CARD_STATE_SELF_GET || cardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_GET ) )
                {
					//自取得札同士の移動はドラッグ有効
                }
                else if ( selectCardObj.cardState == CardObject.CardState.CARD_STATE_DECK_OPEN ||
                          selectCardObj.cardState == CardObject.CardState.CARD_STATE_SELF_HAND ||
                          selectCardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_HAND )
                {
                    listner.OnInputEventStartDragCard( selectCardObj );
                    dragMode = true;
                }
            }

            if ( dragMode )
            {
                dragVec = delta;
                listner.OnInputEventMoveDragCard( selectCardObj, dragVec );
            }
        }
    }

    #endregion
}
