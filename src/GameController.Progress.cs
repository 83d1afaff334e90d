/*
 * Runs the round flow of the card game scene: the per-frame state dispatch, the win ("agari") or
 * continue ("koikoi") decision dialog and its buttons, gathering every card back into the deck,
 * and the overlay menus. Update first runs common pre-processing, then the handler for the current
 * state, then common post-processing. All three share one received-data list and one removal list,
 * so any step can mark a message as consumed. Opening the decision dialog sets canProcyFlg and
 * disables card hits, and each button handler clears that flag, closes the dialog, records the
 * outcome and starts the matching animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

//*********************************************
// ゲームシーンの進行処理
//*********************************************

public partial class GameController : Photon.MonoBehaviour,
							  GameInputManager.InputEventListner
{
	IEnumerator MovePlayerIconCursor( GameObject targetGo)
	{
		Vector3 targetPos = targetGo.transform.localPosition + (Vector3.up * 14f) ;
		
		// The cursor is tweened to a point 14 units above the target's local position, and the
		// coroutine then waits 0.4 seconds, a little longer than the 0.3 passed to the tween.
		MyTween tween = MyTween.Add(userIconCursor.gameObject, 0.3f, 0, MyTween.Loop.ONCE);
		tween.Move(targetPos, null);
		
		yield return new WaitForSeconds(0.4f );
	}

	//--------------------
	//ゲーム進行処理
	//--------------------
	
	//全カードを山札に移動
	void MoveAllCard2Deck( bool tweenFlg = true)
	{
		deckCardViewer.ClearShuffleFlg();

		//場のカードを移動
		foreach (CardObject card in fieldCardViewer.fieldCards)
		{
			deckCardViewer.AddCard(card, tweenFlg);
		}

		// Besides the loose field cards, cards grouped by month and cards on the field's get pile
		// are also returned to the deck.
		foreach (List<CardObject> cardGroup in fieldCardViewer.dicMonthGroupCardData.Values )
		{
			foreach (CardObject card in cardGroup )
			{
				deckCardViewer.AddCard(card, tweenFlg);
			}
		}

		foreach (CardObject card in fieldCardViewer.fieldGetCards )
		{
			deckCardViewer.AddCard(card, tweenFlg);
		}

		// Init is called only after every field collection has been read, so each card is handed
		// to the deck first.
		fieldCardViewer.Init();

		//手札のカードを移動
		foreach ( HandCardViewer viewer in dicHandViewer.Values )
		{
			foreach (CardObject card in viewer.cards)
			{
				deckCardViewer.AddCard(card, tweenFlg);
			}

			// Each hand viewer is reset with its own playerType once its cards have been moved
			// out.
			viewer.Init(viewer.playerType);
		}

		//取り札のカードを移動
		foreach ( GetCardViewer viewer in dicGetCardViewer.Values)
		{
			foreach ( List<CardObject> cardList in viewer.dicCardList.Values )
			{
				foreach (CardObject card in cardList)
				{
					deckCardViewer.AddCard(card, tweenFlg);
				}
			}

			// Captured cards sit in one list per key of dicCardList, and every list is emptied
			// into the deck before the viewer is reset.
			viewer.Init(viewer.playerType);
		}

		// The deal sound plays only for the animated move.
		if (tweenFlg)
		{
			SoundManager.instance.PlaySe(SoundManager.SeType.DEAL);
		}
	}
	
	//--------------------
	//イベント(クリック)
	//--------------------
	
	//「あがり」ダイアログのボタンクリック時
	void onAgariButton()
	{
		GamePlayerData gamePlayerData = RPCManager.instance.pgm.myPlayerData;
		
		if (gamePlayerData.isPlayer())
		{
			// For a player, MY means this client chose agari: it records WIN and sends the RPC.
			// Any other current player records LOSE locally and sends nothing.
			switch (currentPlayer) {
				case PlayerType.MY:
				{
					// The turn timer is hidden only in a non-CPU game and only if a viewer exists.
					if ((!cpuPlayFlg) && (timeLimitViewer != null))
					{
						StartCoroutine( timeLimitViewer.Hide(0.15f));
					}

					resultType = ResultType.WIN;
					
					koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
					canProcyFlg = false;
					
					// The round and turn number go with the RPC.
					RPCManager.instance.pgm.SendRPCAgari( roundDataManager.round, turnNum );
					break;
				}
				default:
				{
					koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
					canProcyFlg = false;

					resultType = ResultType.LOSE;
					break;
				}
			}
		}
		else if (gamePlayerData.isSpectator())
		{
			koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
			canProcyFlg = false;
			
			// A spectator has no side of its own, so the result comes from whose turn it is.
			resultType = currentPlayer == PlayerType.MY ? ResultType.WIN : ResultType.LOSE;
		}

		// The end-round animation is started even when the local data is neither player nor
		// spectator.
		StartCoroutine( StartEndRoundAnime() );
	}
	
	//「こいこい」ダイアログのボタンクリック時
	void onKoiKoiButton()
	{
		GamePlayerData gamePlayerData = RPCManager.instance.pgm.myPlayerData;
		
		if (gamePlayerData.isPlayer())
		{
			switch (currentPlayer) {
				case PlayerType.MY:
				{
					if ((!cpuPlayFlg) && (timeLimitViewer != null))
					{
						StartCoroutine( timeLimitViewer.Hide(0.15f));
					}
					
					// The koikoi count is raised for the side that made the call: MY when this
					// client chose, ENEMY in the default branch.
					dicKoiKoiCnt[PlayerType.MY]++;
					
					koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
					canProcyFlg = false;
					
					RPCManager.instance.pgm.SendRPCKoiKoi( roundDataManager.round, turnNum );
					break;
				}
				default:
				{
					dicKoiKoiCnt[PlayerType.ENEMY]++;
					
					koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
					canProcyFlg = false;
					break;
				}
			}
		}
		else if (gamePlayerData.isSpectator())
		{
			// Spectators index the count by currentPlayer directly.
			dicKoiKoiCnt[currentPlayer]++;
			
			koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
			canProcyFlg = false;
		}

		// Whichever branch ran, the koikoi animation is started at the end.
		StartCoroutine( StartKoiKoiAnime() );
	}
	
	//--------------------
	//関数(ダイアログ)
	//--------------------
	
	//あがり確認ダイアログを開く
	void OpenKoiKoiConfirmDialog(int point)
	{
		GamePlayerData gamePlayerData = RPCManager.instance.pgm.myPlayerData;
		
		if (gamePlayerData.isPlayer())
		{
			switch (currentPlayer) {
				case PlayerType.MY: {
					// The point is shown inside the text. For example, a point of 7 gives
					// "獲得文：7文".
					koikoiDialog.SetText(KoiKoiDialog.TextType.GET_MON,
					              "獲得文：" + point + "文");
					
					koikoiDialog.SetView( true, KoiKoiDialog.Type.SELF_KOIKOI, cpuPlayFlg);
					
					canProcyFlg = true;

					// Card input stays blocked while the dialog is open.
					SetAllCardTmpHitDisable(true);
					break;
				}
				default: {
					// When playing against the CPU, the opponent's decision is always koikoi. The
					// count and RPC are sent and the animation starts at once, with no dialog, so
					// canProcyFlg and card hits are left unchanged.
					if (cpuPlayFlg)
					{
						dicKoiKoiCnt[PlayerType.ENEMY]++;
						
						RPCManager.instance.pgm.SendRPCKoiKoi( roundDataManager.round, turnNum );
						StartCoroutine( StartKoiKoiAnime() );
						return;
					}
					koikoiDialog.SetText(KoiKoiDialog.TextType.GET_MON,
					              "相手の獲得文：" + point + "文");						
					koikoiDialog.SetView( true, KoiKoiDialog.Type.OTHER_KOIKOI, cpuPlayFlg);

					canProcyFlg = true;

					SetAllCardTmpHitDisable(true);
					break;
				}
			}
		}
		else if (gamePlayerData.isSpectator())
		{
			koikoiDialog.SetText(KoiKoiDialog.TextType.GET_MON,
			              "獲得文：" + point + "文");						
			koikoiDialog.SetView( true, KoiKoiDialog.Type.OTHER_KOIKOI, cpuPlayFlg);

			canProcyFlg = true;

			SetAllCardTmpHitDisable(true);
		}
	}

	/// <summary>
	/// The same flag is applied to the deck, the field, every hand viewer and every captured-card
	/// viewer.
	/// </summary>
	void SetAllCardTmpHitDisable(bool setFlg)
	{
		deckCardViewer.SetTmpHitDisable(setFlg);
		fieldCardViewer.SetTmpHitDisable(setFlg);

		foreach (HandCardViewer viewer in dicHandViewer.Values)
		{
			viewer.SetTmpHitDisable(setFlg);
		}

		foreach (GetCardViewer viewer in dicGetCardViewer.Values)
		{
			viewer.SetTmpHitDisable(setFlg);
		}
	}
		
	//カードエフェクトの有効,無効を切り替えます
	void SetCardEffectEnable( bool enable)
	{
		// Enabling highlights only those cards in MY hand that match a field card. Disabling turns
		// off every active effect in that hand, whether or not it matches.
		if (enable)
		{
			foreach (CardObject card in dicHandViewer[ PlayerType.MY].cards)
			{
				if ( fieldCardViewer.isMatchingFieldCard(card))
				{
					card.cardEffect.SetView(true);
				}
			}
		}
		else
		{
			foreach (CardObject card in dicHandViewer[ PlayerType.MY].cards)
			{
				if (card.cardEffect.gameObject.activeSelf)
				{
					card.cardEffect.SetView(false);
				}
			}
		}
	}

	//--------------------
	//関数(初期化)
	//--------------------

	void CleanRound()
	{
		// Every value of PlayerType is iterated, so each per-player dictionary needs an entry for
		// every value or the indexer throws.
		foreach (PlayerType playerType in Enum.GetValues(typeof( PlayerType )))
		{
			dicWinningData[ playerType].Clear();
			dicWinningTypeValue[ playerType ].Clear();
			foreach ( WinningLabel wLabel in dicWinningLabel[playerType].Values)
			{
				wLabel.SetInit();
			}

			dicKoiKoiCnt[playerType] = 0;
		}

		// Cards are moved back with the tween and deal sound, since the default argument is used.
		MoveAllCard2Deck();
	}

	void CleanGame()
	{
		// Round data is cleared before the round-transition animation reads
		// roundDataManager.round, so the animation gets the value left after Clear.
		roundDataManager.Clear();
		GameProgressDataManager.instance.ClearData();
		
		StartCoroutine( roundEffect.StartRoundNextAnimetion(roundDataManager.round, nowBgSp, nextBgSp));
		
		//ラウンド文字非表示
		StartCoroutine( roundViewer.SetHide(true));
		
		//プレイヤーごとに
		foreach (PlayerType playerType in Enum.GetValues(typeof( PlayerType )))
		{
			// Each player's point and chain values are zeroed before their viewers fade out over
			// 0.3 seconds.
			dicGetMonViewer[playerType].ClearMonValue();
			StartCoroutine( dicGetMonViewer[playerType].Hide(0.3f));
			dicWinningChainViewer[playerType].ClearNumValue();
			StartCoroutine( dicWinningChainViewer[playerType].Hide(0.3f));
		}

		dicPlayerLeaveFlg.Clear();
	}

	IEnumerator ShowGameMenuDialog()
	{
		// The fade overlay goes to 0.4 over 0.3 seconds, and the fade object is set to hit-only,
		// so clicks behind the dialog are blocked.
		nguiFade.Fade(0.4f, 0.3f, 0f);
		fadeObj.SetStateHitOnly(0.3f, 0f);
		
		yield return StartCoroutine( menuDialog2.Show(0.3f));
	}
	
	IEnumerator HideGameMenuDialog( bool fadeFlg = true )
	{
		if (fadeFlg)
		{
			nguiFade.Fade(0f, 0.3f, 0f);
			fadeObj.Fade(0f, 0.3f, 0f);
		}
		
		yield return StartCoroutine( menuDialog2.Hide(0.3f));

		// The menu button is re-enabled only after the hide coroutine has finished.
		menuButton.SetClickActionEnable(true);
	}

	IEnumerator ShowStampSelectViewer()
	{
		nguiFade.Fade(0.4f, 0.3f, 0f);
		fadeObj.SetStateHitOnly(0.3f, 0f);
		
		yield return StartCoroutine( stampSelectViewer.Show(0.3f));
	}
	
	IEnumerator HideStampSelectViewer()
	{
		nguiFade.Fade(0f, 0.3f, 0f);
		fadeObj.Fade(0f, 0.3f, 0f);
		
		yield return StartCoroutine( stampSelectViewer.Hide(0.3f));
	}

	void Update()
	{

		// While the disconnect dialog is showing, no other processing happens in the frame.
		if (errorDCDialog.gameObject.activeSelf)
		{
			return;
		}

		// The dialog is shown on this frame, and from the next frame the check above returns
		// early.
		if ( RPCManager.instance.pcm.errorDisconnectFlg)
		{
			fadeObj.SetStateHitOnly(0.1f, 0f);
			StartCoroutine( errorDCDialog.Show());
		}

		//定型外のエラー
		if (state != State.ERROR_COMMON)
		{
			if (MyBugReporterManager.instance.ExistErrorLog())
			{
				ChangeState(State.ERROR_COMMON);
				return;
			}
		}
		else
		{
			return;
		}

		if (!canUpdateFlg)
		{
			return;
		}

		// removeReceiveDataList gathers the items consumed this frame, and UpdateAfterCommon
		// receives both lists after the state handler.
		List<PhotonGameManager.ReceiveData> receiveDataList =  RPCManager.instance.pgm.GetReceiveDataList(false) ;
		List<PhotonGameManager.ReceiveData> removeReceiveDataList = new List<PhotonGameManager.ReceiveData>();

		UpdateBeforCommon( receiveDataList, removeReceiveDataList );

		// Most states do no per-frame work here, and only the listed handlers read the shared
		// lists.
		switch (state)
		{
			case State.INIT:
				break;

			case State.CONNECT_IN_ROOM:
				break;

			case State.CHECK_STATE:
			{
				UpdateCheckState();
				break;
			}
			case State.READY:
			case State.READY_OK:
				UpdateReady();
				break;
			case State.SET_DATA:
				UpdateSetData(receiveDataList, removeReceiveDataList);
				break;
			case State.CONNECT_GAME_START:
				break;
			case State.VIEW_PARENT:
				break;
			case State.DEAL:
				break;
			case State.MY_TURN:
				UpdateMyTurn(receiveDataList, removeReceiveDataList);
				break;
			case State.ENEMY_TURN:
				UpdateEnemyTurn(receiveDataList, removeReceiveDataList);
				break;
			case State.GAME_RESULT:
				UpdateGameResult();
				break;
			case State.RETRY:
				UpdateRetry();
				break;
			case State.CONNECT_GAME_END:
				break;
			case State.GAME_END:
				UpdateGameEnd();
				break;
			case State.IN_NEW_ROOM:
				break;
			case State.CONNECT_PHOTON_LOBBY:
				break;
			case State.CONNECT_PHOTON_ROOM:
				break;
			case State.CONNECT_PHOTON_REMATCH_ROOM:
				break;
			case State.VIEW_MESSAGE:
				break;
			case State.LEAVE_GAME:
				break;
			case State.CONNECT_ERROR_COMMON:
				break;
		}

		UpdateAfterCommon(receiveDataList, removeReceiveDataList);
	}

	void UpdateBeforCommon(List<PhotonGameManager.ReceiveData> receiveDataList, List<PhotonGameManager.ReceiveData> removeReceiveDataList)
	{
		//プレイヤー情報の取得
		EntoryPlayerList();

		//プレイヤーの決定
		SelectPlayer();

		//プレイヤーの準備状態の確認
		CheckPlayerReady();

		//スタンプ押下コマンドの受け取り
		Dictionary<string, StampData.StampType> dicUserIdStampType = new Dictionary<string, StampData.StampType>();

		foreach( PhotonGameManager.ReceiveData data in receiveDataList)
		{
			if (data.key == PhotonGameManager.ReceiveDataKey.PUSH_STAMP)
			{
				string userId = string.Empty;
				StampData.StampType stampType = StampData.StampType.GOOD;

				// The payload holds a user id followed by an int stamp type. An undefined type
				// blanks the id, so that message shows no stamp.
				Util.Desirialize((string) data.data, (r) => {
					userId = r.ReadString();

					int v = r.ReadInt32();

					if (Enum.IsDefined(typeof( StampData.StampType), (StampData.StampType) v ))
					{
						stampType = (StampData.StampType) v;
					}
					else
					{
						userId = string.Empty;
					}
				});

				if (!string.IsNullOrEmpty(userId))
				{

					// Only the last stamp per user in one frame is kept. For example, two stamps
					// from the same user leave only the second to be shown.
					if (dicUserIdStampType.ContainsKey(userId))
					{
						dicUserIdStampType[userId] = stampType;
					}
					else
					{
						dicUserIdStampType.Add(userId, stampType);
					}
				}
				
				// Every PUSH_STAMP message is marked for removal, including a malformed one.
				removeReceiveDataList.Add(data);

			}
		}

		// Stamps are shown after the whole list is scanned, so each user appears at most once per
		// frame.
		foreach ( var pair in dicUserIdStampType)
		{
			ViewStamp(pair.Key, pair.Value, false);
		}

	}
}
