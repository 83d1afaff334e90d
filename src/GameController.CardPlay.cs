/*
 * Applies the other side's received actions, runs the handlers that counter events unlock, scores
 * captured cards into winning hands and plays the timed coroutine effects for round start, round
 * end, game end, continuing and winning hands. A received action is applied only if its
 * transaction id, round and turn number match the local values. Every card placement goes through
 * TakeOutCard, which picks a field target and delegates to fieldCardViewer; on success the turn
 * state moves from HAND_CARD_SELECT to HAND_CARD_TAKE_OUT or from DECK_CARD_SELECT to
 * DECK_CARD_TAKE_OUT. CheckWinningHand then starts the winning effect, ends the round as a draw,
 * or increments turnNum and passes the turn. The methods share turnState, currentPlayer, turnNum,
 * resultType and several dictionaries keyed by PlayerType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class GameController : Photon.MonoBehaviour, GameInputManager.InputEventListner {
	// 相手の行動を実行
	private void ExecOtherPlayerAction( List<PhotonGameManager.ReceiveData> receiveDataList , List<PhotonGameManager.ReceiveData> removeReceiveDataList ){
		// Each entry's data is a List<object> holding transaction id, round and turn, plus card
		// index and target index for the two take-out keys. Every branch that handles an entry
		// ends with break, so at most one action is applied per call. Entries whose key does not
		// fit the current turnState, or that arrive while the dialog is hidden, are not added to
		// removeReceiveDataList.
		PhotonGameManager pgm = RPCManager.instance.pgm;

		foreach (PhotonGameManager.ReceiveData rdata in receiveDataList ){
			// This key is acted on only after the deck card has been placed and while koikoiDialog
			// is active; otherwise the entry is left for a later call.
			if( rdata.key==PhotonGameManager.ReceiveDataKey.KOI_KOI ){
				if( turnState==TurnState.DECK_CARD_TAKE_OUT ){// 山札から場に出した後
					if( koikoiDialog.gameObject.activeSelf ){
						List<object> dataList = (List<object>)rdata.data;
						string gameTransactionId = (string)dataList[0];
						int round = (int)dataList[1];
						int turnVal = (int)dataList[2];

						// A message from an earlier turn is only logged. For example, data with
						// turn 5 arriving when turnNum is already 6 fails this check even if the
						// id and round match.
						if( pgm.gameTransactionId.Equals( gameTransactionId ) && roundDataManager.round == round && turnNum==turnVal ){
							onKoiKoiButton();
						}else{
							DebugProgressInfo.instance.AppendLine("[KOI_KOI] error gameTransactionId:" + gameTransactionId+"/"+pgm.gameTransactionId + " round:" + round + "/" + roundDataManager.round + " turn:" + turnVal+"/"+turnNum);
						}

						// The entry is removed whether or not the check passed, so a mismatched
						// message is used up rather than kept.
						removeReceiveDataList.Add( rdata );
						break;
					}
				}
			}else if( rdata.key==PhotonGameManager.ReceiveDataKey.AGARI ){
				if( turnState==TurnState.DECK_CARD_TAKE_OUT ){// 山札から場に出した後
					if( koikoiDialog.gameObject.activeSelf ){
						List<object> dataList = (List<object>)rdata.data;
						string gameTransactionId = (string)dataList[0];
						int round = (int)dataList[1];
						int turnVal = (int)dataList[2];

						if( pgm.gameTransactionId.Equals( gameTransactionId ) && roundDataManager.round == round && turnNum==turnVal ){
							onAgariButton();
						}else{
							DebugProgressInfo.instance.AppendLine("[AGARI] error gameTransactionId:" + gameTransactionId+"/"+pgm.gameTransactionId + " round:" + round + "/" + roundDataManager.round + " turn:" + turnVal+"/"+turnNum);
						}

	                	removeReceiveDataList.Add( rdata );
						break;
					}
				}
			}else if( rdata.key==PhotonGameManager.ReceiveDataKey.TAKEOUT_HAND_CARD ){
				if( turnState==TurnState.HAND_CARD_SELECT ){// ターンで手持ちカードをめくれる状態
					List<object> dataList = (List<object>)rdata.data;
					string gameTransactionId = (string)dataList[0];
					int round = (int)dataList[1];
					int turnVal = (int)dataList[2];
					// Index 3 is the played card and index 4 the card it is aimed at; both are
					// resolved through CardObject.GetCardObject.
					int cardIndex = (int)dataList[3];
					int targetCardIndex = (int)dataList[4];

					if( pgm.gameTransactionId.Equals( gameTransactionId ) && roundDataManager.round == round && turnNum==turnVal ){
						// cardObj
						CardObject cardObj = CardObject.GetCardObject( cardIndex );
						CardObject targetCardObj = CardObject.GetCardObject( targetCardIndex );

						// The message is dropped if either index does not resolve or the card is
						// not in the current player's hand, yet it is still removed below.
						if( cardObj!=null && targetCardObj!=null && dicHandViewer[currentPlayer].cards.Contains( cardObj ) ){// 手番プレイヤーの手札のカードのみ受け付ける
							// Setting HAND_SELECT first matters when the target is the card
							// itself: TakeOutCard then takes its auto-match branch for hand-select
							// cards.
							cardObj.ChangeState( CardObject.CardState.CARD_STATE_HAND_SELECT );
							TakeOutOtherHandCard( cardObj , targetCardObj );
						}
					}else{
						// Unlike the KOI_KOI and AGARI branches, mismatches here are logged only
						// in debug builds.
						if (Debug.isDebugBuild) {

							DebugProgressInfo.instance.AppendLine("[TAKEOUT_HAND_CARD] error gameTransactionId:" + gameTransactionId+"/"+pgm.gameTransactionId + " round:" + round + "/" + roundDataManager.round + " turn:" + turnVal+"/"+turnNum + " cardIndex:" + cardIndex + " targetCardIndex:" + targetCardIndex);

						}
					}

	                removeReceiveDataList.Add( rdata );

	                // Both hands lose hit detection and OnUpCard(null) is called after any handled
	                // hand action, including a rejected one.
	                dicHandViewer[PlayerType.MY].ChangeHitEnableAll(false);
	                dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll(false);
	                GameInputManager gim = this.gameObject.GetComponent<GameInputManager>();
	                gim.OnUpCard( null );
					break;
				}
			}else if( rdata.key==PhotonGameManager.ReceiveDataKey.TAKEOUT_DECK_CARD ){
				if( turnState==TurnState.DECK_CARD_SELECT ){// 山札からめくった後
					List<object> dataList = (List<object>)rdata.data;
					string gameTransactionId = (string)dataList[0];
					int round = (int)dataList[1];
					int turnVal = (int)dataList[2];
					int cardIndex = (int)dataList[3];
					int targetCardIndex = (int)dataList[4];

					if( pgm.gameTransactionId.Equals( gameTransactionId ) && roundDataManager.round == round && turnNum==turnVal ){
						// cardObj
						CardObject cardObj = CardObject.GetCardObject( cardIndex );
						CardObject targetCardObj = CardObject.GetCardObject( targetCardIndex );

						// The card must still be the deck's open card. targetCardObj may be null
						// here, in which case TakeOutDeckCard uses the card itself as its target.
						if( cardObj!=null && cardObj==deckCardViewer.GetOpenCard() ){// ごく稀に別カードが取り出されている不具合があるから再チェック
							TakeOutDeckCard( cardObj , targetCardObj );
						}
					}else{
						if (Debug.isDebugBuild) {
							DebugProgressInfo.instance.AppendLine("[TAKEOUT_DECK_CARD] error gameTransactionId:" + gameTransactionId+"/"+pgm.gameTransactionId + " round:" + round + "/" + roundDataManager.round + " turn:" + turnVal+"/"+turnNum + " cardIndex:" + cardIndex + " targetCardIndex:" + targetCardIndex);
						}
					}

	                removeReceiveDataList.Add( rdata );

	                // The enemy-action display is hidden only for a playing user, not a spectator.
	                if( RPCManager.instance.pgm.myPlayerData.isPlayer() ){
		                StartCoroutine( selectCardActionViewer.HideEnemyAction() );
	                }
	                dicHandViewer[PlayerType.MY].ChangeHitEnableAll(false);
	                dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll(false);
	                GameInputManager gim = this.gameObject.GetComponent<GameInputManager>();
	                gim.OnUpCard( null );
					break;
				}
			}
		}
	}

	// カウンターイベント発見
	private void CanCounterEvent( List<CounterEventManager.CounterEventType> typeList ){
		CounterEventManager cem = CounterEventManager.instance;

		foreach (CounterEventManager.CounterEventType cet in typeList ) {
			// The counter is cleared before its handler runs, so each time an event is ready its
			// handler runs once per call. Handlers can queue new counters: TakeOutOtherHandCard
			// adds GAME_CHECK_WINNING_HAND.
			if( cem.CanEvent(cet) ){
		      	cem.ClearCounter( cet );
		      	switch (cet) {
					case CounterEventManager.CounterEventType.GAME_START_DEAL:
		                // Dealing only raises dealFlg here; the deal itself is driven elsewhere
		                // through that flag.
		                dealFlg = true;
		                break;
		            case CounterEventManager.CounterEventType.GAME_START_OPEN_DECK:
						StartOpenDeck();
						break;
					case CounterEventManager.CounterEventType.GAME_END_OPEN_DECK:
	                    EndOpenDeck();
	                    break;
					case CounterEventManager.CounterEventType.GAME_GET_FIELD_GET_CARD:
	                    GetFieldGetCard();
	                    break;
					case CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND:
						if( Debug.isDebugBuild ){
							DebugProgressInfo.instance.AppendLine("CanCounterEvent GAME_CHECK_WINNING_HAND");
						}
	                    CheckWinningHand();
	                    break;
			    }
			}
		}
	}

    private void StartOpenDeck() {
        // Both hands stop taking hits before the deck card is turned, so no hand card can be
        // played during the flip.
        dicHandViewer[PlayerType.MY].ChangeHitEnableAll( false );
        dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll( false );
        deckCardViewer.OpenCard();
    }

    private void EndOpenDeck() {
        // turnState must be DECK_CARD_SELECT before TakeOutDeckCard, because TakeOutCard chooses
        // its branch from turnState.
        turnState = TurnState.DECK_CARD_SELECT;
        canProcyFlg = true;

        CardObject cardObj = deckCardViewer.GetOpenCard();
        // With no target, the open card is its own target, which leads to auto-placement. If
        // placement succeeds, turnState becomes DECK_CARD_TAKE_OUT. If several field cards match
        // and no CPU choice applies, it stays DECK_CARD_SELECT and the checks below show the
        // choice UI.
        TakeOutDeckCard( cardObj );

        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
        if ( myPlayerData!=null && myPlayerData.isPlayer()) {
            // The turnState test is what detects that auto-placement failed and the local user
            // must pick a field card.
            if (state == State.MY_TURN && turnState==TurnState.DECK_CARD_SELECT ) {
            	// フェードアウトさせます
            	fadeObj.Fade(0.0f, 0.3f, 0);
            	SetAllCardTmpHitDisable(false);

            	// タイムリミット設定
            	if( !cpuPlayFlg && timeLimitViewer!=null ){
            		// The 20-second limit applies only when a person plays, not in CPU play.
            		StartCoroutine( timeLimitViewer.Show(20f, 0.15f ) );
            	}

            	//カードをめくるところでプレイヤーアクションを表示する
            	StartCoroutine(selectCardActionViewer.ShowDeckAction());

            	StartCoroutine( stampButtonViewer.Hide(0.1f) );
            }else if (state == State.ENEMY_TURN && turnState==TurnState.DECK_CARD_SELECT ) {
            	SetAllCardTmpHitDisable(false);
            	StartCoroutine(selectCardActionViewer.ShowEnemyAction());
            }
        }
    }

    private void GetFieldGetCard() {
        GetCardViewer gCardViewer = dicGetCardViewer[currentPlayer];
        // The cards captured from the field go to the current player's pile, and the field's
        // capture list is then emptied so it does not carry over.
        gCardViewer.AddCard(fieldCardViewer.fieldGetCards);
        fieldCardViewer.ClearGetFieldCard();
    }

    private void CheckWinningHand() {
        // Hands are recomputed from everything the current player has captured, so the scoring
        // below covers the full pile each time, not just the newest capture.
        dicWinningData[currentPlayer] = WinningHandData.GetWinningHandDataList(dicGetCardViewer[currentPlayer].dicCardList,true);

        List<WinningHandData> effectList = new List<WinningHandData>();
        foreach (WinningLabel wLabel in dicWinningLabel[currentPlayer].Values) {
            wLabel.SetHide();
        }

        //　獲得した表示用のスコアを計算
        int totalPoint = 0;
        foreach (WinningHandData whData in dicWinningData[currentPlayer]) {
        	// Hands with reachFlg set score nothing and trigger no effect; they still get a label
        	// below. With canAddPoint each card past successNum adds one point. For example, point
        	// 1, successNum 5 and 7 cards gives 1 + (7 - 5) = 3.
        	if( !whData.reachFlg ){
	            if (whData.info.canAddPoint) {
	                totalPoint += whData.info.point + (whData.cards.Count - whData.info.successNum);
	            } else {
	                totalPoint += whData.info.point;
	            }

				// dicWinningTypeValue keeps the highest card count already announced per hand
				// type. A new type, or a canAddPoint type that grew (recorded 5, now 6), is added
				// to effectList and its count is updated. An unchanged count triggers nothing.
				if( !dicWinningTypeValue[currentPlayer].ContainsKey( whData.type ) ){
					dicWinningTypeValue[currentPlayer].Add( whData.type , whData.cards.Count );
					effectList.Add( whData );
				}else{
					if( whData.info.canAddPoint ){
						if( dicWinningTypeValue[currentPlayer][whData.type] < whData.cards.Count){
							dicWinningTypeValue[currentPlayer][whData.type] = whData.cards.Count;
							effectList.Add( whData );
						}
					}
				}
			}

            // Labels are created once per hand type and reused, and every hand, including reach
            // ones, gets one.
            if (!dicWinningLabel[currentPlayer].ContainsKey(whData.type)) {
                WinningLabel whLabel = WinningLabel.CreateObject(uiPanel.gameObject, false);
                dicWinningLabel[currentPlayer].Add(whData.type, whLabel);
            }
            dicWinningLabel[currentPlayer][whData.type].SetData(whData);
        }

        // Doubling compounds. A total of 8 becomes 16, and 32 if the opponent's koikoi count is
        // above zero. A total of 6 stays 6 unless the opponent's count doubles it to 12.
        if (totalPoint >= 7) {
        	// 7文以上で倍
            totalPoint *= 2;
        }

        if (currentPlayer == PlayerType.MY) {
            if (dicKoiKoiCnt[PlayerType.ENEMY] > 0) {
            	// 相手が現状こいこい中
                totalPoint *= 2;
            }
        } else {
            if (dicKoiKoiCnt[PlayerType.MY] > 0) {
            	// 相手が現状こいこい中
                totalPoint *= 2;
            }
        }

        // 取得数の出力
        SetCountWinningLabel( currentPlayer , CardObject.CardType.CARD_TYPE_TANE, WinningHandData.WinningHandType.TANE );
        // Count labels are shown only for card types of which the player holds at least one card;
        // see SetCountWinningLabel.
        SetCountWinningLabel( currentPlayer , CardObject.CardType.CARD_TYPE_TAN, WinningHandData.WinningHandType.TAN );
        SetCountWinningLabel( currentPlayer , CardObject.CardType.CARD_TYPE_KASU, WinningHandData.WinningHandType.KASU );

        // ラベルの座標決定
        Dictionary<int, int> posCntList = new Dictionary<int, int>(){
            { 0 , 0 }
          , { 1 , 0 }
          , { 2 , 0 }
          , { 3 , 0 }
        };
        // Visible labels are stacked per position group in dictionary order: the first label with
        // labelPosIndex 2 gets slot 0, the next slot 1. Only groups 0 to 3 exist in posCntList.
        foreach (KeyValuePair<WinningHandData.WinningHandType, WinningLabel> kvp in dicWinningLabel[currentPlayer] ) {
            if( kvp.Value.isStateHide() ){
                continue;
            }
            int posIndex = WinningHandData.WINNINGHAND_INFO[kvp.Key].labelPosIndex;
            kvp.Value.SetPos( currentPlayer , posIndex , posCntList[posIndex]++ );
        }

        // ぎりぎり判定
        foreach (PlayerType pType in System.Enum.GetValues(typeof(PlayerType))) {
        	// For each player pType, the opponent's reach hands are checked. If pType already
        	// holds cards that hand needs, per CheckHasWinningNeedCards, the opponent's label is
        	// marked with SetNgData. A player with no computed hands yet has null data and is
        	// skipped.
        	PlayerType targetPlayer = pType==PlayerType.MY ? PlayerType.ENEMY : PlayerType.MY;
	        if( dicWinningData[targetPlayer]!=null ){
	        	foreach (WinningHandData whData in dicWinningData[targetPlayer]) {
	        		if( !whData.reachFlg ){
	        			continue;
	        		}

	        		if( whData.CheckHasWinningNeedCards( dicGetCardViewer[pType].dicCardList ) ){
	        			dicWinningLabel[targetPlayer][whData.type].SetNgData();
	        		}
	        	}
	        }
        }

        // A new or grown hand on the last hand card ends the round with a fixed result and no
        // continue dialog. Otherwise the dialog is offered after the effects.
        if (effectList.Count > 0) {
            if( dicHandViewer[currentPlayer].cards.Count == 0 ){
            	resultType = (currentPlayer==PlayerType.MY) ? ResultType.WIN : ResultType.LOSE;
            	StartCoroutine(StartWinningAnime(effectList, false, totalPoint));
            }else{
            	StartCoroutine(StartWinningAnime(effectList, true, totalPoint));
            }
        } else {
	        // With no new hand, the round is a draw only when both hands are empty. Otherwise
	        // turnNum advances and the turn passes.
	        if( dicHandViewer[PlayerType.MY].cards.Count == 0 &&dicHandViewer[PlayerType.ENEMY].cards.Count == 0 ){
	        	resultType = ResultType.DRAW;
            	StartCoroutine(StartEndRoundAnime());
	        }else{
		        turnNum++;
		        ChangeState(currentPlayer == PlayerType.MY ? State.ENEMY_TURN : State.MY_TURN);
		    }
        }
    }

    private void SetCountWinningLabel(PlayerType playerType, CardObject.CardType cardType, WinningHandData.WinningHandType winningType) {
        // Nothing is created or updated while the player holds no card of this type, so an
        // existing label keeps its last data.
        if ( dicGetCardViewer[playerType].dicCardList[cardType].Count > 0) {
            if (!dicWinningLabel[playerType].ContainsKey(winningType)) {
                WinningLabel whLabel = WinningLabel.CreateObject(uiPanel.gameObject, false);
                dicWinningLabel[playerType].Add(winningType, whLabel);
            }
            dicWinningLabel[playerType][winningType].SetCountData(winningType, dicGetCardViewer[playerType].dicCardList[cardType].Count);
        }
    }

    /**
     * ゲーム開始演出
     */
    IEnumerator StartStartAnime(PlayerType startPlayer) {
        // The 1.7-second wait happens only if the effect object was created; otherwise the turn
        // starts at once.
        float waitTime = 1.7f;
        GameObject effectObj = effectManager.PlayAnimetion(GameEffectManager.EffectType.CALL);
        if (effectObj != null) {
            SoundManager.instance.PlayJingle(SoundManager.JingleType.EFFECT, 1f, 0f, true);
            yield return new WaitForSeconds(waitTime);
            effectObj.SetActive(false);
        }

        // 手札表示
        foreach (PlayerType playerType in System.Enum.GetValues(typeof(PlayerType))) {
            dicGetMonViewer[playerType].SetMonValue( roundDataManager.GetTargetPlayerResultData( playerType ).getMonNum );
        	StartCoroutine( dicGetMonViewer[playerType].Show( 0.3f ) );

        	// SetWinningChainViewer runs once per player type in this loop.
        	SetWinningChainViewer();
        	StartCoroutine( dicWinningChainViewer[playerType].Show( 0.3f ) );
        }

		dicGameLight[GameLightObj.LightType.FIELD].SetView( true , true );

        if (startPlayer == PlayerType.MY) {
            // 親はMY
            ChangeState(State.MY_TURN);
        } else {
            // 親はENEMY
            ChangeState(State.ENEMY_TURN);
        }
    }


    /**
     * ラウンド終了演出
     */
    IEnumerator StartEndRoundAnime() {
        float waitTime = 1.7f;

        // The variant number is 2 plus the current round, so each round can use its own call
        // effect.
        GameObject effectObj = effectManager.PlayAnimetion(GameEffectManager.EffectType.CALL,(2+roundDataManager.round) );
        if (effectObj != null) {
        	// ユーザアイコン処理を別のコルーチンで実行
        	StartCoroutine( StartEndRoundAnimeUserIcon() );

            SoundManager.instance.PlayJingle(SoundManager.JingleType.EFFECT, 1f, 0f, true);
            yield return new WaitForSeconds(waitTime);
            effectObj.SetActive(false);
        }

        // After the last round the game-end effect finishes first; GAME_RESULT follows in every
        // case.
        if (roundDataManager.round == roundDataManager.GetRoundMax()) {
            // ゲーム終了なら
            yield return StartCoroutine(StartEndAnime());
        }

        ChangeState(State.GAME_RESULT);
    }

    /**
     * ラウンド終了演出（ユーザアイコン）
     */
    IEnumerator StartEndRoundAnimeUserIcon() {
    	// No winner icon is shown on a draw, but the texture is still cleared at the end.
    	if( resultType != GameController.ResultType.DRAW ){
	        GamePlayerData myPlayer = RPCManager.instance.pgm.myPlayerData;
	        GamePlayerData player1 = RPCManager.instance.pgm.playerData1;
	        GamePlayerData player2 = RPCManager.instance.pgm.playerData2;

	        string winnerUserId = string.Empty;
	    	if( player1 != null && player2 != null ){
	        	// A playing user who won is the winner, and on a loss the winner is whichever of
	        	// player1 and player2 has another userId. For a spectator, WIN maps to player2 and
	        	// anything else to player1.
	        	if( myPlayer.isPlayer() ){
	        		if( resultType == GameController.ResultType.WIN ){
	        			winnerUserId = myPlayer.userId;
	        		}else{
	        			winnerUserId = !myPlayer.userId.Equals( player1.userId ) ? player1.userId : player2.userId;
	        		}
	        	}else{
	        		winnerUserId = ( resultType == GameController.ResultType.WIN ) ? player2.userId : player1.userId;
	        	}
			}

			// winnerUserIdにユーザID
			if( !string.IsNullOrEmpty(winnerUserId) ){
        		Texture2D icon = UserIconCache.instance.GetUserIcon( winnerUserId );
        		// If the cache has no icon for the winner, the default icon is used instead; if
        		// that is also missing, the animation is skipped.
        		if( icon == null ){
        			icon = UserIconCache.instance.GetDefaultIcon();
        		}

	            if( icon != null ){
	            	// The icon starts invisible at zero scale, then fades in while scaling to 3.5
	            	// over 0.7 s and holds until 1.2 s. It then fades out while scaling to 4 over
	            	// 0.5 s, and the coroutine waits 0.7 s.
	            	winnerUserIcon.SetAlpha( 0f );
	            	winnerUserIcon.SetTex( icon );
	                winnerUserIcon.SetSize( 128 , 128 );
	                winnerUserIcon.transform.localScale = Vector3.zero;

	           		winnerUserIcon.Fade( 1f , 0.7f );
	                MyTween tween = MyTween.Add(winnerUserIcon.gameObject, 0.7f, 0f, MyTween.Loop.ONCE);
	                tween.Scale( Vector3.one * 3.5f );

	                yield return new WaitForSeconds(1.2f );

	           		winnerUserIcon.Fade( 0f , 0.7f );
	                tween = MyTween.Add(winnerUserIcon.gameObject, 0.5f, 0f, MyTween.Loop.ONCE);
	                tween.Scale( Vector3.one * 4f );

	                yield return new WaitForSeconds(0.7f );
	            }
	        }
	    }

        winnerUserIcon.SetTex(null);
    }


    /**
     * ゲーム終了演出
     */
    IEnumerator StartEndAnime() {
        float waitTime = 1.7f;
        // The game-end call effect uses variant 2, and the player icon cursor is faded out before
        // the coroutine ends.
        GameObject effectObj = effectManager.PlayAnimetion(GameEffectManager.EffectType.CALL,2);
        if (effectObj != null) {
            SoundManager.instance.PlayJingle(SoundManager.JingleType.EFFECT, 1f, 0f, true);
            yield return new WaitForSeconds(waitTime);
            effectObj.SetActive(false);
        }

        // ユーザアイコン
        yield return StartCoroutine(HidePlayerIconCursor());
    }

    /**
     * こいこい演出
     */
    IEnumerator StartKoiKoiAnime() {
        float waitTime = 1.7f;
        // After the continue effect, turnNum advances and the turn passes to the other player. It
        // matches the non-winning path at the end of CheckWinningHand.
        GameObject effectObj = effectManager.PlayAnimetion(GameEffectManager.EffectType.CALL,1 );
        if (effectObj != null) {
            SoundManager.instance.PlayJingle(SoundManager.JingleType.EFFECT, 1f, 0f, true);
            yield return new WaitForSeconds(waitTime);
            effectObj.SetActive(false);
        }

        turnNum++;
        ChangeState(currentPlayer == PlayerType.MY ? State.ENEMY_TURN : State.MY_TURN);
    }

    /**
     * 役演出
     */
    IEnumerator StartWinningAnime(List<WinningHandData> winnigList, bool koikoiDialogFlg, int totalPoint) {
        float waitTime = 1.7f;
        // Effects play one after another, 1.7 s each, so three new hands delay the dialog or round
        // end by about 5.1 s.
        foreach (WinningHandData winning in winnigList) {
            GameObject effectObj = effectManager.PlayAnimetion(GameEffectManager.EffectType.WINNING,(int)winning.type );
            if (effectObj != null) {
                SoundManager.instance.PlayJingle(SoundManager.JingleType.EFFECT, 1f, 0f, true);
                yield return new WaitForSeconds(waitTime);
                effectObj.SetActive(false);
            }
        }

        // koikoiDialogFlg is false only when the scoring player emptied their hand; the round then
        // ends without a dialog.
        if (koikoiDialogFlg) {
            OpenKoiKoiConfirmDialog(totalPoint);
        } else {
            StartCoroutine(StartEndRoundAnime());
        }
    }

    /**
     * 山札から場に出す
     */
    private void TakeOutDeckCard(CardObject cardObj , CardObject targetCard = null ) {

        // Matching field cards are highlighted before placement, whether or not placement
        // succeeds.
        fieldCardViewer.SetActiveMatchingFieldCard(cardObj);

        bool takeOutFlg;
        if( targetCard!=null ){
        	takeOutFlg = TakeOutCard( cardObj , targetCard , TakeOutType.TAKEOUT_TYPE_SELECT );
        }else{
        	// The card serves as its own target. Its deck-open state makes TakeOutCard pick the
        	// field card itself.
        	takeOutFlg = TakeOutCard( cardObj , cardObj , TakeOutType.TAKEOUT_TYPE_SELECT );
        }

        // 場から取得した
        // エフェクト追加
        if (takeOutFlg) {
            // canProcyFlg is cleared and temporary hit detection disabled once a card has really
            // been placed.
            turnState = TurnState.DECK_CARD_TAKE_OUT;
			canProcyFlg = false;

            SetAllCardTmpHitDisable(true);

            // The card leaves the deck only on success; on failure it stays open for the player's
            // choice.
            deckCardViewer.RemoveCard(cardObj);
        }
    }

    /**
     * 相手が手持ちのカードを場に出す
     */
    private void TakeOutOtherHandCard(CardObject cardObj , CardObject targetCardObj ) {
    	// Remote hand plays apply on the enemy's turn, or on MY's turn when the local user only
    	// spectates; otherwise the call does nothing.
    	bool condition = ( currentPlayer == PlayerType.ENEMY ||(currentPlayer == PlayerType.MY && RPCManager.instance.pgm.myPlayerData.isSpectator()) );
	    if( condition && turnState==TurnState.HAND_CARD_SELECT ){
	        bool tof = TakeOutCard( cardObj , targetCardObj , TakeOutType.TAKEOUT_TYPE_SELECT );

	        // 場から取得した
	        // エフェクト追加
	        if (tof) {
	            turnState = TurnState.HAND_CARD_TAKE_OUT;
				canProcyFlg = false;

				// 取った役判定
				CounterEventManager.instance.AddCounter( CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND );

	            dicHandViewer[currentPlayer].RemoveCard(cardObj);

	            SetAllCardTmpHitDisable(true);

		        playerEntoryFlg = false;
                if (RPCManager.instance.pgm.myPlayerData.isPlayer()) {
                    StartCoroutine(selectCardActionViewer.HideEnemyAction());
                }
	        }
	    }
    }

    /**
     * カードを場に出す。
     * 戻り値:取得した場合にはtrue
     */
    private bool TakeOutCard(CardObject cardObj, CardObject targetCardObj, TakeOutType takeOutType) {
        // Swipes are handed to the overload that takes the drag vector from GameInputManager.
        if (takeOutType == TakeOutType.TAKEOUT_TYPE_SWIPE) {
            GameInputManager gim = this.gameObject.GetComponent<GameInputManager>();
            return TakeOutCard(cardObj, targetCardObj, gim.dragVec);
        }
        bool tof = false;

        //バインディングにより渡したcardObj,targetCardObjに渡した値がきている
        if (turnState == TurnState.HAND_CARD_SELECT) {
            // In the hand phase the branch depends on the target's state: a field card, an empty
            // field slot, or a hand card, which means "pick automatically".
            if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD) {
            	// 場に同じマークのカードが1枚
            	bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , targetCardObj , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                tof = fieldCardViewer.TakeOutHandCard2Field(cardObj, targetCardObj, takeOutType ,tWianingFlg);
            } else if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON) {
                tof = fieldCardViewer.TakeOutHandCard2FieldEmpty(cardObj, targetCardObj, takeOutType);
            } else if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT
            	|| targetCardObj.cardState == CardObject.CardState.CARD_STATE_SELF_HAND 
            	|| targetCardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_HAND ) {

                List<CardObject> list = fieldCardViewer.GetMatchingFieldCardList(cardObj);
                // No match places the card on an empty slot. One match captures it. Several
                // matches go to the loop below.
                if (list.Count==0) {
                    tof = fieldCardViewer.TakeOutHandCard2FieldEmpty(cardObj, null, takeOutType);
                } else if(list.Count==1) {
            		bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , list[0] , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                    tof = fieldCardViewer.TakeOutHandCard2Field(cardObj, list[0], takeOutType , tWianingFlg);
                }else{
            		CardObject maxCardObj = null;
                    foreach (CardObject cObj in list) {
                        // The loop keeps the match with the smallest cardType value, and the first
                        // one on ties. For example, with types 3, 1, 1 the first card of type 1 is
                        // chosen.
                        if (maxCardObj == null || maxCardObj.cardInfo.cardType > cObj.cardInfo.cardType) {
                        	maxCardObj = cObj;
                        }
                    }
            		bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , maxCardObj , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                    tof = fieldCardViewer.TakeOutHandCard2Field(cardObj, maxCardObj, takeOutType , tWianingFlg );
                }
            }
        }else if (turnState == TurnState.DECK_CARD_SELECT) {
            // Deck placements always use TAKEOUT_TYPE_AUTO, whatever the caller's take-out type.
            if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD) {
            	// 場に同じマークのカードが1枚
            	bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , targetCardObj , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                tof = fieldCardViewer.TakeOutDeckCard2Field(cardObj, targetCardObj, TakeOutType.TAKEOUT_TYPE_AUTO,tWianingFlg);
            } else if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON) {
                tof = fieldCardViewer.TakeOutDeckCard2FieldEmpty(cardObj, targetCardObj, TakeOutType.TAKEOUT_TYPE_AUTO);
            } else if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_DECK_OPEN) {
                List<CardObject> list = fieldCardViewer.GetMatchingFieldCardList(cardObj);
                if (list.Count==0) {
                    tof = fieldCardViewer.TakeOutDeckCard2FieldEmpty(cardObj, null, TakeOutType.TAKEOUT_TYPE_AUTO);
                } else if(list.Count==1) {
            		bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , list[0] , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                    tof = fieldCardViewer.TakeOutDeckCard2Field(cardObj, list[0], TakeOutType.TAKEOUT_TYPE_AUTO, tWianingFlg );
                } else if (cpuPlayFlg && currentPlayer == PlayerType.ENEMY) {
            		bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , list[0] , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                    tof = fieldCardViewer.TakeOutDeckCard2Field(cardObj, list[0], TakeOutType.TAKEOUT_TYPE_AUTO, tWianingFlg );
                }else {
                    // どこに入れても良い状態
                    tof = false;
                }
            }
        }

        return tof;
    }

    /**
     * カードを場に出す。
     * 戻り値:取得した場合にはtrue
     */
    private bool TakeOutCard(CardObject cardObj, CardObject targetCardObj, Vector3 swipeVec) {
        // Only the hand phase is handled here. A hand target must be in HAND_SELECT state;
        // SELF_HAND and ENEMY_HAND targets, and every deck case, return false.
        bool tof = false;

        //バインディングにより渡したcardObj,targetCardObjに渡した値がきている
        if (turnState == TurnState.HAND_CARD_SELECT) {
            if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD) {
                // 場に同じマークのカードが1枚
            	bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , targetCardObj , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                tof = fieldCardViewer.TakeOutSwipeHandCard2Field(cardObj, targetCardObj, swipeVec ,tWianingFlg);
            } else if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_FIELD_EMPTY_ON) {
                tof = fieldCardViewer.TakeOutSwipeHandCard2FieldEmpty(cardObj, targetCardObj, swipeVec);
            } else if (targetCardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT) {
                List<CardObject> list = fieldCardViewer.GetMatchingFieldCardList(cardObj);
                if (list.Count==0) {
                    tof = fieldCardViewer.TakeOutSwipeHandCard2FieldEmpty(cardObj, null, swipeVec);
                } else if(list.Count==1) {
            		bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , list[0] , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                    tof = fieldCardViewer.TakeOutSwipeHandCard2Field(cardObj, list[0], swipeVec , tWianingFlg );
                }else{
            		CardObject maxCardObj = null;
                    foreach (CardObject cObj in list) {
                        // Same choice rule as the non-swipe overload: smallest cardType value,
                        // first one on ties.
                        if (maxCardObj == null || maxCardObj.cardInfo.cardType > cObj.cardInfo.cardType) {
                        	maxCardObj = cObj;
                        }
                    }
            		bool tWianingFlg = WinningHandData.IsTakeOutCardWinning( cardObj , maxCardObj , dicGetCardViewer[currentPlayer].dicCardList , fieldCardViewer.fieldGetCards );
                    tof = fieldCardViewer.TakeOutSwipeHandCard2Field(cardObj, maxCardObj, swipeVec , tWianingFlg );
                }
            }
        }else if (turnState == TurnState.DECK_CARD_SELECT) {
            // 山札はスワイプしない
        }

        return tof;
    }

    /**
     * プレイヤーアイコンのカーソル表示
     */
    IEnumerator ShowPlayerIconCursor( GameObject targetGo ){
    	// The cursor sits 14 units above the target icon, and the 0.4-second wait lets the
    	// 0.3-second fade finish.
    	userIconCursor.transform.localPosition = targetGo.transform.localPosition + Vector3.up * 14f;

    	userIconCursor.Fade( 1 , 0.3f );
    	yield return new WaitForSeconds( 0.4f );
    }

    IEnumerator HidePlayerIconCursor(){
        // Any running MyTween on the cursor is cleared before fading out, so it does not keep
        // moving during the fade.
        MyTween tween = userIconCursor.gameObject.GetComponent<MyTween>();
        if( tween !=null ){
            tween.Clear();
            tween = null;
        }
    	userIconCursor.Fade( 0 , 0.3f );
    	yield return new WaitForSeconds( 0.4f );
    }
}
