/*
 * Handles a card-game player's input callbacks inside a Photon room, plus master-client changes
 * and two static helpers. A take-out request counts only when the local user is a player and
 * currentPlayer is MY. turnState then picks either the hand-card path or the open-deck-card path.
 * On success it moves turnState to the matching TAKE_OUT state, blocks further card hits, removes
 * the card from its viewer and sends an RPC with the round and turn number to the other clients.
 * On failure the card is put back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class GameController : Photon.MonoBehaviour, GameInputManager.InputEventListner {

	/// <summary>
	/// Used as keys of dicHandViewer and dicGetCardViewer; OnInputEventScaleBackGetCard walks every
	/// value, so dicGetCardViewer needs an entry for each member.
	/// </summary>
	public enum PlayerType
	{
		MY,
		ENEMY,
	}

	public enum ResultType
	{
		NONE,
		WIN,
		LOSE,
		DRAW,
	}
		




	public enum State
	{
		INIT,
		CONNECT_IN_ROOM,		//ルーム入室
		CHECK_STATE,
		READY,
		READY_OK,
		SET_DATA,
		CONNECT_GAME_START,		//ゲームスタート
		VIEW_PARENT,
		DEAL,
		MY_TURN,
		ENEMY_TURN,
		GAME_RESULT,
		RETRY,
		CONNECT_GAME_END,		//ゲーム終了
		GAME_END,
		IN_NEW_ROOM,
		CONNECT_PHOTON_LOBBY,
		CONNECT_PHOTON_ROOM,
		CONNECT_PHOTON_REMATCH_ROOM,
		VIEW_MESSAGE,
		LEAVE_GAME,				//ルーム退出

		ERROR_COMMON,

		CONNECT_ERROR_COMMON,
		CONNECT_ERROR_VERSION_UP,
		CONNECT_ERROR_MAINTENANCE,
		CONNECT_ERROR_BAN,
	}
		





	/// <summary>
	/// Inside a turn, the SELECT states accept a card and the TAKE_OUT states mark that one has
	/// been committed.
	/// </summary>
	enum TurnState
	{
		WAIT,
		HAND_CARD_SELECT,
		HAND_CARD_TAKE_OUT,
		DECK_CARD_SELECT,
		DECK_CARD_TAKE_OUT,
	}




	public enum TakeOutType
	{
		TAKEOUT_TYPE_SELECT,
		TAKEOUT_TYPE_DRAG,
		TAKEOUT_TYPE_SWIPE,
		TAKEOUT_TYPE_AUTO,
	}



	//自分のターンで手札を出した場合
	public void OnInputEventTakeOutCard (CardObject cardObj, CardObject targetCardObj, TakeOutType takeOutType){

		GamePlayerData playerData = RPCManager.instance.pgm.myPlayerData;


		// A spectator reaches the empty branch below, so their input has no effect.
		if( playerData.isPlayer() ){		//自分の手札を出した

			if(currentPlayer==PlayerType.MY){

				if(turnState == TurnState.HAND_CARD_SELECT){

					//選択
					bool issuccess = TakeOutCard(cardObj, targetCardObj, takeOutType);

					if(issuccess){

						if(!cpuPlayFlg){
							if(timeLimitViewer != null) StartCoroutine( timeLimitViewer.Hide(0.15f) );
						}				

						// After this, a repeated take-out call matches neither SELECT branch and
						// is ignored.
						turnState = TurnState.HAND_CARD_TAKE_OUT;

						canProcyFlg = false;

						// Both hands stop taking hits, so no card can be picked until the next
						// phase enables them.
						dicHandViewer[PlayerType.MY].ChangeHitEnableAll(false);
						dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll(false);

						GameInputManager gameInputManager = this.gameObject.GetComponent<GameInputManager>();
						// Passing null releases whatever card the input manager is holding.
						gameInputManager.OnUpCard(null);

						SetAllCardTmpHitDisable(true);
						SetCardEffectEnable(false);

						CounterEventManager.instance.AddCounter(CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND);	//局決着チェック

						dicHandViewer[PlayerType.MY].RemoveCard(cardObj);

						playerEntoryFlg = false;

						StartCoroutine(selectCardActionViewer.HideHandAction());

						StartCoroutine(stampButtonViewer.Show(0.3f, isPlayer:true));


						//自分以外のClientへに行動した事を送信
						RPCManager.instance.pgm.SendRPCTakeOutHandCard(roundDataManager.round, turnNum, cardObj, targetCardObj);

			



					}else{
						// A failed hand play sends targetCardObj back to its position.
						OnInputEventResetpositionHandCard(targetCardObj);
					}

				}else if(turnState == TurnState.DECK_CARD_SELECT){

					bool issuccess = false;

					// The target's state decides the play: onto a field card, onto an empty field
					// slot, or, if the open deck card itself was the target, an automatic match.
					if(targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD){
						bool isWinning = WinningHandData.IsTakeOutCardWinning(cardObj, targetCardObj, dicGetCardViewer[currentPlayer].dicCardList, fieldCardViewer.fieldGetCards);
						issuccess = fieldCardViewer.TakeOutDeckCard2Field(cardObj, targetCardObj, TakeOutType.TAKEOUT_TYPE_AUTO, isWinning);
					}else if(targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON){
						issuccess = fieldCardViewer.TakeOutDeckCard2FieldEmpty(cardObj, targetCardObj, TakeOutType.TAKEOUT_TYPE_AUTO);
					}else if(targetCardObj.cardState == CardObject.CardState.CARD_STATE_DECK_OPEN){

						List<CardObject> matchingCardList = fieldCardViewer.GetMatchingFieldCardList(cardObj);

						if(matchingCardList.Count == 0){	//場に合致するカードがない

							// With no match the deck card goes to an empty spot. targetCardObj
							// stays unchanged here and in the one-match branch, so the RPC sends
							// the tapped target.
							issuccess = fieldCardViewer.TakeOutDeckCard2FieldEmpty(cardObj, null, TakeOutType.TAKEOUT_TYPE_AUTO);
							
						}else if(matchingCardList.Count == 1){	//場に合致するカードが一枚
							bool isWinning = WinningHandData.IsTakeOutCardWinning(cardObj, matchingCardList[0], dicGetCardViewer[currentPlayer].dicCardList, fieldCardViewer.fieldGetCards);
							issuccess = fieldCardViewer.TakeOutDeckCard2Field(cardObj, matchingCardList[0], TakeOutType.TAKEOUT_TYPE_AUTO, isWinning);

						}else{									//場札に合致するカードが2枚
							// With two or more matches the lowest monthIndex wins. For matches
							// with monthIndex 7 and 3, the 3 is chosen. Because the test is strict
							// >, ties keep the earlier card in the list.
							CardObject min = null;
							foreach(CardObject obj in matchingCardList){
								if(min == null || min.cardInfo.monthIndex > obj.cardInfo.monthIndex){
									min = obj;
								}
							}
							// Overwriting targetCardObj makes the RPC below send the card that was
							// actually chosen.
							targetCardObj = min;
							bool isWinning = WinningHandData.IsTakeOutCardWinning(cardObj, min, dicGetCardViewer[currentPlayer].dicCardList, fieldCardViewer.fieldGetCards);
							issuccess = fieldCardViewer.TakeOutDeckCard2Field(cardObj, min, TakeOutType.TAKEOUT_TYPE_AUTO, isWinning);


						}
					}


					if(issuccess){
						if(!cpuPlayFlg){
							if(timeLimitViewer != null) StartCoroutine( timeLimitViewer.Hide(0.15f) );
						}

						turnState = TurnState.DECK_CARD_TAKE_OUT;

						canProcyFlg = false;

						SetAllCardTmpHitDisable(true);
						// The played card loses its hit too, on top of the temporary disable for
						// all cards.
						cardObj.SetHitEnable(false);

						GameInputManager gameInputManager = this.gameObject.GetComponent<GameInputManager>();
						gameInputManager.OnUpCard(null);

						deckCardViewer.RemoveCard(cardObj);

						StartCoroutine(selectCardActionViewer.HideDeckAction());

						StartCoroutine(stampButtonViewer.Show(0.3f, isPlayer:true));



						//自分以外のClientへに行動した事を送信
						RPCManager.instance.pgm.SendRPCTakeOutDeckCard(roundDataManager.round, turnNum, cardObj, targetCardObj);

					}else{
						// A failed deck play snaps the card back into the deck.
						deckCardViewer.ResetPosition(cardObj);
					}


				}

			}else{
				// Input made outside the local player's turn cancels the selection and releases
				// the held card.
				OnInputEventCancelSelectCard(cardObj);
				GameInputManager gameInputManager = this.gameObject.GetComponent<GameInputManager>();
				gameInputManager.OnUpCard(null);
			}


		}else if(playerData.isSpectator()){		//観戦者
			
		}
	}


	//手で持っているカードを元に、場の正しい場所に戻す。
	public void OnInputEventResetpositionFieldCard(CardObject cardObj){
		// Only field cards are returned; any other state is ignored.
		if(cardObj.cardState != CardObject.CardState.CARD_STATE_FIELD)	return;

		// Uses 2f, where the end of a drag uses 0.2f for the same call.
		fieldCardViewer.ResetPosition(cardObj, 2f, 0);
	}


	public void OnInputEventScaleUpGetCard(PlayerType playerType, CardObject cardObj){
		dicGetCardViewer[playerType].SetGetCardScaleUp(cardObj.cardInfo.cardType);
	}


	public void OnInputEventScaleBackGetCard(){
		// Runs over every PlayerType value, so both players' get-card areas scale back.
		foreach(PlayerType playerType in System.Enum.GetValues(typeof(PlayerType)) ){
			dicGetCardViewer[playerType].SetGetCardScaleBack();
		}
	}



	public void OnInputEventStartDragCard(CardObject cardObj){

		if(cardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT){
			cardObj.SelectScale(true);
		}

		if(cardObj.cardState== CardObject.CardState.CARD_STATE_FIELD){
			MyTween tween = cardObj.SelectScale(true);
			// Clears the completion callback of the scale tween for field cards, while hand cards
			// keep theirs.
			tween.OnFinish = null;
		}

	}


	public void OnInputEventMoveDragCard(CardObject cardObj, Vector3 vec){

		// Enemy-hand cards move against the input: a delta of (5,0,0) becomes (-5,0,0). Every
		// other state moves as given.
		if (cardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT) {
				}else if (cardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_HAND) {
						vec *= -1f;
				}
			
		cardObj.transform.localPosition = cardObj.transform.localPosition + vec;

	}










	public void OnInputEventEndDragCard(CardObject cardObj){
		if(cardObj.cardState == CardObject.CardState.CARD_STATE_FIELD){
			fieldCardViewer.ResetPosition(cardObj, 0.2f, 0);
		}else if(cardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_HAND){
			// The whole enemy hand is re-laid out, not just the dragged card.
			dicHandViewer[PlayerType.ENEMY].ResetPosition(true);
		}
	}


	/// <summary>
	/// Returns the first hand card in HAND_SELECT, or the open deck card, and only for a player
	/// while state is MY_TURN. Otherwise it returns null.
	/// </summary>
	public CardObject OnInputEventGetSelectCard (){

		CardObject selectedCardObj = null;

		GamePlayerData playerData = RPCManager.instance.pgm.myPlayerData;
		// Returns null before anything is read if there is no local player data.
		if(playerData==null){
			return	selectedCardObj;
		}

		if( playerData.isPlayer() ){		//自分の手札を出した

			if(state == State.MY_TURN){

				if(turnState == TurnState.HAND_CARD_SELECT){

					foreach(CardObject cardObj in dicHandViewer[PlayerType.MY].cards){

						if(cardObj.cardState != CardObject.CardState.CARD_STATE_HAND_SELECT) continue;

						selectedCardObj = cardObj;
						break;
					}

				}else if(turnState == TurnState.DECK_CARD_SELECT){

					selectedCardObj = deckCardViewer.GetOpenCard();
				}
			}
		}else if(playerData.isSpectator()){		//観戦者
			
		}

		return selectedCardObj;
	}





	public void OnMasterClientSwitched(PhotonPlayer newMasterClient){

		if(Debug.isDebugBuild){
		DebugProgressInfo.instance.AppendLine("OnMasterClientSwitched newMasterClient id:" + newMasterClient.ID + " self:" + (newMasterClient.ID == PhotonNetwork.player.ID) + " state:"+ this.state);
		}

		// Acts only when this client becomes the new master.
		if(newMasterClient.ID == PhotonNetwork.player.ID){

			// When only one player's data remains, the room custom properties are reset.
			if(RPCManager.instance.pgm.GetGamePlayerDataList().Count == 1){
				InitOnlineRoomCustomProperties();
			}

			// A switch during CHECK_STATE turns off CPU play and ends the game.
			if(state == State.CHECK_STATE){
				cpuPlayFlg = false;
				ChangeState(State.GAME_END);
			}
		}
	}




	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer){

	}


	public static IEnumerator Fade(float alpha, float time){
		// Ends at once when there is no fader; otherwise it starts the fade and waits the full
		// time in seconds.
		if(nguiAllFade ==null)yield break;
		nguiAllFade.Fade(alpha, time, 0f);
		yield return new WaitForSeconds(time);
	}



	public static int GetRoundMax(){
		// Gives 0 when no controller instance exists.
		if(instance == null)	return 0;
		return instance.roundDataManager.GetRoundMax();
	}
}
