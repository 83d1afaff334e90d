/*
 * Drives the match lifecycle as coroutines that the state machine starts per state: dealing each
 * round, setting up whose turn it is, scoring a finished round, deciding between the next round
 * and the end of the match, reporting the final result to the server, and joining or creating the
 * two-player network room. Most coroutines end by setting canUpdateFlg and often call ChangeState,
 * so the next state begins only after their animations and network waits finish. Seat mapping is
 * shared throughout: a participant sees themselves as MY, while a spectator always sees player2 as
 * MY and player1 as ENEMY.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class GameController : Photon.MonoBehaviour, GameInputManager.InputEventListner
{
	/// <summary>
	/// Deals one round: shows the round banner, works out which side leads, deals 24 cards one at a
	/// time with a sound and a short wait each, then groups the field cards by month and plays the
	/// start animation for the leading side.
	/// </summary>
	IEnumerator StartDeal() {

		PhotonGameManager pgm = RPCManager.instance.pgm;
		GamePlayerData myPlayerData = pgm.myPlayerData;

//		手札やUIを配るアニメション開始

		fadeObj.Fade(0f , 0.3f , 0f);

		// From the second round on, the banner is hidden and the round transition plays before the
		// new number is shown; the first round only sets and shows the banner.
		if(roundDataManager.round > 1)
		{
			yield return StartCoroutine(roundViewer.SetHide(true));
			yield return StartCoroutine(roundEffect.StartRoundNextAnimetion(roundDataManager.round , nowBgSp , nextBgSp));
			roundViewer.SetRound(roundDataManager.round , roundDataManager.GetRoundMax());
			yield return StartCoroutine(roundViewer.SetShow(true));
		}else{
			roundViewer.SetRound(roundDataManager.round , roundDataManager.GetRoundMax());
			yield return StartCoroutine(roundViewer.SetShow(true));
		}

		bool hiSpeed = false;

		float cardWaitTime = !hiSpeed ? 0.05f : 0.0333f;

		// Field slot order for the dealt field cards; only row 0 is read, as four slots per pass.
		int[,] setFieldIndex = new int[,]{ {0,1,6,7,2,3,8,9}, {2,3,8,9,4,5,10,11}};


		//親が先攻

		GamePlayerData parentGamePlayerData = pgm.GetGamePlayerFromUserId(GameProgressDataManager.instance.GetData(roundDataManager.round).startUserId);
		// If the leading user id cannot be resolved, the deal stops here with nothing dealt and no
		// start animation.
		if(parentGamePlayerData == null)
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("Error Deal GetGamePlayerFromIndex startPlayerUserId:" + GameProgressDataManager.instance.GetData(roundDataManager.round).startUserId);
			}
			yield break;
		}

		PlayerType parentPlayer = PlayerType.MY;
		PlayerType childPlayer = PlayerType.ENEMY;

		// A participant maps the leader by comparing against their own Photon id; a spectator
		// treats player1 as ENEMY, so player2 always sits on the MY side.
		if(myPlayerData.isPlayer())
		{
			if(parentGamePlayerData.photonPlayerId == PhotonNetwork.player.ID)
			{
				parentPlayer = PlayerType.MY;
				childPlayer = PlayerType.ENEMY;
			}else{
				parentPlayer = PlayerType.ENEMY;
				childPlayer = PlayerType.MY;
			}
		}else if(myPlayerData.isSpectator())
		{
			if(parentGamePlayerData.photonPlayerId == pgm.playerData1.photonPlayerId)
			{
				parentPlayer = PlayerType.ENEMY;
				childPlayer = PlayerType.MY;
			}else{
				parentPlayer = PlayerType.MY;
				childPlayer = PlayerType.ENEMY;
			}
		}

		// Two passes of 12 cards: cards 0-3 go to the second player, 4-7 to the leader, 8-11 to
		// the field. Field index is j-8+4*i, so pass 0 fills slots 0,1,6,7 and pass 1 fills slots
		// 2,3,8,9; each hand ends with 8 cards and the field with 8.
		for(int i = 0 ; i < 2 ; i ++ )
		{
			for(int j = 0 ; j < 12 ; j ++ )
			{
				CardObject cardObj = deckCardViewer.DealCard();
				if(j < 4)
				{
					dicHandViewer[childPlayer].AddCard(cardObj , true);
				}else if(j < 8)
				{
					dicHandViewer[parentPlayer].AddCard(cardObj , true);
				}else{
					fieldCardViewer.AddFieldCard(cardObj, setFieldIndex[0 , j-8+4*i] , true);
				}
				SoundManager.instance.PlaySe(SoundManager.SeType.DEAL , 1.0f , 0 , true);
				yield return new WaitForSeconds(cardWaitTime);
			}
		}

		yield return new WaitForSeconds(0.25f);
		fieldCardViewer.SetMonthGtoup();

		yield return StartCoroutine(StartStartAnime(parentPlayer));

		SoundManager.instance.PlayBgm(SoundManager.BgmType.GAME_01 , 0.75f);
	}

	/// <summary>
	/// Sets up a turn for the MY side: resets the field selection, moves the turn cursor to the
	/// matching user's icon, enables hand hit checks and lighting, and finally allows Update and
	/// proxy processing. For a spectator the MY side is player2's turn.
	/// </summary>
	IEnumerator StartMyTurn(State prevState)
	{
		GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
		
		string player1UserId = RPCManager.instance.pgm.player1UserId;
		string player2UserId = RPCManager.instance.pgm.player2UserId;
		
		playerEntoryFlg = true;
		currentPlayer = PlayerType.MY;
		turnState = TurnState.HAND_CARD_SELECT;
		fieldCardViewer.ClearMatchingFieldCard();
		fieldCardViewer.ArrangePreparation();

		fieldCardViewer.ResetPosition();

		string currentPlayerUserId;
		
		// A participant's own user id decides which of the two ids the cursor follows; a spectator
		// always follows player2 here.
		if(myPlayerData.isPlayer())
		{
			if(myPlayerData.userId.Equals(player1UserId))
			{
				currentPlayerUserId = player1UserId;
			}else{
				currentPlayerUserId = player2UserId;
			}
		}else{
			currentPlayerUserId = player2UserId;
		}

		GameObject targetUserInfoGo = null;

		if(dicUserInfoObj.ContainsKey(currentPlayerUserId))
		{
			targetUserInfoGo = dicUserInfoObj[currentPlayerUserId].gameObject;
			// An already visible cursor (alpha above 0.1) slides to the new icon; an invisible one
			// fades in on it instead.
			if(userIconCursor.GetColor().a > 0.1f)
			{
				yield return StartCoroutine (MovePlayerIconCursor(targetUserInfoGo));
			}else{
				yield return StartCoroutine (ShowPlayerIconCursor(targetUserInfoGo));
			}
		}

		SetAllCardTmpHitDisable(false);
		if(myPlayerData.isPlayer())
		{
			dicGameLight[GameLightObj.LightType.MY].SetView(true , true);
			dicGameLight[GameLightObj.LightType.ENEMY].SetView(false , true);

			dicHandViewer[PlayerType.MY].ChangeHitEnableAll(true);
			dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll(true);
			SetCardEffectEnable(true);

			// The 20-unit time limit is only shown against a human opponent and only when the
			// user's info object was found.
			if(!cpuPlayFlg && timeLimitViewer != null && targetUserInfoGo != null)
			{
				StartCoroutine(timeLimitViewer.Show(20, 0.15f));

			}


			if(!stampButtonViewer.showFlg)
			{
				StartCoroutine (stampButtonViewer.Show(0.3f , true));
			}

		}else if(myPlayerData.isSpectator())
		{
			dicGameLight[GameLightObj.LightType.MY].SetView(true , true);
			dicGameLight[GameLightObj.LightType.ENEMY].SetView(false , true);
			dicHandViewer[PlayerType.MY].ChangeHitEnableAll(true);
			dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll(true);
			SetCardEffectEnable(false);

			if(!stampButtonViewer.showFlg)
			{
				StartCoroutine (stampButtonViewer.Show(0.3f , false));
			}

			// Coming straight from SET_DATA, a spectator waits one extra second before the turn
			// becomes active.
			if(prevState == State.SET_DATA)
			{
				yield return new WaitForSeconds(1.0f);
			}
		}

		// Arms the stuck-state checker before the flags below let the state machine run again.
		stateHoldErrorTimeChecker.Set(100);
		
		canUpdateFlg = true;
		canProcyFlg = true;
	}
	
	/// <summary>
	/// Mirror of StartMyTurn for the ENEMY side: the cursor follows the opponent's id (player1 for
	/// a spectator), a participant sees the enemy action banner, and the lights swap so ENEMY is
	/// lit.
	/// </summary>
	IEnumerator StartEnemyTurn(State prevState)
	{
		GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
		
		string player1UserId = RPCManager.instance.pgm.player1UserId;
		string player2UserId = RPCManager.instance.pgm.player2UserId;
		
		playerEntoryFlg = true;
		currentPlayer = PlayerType.ENEMY;
		turnState = TurnState.HAND_CARD_SELECT;
		fieldCardViewer.ClearMatchingFieldCard();
		fieldCardViewer.ArrangePreparation();


		fieldCardViewer.ResetPosition();

		string currentPlayerUserId;

		if(myPlayerData.isPlayer())
		{
			if(myPlayerData.userId.Equals(player1UserId))
			{
				currentPlayerUserId = player2UserId;
			}else{
				currentPlayerUserId = player1UserId;
			}
		}else{
			currentPlayerUserId = player1UserId;
		}

		if(dicUserInfoObj.ContainsKey(currentPlayerUserId))
		{

			GameObject targetGo = dicUserInfoObj[currentPlayerUserId].gameObject;
			if(userIconCursor.GetColor().a > 0.1f)
			{
				yield return StartCoroutine (MovePlayerIconCursor(targetGo));
			}else{
				yield return StartCoroutine (ShowPlayerIconCursor(targetGo));
			}
		}

		SetAllCardTmpHitDisable(false);
		if(myPlayerData.isPlayer())
		{
			if(!stampButtonViewer.showFlg)
			{
				StartCoroutine (stampButtonViewer.Show(0.3f , true));
			}

			// A participant waits for the enemy action banner plus 0.3 seconds before the turn is
			// handed over.
			yield return StartCoroutine (selectCardActionViewer.ShowEnemyAction());
			yield return new WaitForSeconds(0.3f);
		}
		if(myPlayerData.isSpectator())
		{
			if(!stampButtonViewer.showFlg)
			{
				StartCoroutine (stampButtonViewer.Show(0.3f , false));
			}
			if(prevState == State.SET_DATA)
			{
				yield return new WaitForSeconds(1.0f);
			}
		}

		dicGameLight[GameLightObj.LightType.MY].SetView(false , true);
		dicGameLight[GameLightObj.LightType.ENEMY].SetView(true , true);
		dicHandViewer[PlayerType.MY].ChangeHitEnableAll(true);
		dicHandViewer[PlayerType.ENEMY].ChangeHitEnableAll(true);



		stateHoldErrorTimeChecker.Set(100);
		
		canUpdateFlg = true;
		canProcyFlg = true;
	}

	/// <summary>
	/// Scores the finished round, records it in roundDataManager, hides the mon and chain viewers
	/// and chains the result screens: round result, then total result, then RETRY. Participants
	/// also update and save their win, lose, draw and koi-koi counters.
	/// </summary>
	IEnumerator StartGameResult()
	{
		playerEntoryFlg = false;

		// Stops counting as an entered player and pushes player properties before the result is
		// recorded.
		SendPlayerCustomProperties();


		PlayerType otherType = currentPlayer == PlayerType.MY ? PlayerType.ENEMY : PlayerType.MY;

		if(resultType != ResultType.DRAW)
		{
			// The winner's yaku data is scored, and the second argument is true when the other
			// side had called koi-koi at least once; a draw passes no data and false.
			int winPoint = resultViewer.SetRoundResultState(dicWinningData[currentPlayer] , dicKoiKoiCnt[otherType] > 0);
			roundDataManager.SetRooundData(currentPlayer , winPoint , dicKoiKoiCnt[currentPlayer] , false);
		}else{
			int winPoint = resultViewer.SetRoundResultState(null , false);
			roundDataManager.SetRooundData(currentPlayer , winPoint , dicKoiKoiCnt[currentPlayer] , true);
		}

		foreach (PlayerType playerType in Enum.GetValues(typeof(PlayerType)))
		{
			StartCoroutine(dicGetMonViewer[playerType].Hide(0.3f));
			StartCoroutine(dicWinningChainViewer[playerType].Hide(0.3f));
		}

		// These handlers link the result screens: when the round result ends the totals are filled
		// in, and when the totals have shown the state moves to RETRY.
		resultViewer.onFinishRoundResult += () =>
		{
			resultViewer.SetTotalResultState(roundDataManager.roundDataList);
		};

		resultViewer.onFinishTotalResultShow += () =>
		{
			ChangeState(State.RETRY);
		};

		GamePlayerData myPlayer = RPCManager.instance.pgm.myPlayerData;

		Constants.GameMode gameMode = GlobalData.instance.gameMode;

		if(myPlayer.isPlayer())
		{
			//勝利回数、敗北回数、引き分け回数、役修回数をセーブ
			GameCommonData gameCommonData = GameCommonDataManager.instance.GetMyGameCommonData();
			GameCommonData.Type dataResultType = GameCommonData.Type.NONE;
			GameCommonData.Type dataKoikoiType = GameCommonData.Type.NONE;
			object valObj = null;
			int valNum = 0;

			// Only ONLINE, FRIEND and PASSWORD modes pick counters; any other mode leaves both as
			// NONE, so nothing changes, though Save still runs.
			switch(resultType)
			{
				case ResultType.WIN:
					if(gameMode == Constants.GameMode.ONLINE)
					{
						dataResultType = GameCommonData.Type.ONLINE_ROUND_WIN_NUM;
						dataKoikoiType = GameCommonData.Type.ONLINE_ROUND_KOIKOI_NUM;
					}else if(gameMode == Constants.GameMode.FRIEND || gameMode == Constants.GameMode.PASSWORD)
					{
						dataResultType = GameCommonData.Type.FRIEND_ROUND_WIN_NUM;
						dataKoikoiType = GameCommonData.Type.FRIEND_ROUND_KOIKOI_NUM;
					}
				break;
				
				case ResultType.LOSE:
					if(gameMode == Constants.GameMode.ONLINE)
					{
						dataResultType = GameCommonData.Type.ONLINE_ROUND_LOSE_NUM;
						dataKoikoiType = GameCommonData.Type.ONLINE_ROUND_KOIKOI_NUM;
					}else if(gameMode == Constants.GameMode.FRIEND || gameMode == Constants.GameMode.PASSWORD)
					{
						dataResultType = GameCommonData.Type.FRIEND_ROUND_LOSE_NUM;
						dataKoikoiType = GameCommonData.Type.FRIEND_ROUND_KOIKOI_NUM;
					}
				break;
				
				case ResultType.DRAW:
					if(gameMode == Constants.GameMode.ONLINE)
					{
						dataResultType = GameCommonData.Type.ONLINE_ROUND_DRAW_NUM;
						dataKoikoiType = GameCommonData.Type.ONLINE_ROUND_KOIKOI_NUM;
					}else if(gameMode == Constants.GameMode.FRIEND || gameMode == Constants.GameMode.PASSWORD)
					{
						dataResultType = GameCommonData.Type.FRIEND_ROUND_DRAW_NUM;
						dataKoikoiType = GameCommonData.Type.FRIEND_ROUND_KOIKOI_NUM;
					}
				break;
			}

			if(dataResultType != GameCommonData.Type.NONE)
			{
				// Each counter is read from temporary data with null counted as 0; the result
				// counter gains 1 and the koi-koi counter gains this side's koi-koi count, e.g. 4
				// stored plus 2 calls gives 6.
				valObj = gameCommonData.GetTmpData(dataResultType);
				valNum = valObj==null ? 0 : (int)valObj;
				valNum ++;
				gameCommonData.SetData(dataResultType , valNum , false);
			}
			if(dataKoikoiType != GameCommonData.Type.NONE)
			{
				valObj = gameCommonData.GetTmpData(dataKoikoiType);
				valNum = valObj==null ? 0 : (int)valObj;
				valNum += dicKoiKoiCnt[PlayerType.MY];
				gameCommonData.SetData(dataKoikoiType , valNum , false);
			}

			gameCommonData.Save();
		}

		canUpdateFlg = true;

		yield return null;
	}
	
	/// <summary>
	/// Clears the round and asks roundDataManager for the next one. If another round follows, it
	/// checks whether a player has left and either forces the match result and ends with a message,
	/// or waits on the dialog and heads to SET_DATA. If none remain, the match moves to the end
	/// states.
	/// </summary>
	IEnumerator StartRetry()
	{
		GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;

		string player1UserId = RPCManager.instance.pgm.player1UserId;
		string player2UserId = RPCManager.instance.pgm.player2UserId;

		CleanRound();

		State nextState;
		if(roundDataManager.NextRound())
		{
			nextState = State.SET_DATA;

			// A user id missing from the leave table counts as not having left.
			bool player1Leave = dicPlayerLeaveFlg.ContainsKey(player1UserId) && dicPlayerLeaveFlg[player1UserId];
			bool player2Leave = dicPlayerLeaveFlg.ContainsKey(player2UserId) && dicPlayerLeaveFlg[player2UserId];

			if(player1Leave || player2Leave)
			{
				if(myPlayerData.isPlayer()) {

					// Forced results are written from this side's view: whoever left loses and the
					// other wins. A spectator uses the player2-is-MY mapping.
					if(myPlayerData.userId.Equals(player2UserId)) {
						roundDataManager.GetTargetPlayerResultData(PlayerType.MY).forceGameResultType = player2Leave ? Constants.GameResultType.LOSE : Constants.GameResultType.WIN;
						roundDataManager.GetTargetPlayerResultData(PlayerType.ENEMY).forceGameResultType = player1Leave ? Constants.GameResultType.LOSE : Constants.GameResultType.WIN;
					}else{
						roundDataManager.GetTargetPlayerResultData(PlayerType.MY).forceGameResultType = player1Leave ? Constants.GameResultType.LOSE : Constants.GameResultType.WIN;
						roundDataManager.GetTargetPlayerResultData(PlayerType.ENEMY).forceGameResultType = player2Leave ? Constants.GameResultType.LOSE : Constants.GameResultType.WIN;
					}

					StartCoroutine(HidePlayerIconCursor());

					commonDialog.SetMessage(FORCE_END_GAME_MSG_PLAYER);
					commonDialog.SetUpdateHideTimer(2.0f);

					// VIEW_MESSAGE shows the dialog for two seconds, then moves to the state
					// stored here: participants report to the server first, spectators go straight
					// to GAME_END.
					messegeViewEndState = State.CONNECT_GAME_END;

					nextState = State.VIEW_MESSAGE;

				}else{
					roundDataManager.GetTargetPlayerResultData(PlayerType.MY).forceGameResultType = player2Leave ? Constants.GameResultType.LOSE : Constants.GameResultType.WIN;
					roundDataManager.GetTargetPlayerResultData(PlayerType.ENEMY).forceGameResultType = player1Leave ? Constants.GameResultType.LOSE : Constants.GameResultType.WIN;

					StartCoroutine(HidePlayerIconCursor());

					commonDialog.SetMessage(FORCE_END_GAME_MSG_SPECTOR);
					commonDialog.SetUpdateHideTimer(2.0f);

					messegeViewEndState = State.GAME_END;

					nextState = State.VIEW_MESSAGE;
				}
			}else{

				// A spectator also ends the match when either player's data is already gone, even
				// without a leave flag.
				if(myPlayerData.isSpectator() && (RPCManager.instance.pgm.playerData1 == null || RPCManager.instance.pgm.playerData2 == null))
				{
					StartCoroutine(HidePlayerIconCursor());
					commonDialog.SetMessage(FORCE_END_GAME_MSG_SPECTOR);
					commonDialog.SetUpdateHideTimer(2.0f);
					
					messegeViewEndState = State.GAME_END;
					nextState = State.VIEW_MESSAGE;
				}else{
					yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f , "他の相手が確認中です\n少々お待ち下さい" , null));
				}
			}


			// The lambda reads nextState when the total result finishes hiding, so every branch
			// above must assign it before HideTotalResutl is called.
			resultViewer.onFinishTotalResultHide += () =>
			{
				ChangeState(nextState);
			};
			resultViewer.HideTotalResutl();
		}
		else
		{
			// Match over: CPU games and spectators go straight to GAME_END, while human
			// participants first report the result through CONNECT_GAME_END.
			if(cpuPlayFlg)
			{
				canUpdateFlg = true;
				ChangeState(State.GAME_END);
			}else if(myPlayerData.isPlayer())
			{
				canUpdateFlg = true;
				ChangeState(State.CONNECT_GAME_END);
			}else{
				canUpdateFlg = true;
				ChangeState(State.GAME_END);
			}


		}


		yield return null;
	}
	
	/// <summary>
	/// Sends the final match result and then the saved game data to the server behind the connect
	/// dialog, polling each request until done. The next state comes from the error check on the
	/// first request; the data is marked sent only if the second succeeded. Spectators and CPU
	/// games exit immediately.
	/// </summary>
	IEnumerator StartConnectGameEnd()
	{
		PhotonGameManager pgm = RPCManager.instance.pgm;
		GamePlayerData myPlayer = pgm.myPlayerData;

		if(!myPlayer.isPlayer()) {
			yield break;
		}

		if(cpuPlayFlg)
		{
			yield break;
		}

		if(!connectDialog.gameObject.activeSelf)
		{
			yield return StartCoroutine (connectDialog.Show(0.5f));
		}

		connector.Init(ConnectObject.ConnectType.END_GAME);
		connector.SetTypeFormData("appver", 3);
		// The round-type code sent is looked up first by game mode, then by round type.
		connector.SetTypeFormData("gt", Constants.CONNECT_SEND_ROUND_TYPE[GlobalData.instance.gameMode][roundDataManager.roundType]);

		// The opponent id is whichever player id differs from the signed-in user's.
		if(UserData.instance.userInfo.userId.Equals(pgm.player1UserId))
		{
			connector.SetTypeFormData("oppid", pgm.player2UserId);
		}else{
			connector.SetTypeFormData("oppid", pgm.player1UserId);
		}

		GameResultData myResultData = roundDataManager.GetTargetPlayerResultData(PlayerType.MY);
		connector.SetTypeFormData("result", (int)myResultData.GetGameResult());
		connector.SetTypeFormData("mon", myResultData.getMonNum);
		connector.SetTypeFormData("kk", myResultData.koikoiNum);
		connector.Connect(3);

		while(!connector.isDone)
		{
			yield return null;
		}


		State nextState = CheckConnectResponseError(State.GAME_END);

		// Periodic sending is switched off before the data save is sent.
		GameSendCycleObject.instance.SetSendEnable(false);

		GameCommonData myGameCommonData = GameCommonDataManager.instance.GetMyGameCommonData();



		connector.Init(ConnectObject.ConnectType.SAVE_GAME_DATA);
		connector.SetTypeFormData("gamedata", myGameCommonData.GetSendData());
		connector.Connect(3);
		
		while(!connector.isDone)
		{
			yield return null;
		}

		if(!connector.errorFlg)
		{
			myGameCommonData.SendSuccess();
		}

		yield return StartCoroutine (connectDialog.Hide(0.5f));

		canUpdateFlg = true;
		ChangeState(nextState);
	}
	
	/// <summary>
	/// Prepares the end of a match: drops queued SEND_GAME_DATA messages and hides the stamp
	/// buttons. A CPU match removes the NPC with user id -2 and advances to the next CPU, while a
	/// network match stores the winner id in pgm, and the master client writes it to the room
	/// properties and shows the waiting dialog.
	/// </summary>
	IEnumerator StartGameEnd()
	{
		PhotonGameManager pgm = RPCManager.instance.pgm;
		
		List<PhotonGameManager.ReceiveData> receiveDataList = pgm.GetReceiveDataList(true);
		foreach (PhotonGameManager.ReceiveData receiveData in receiveDataList)
		{
			if(receiveData.key == PhotonGameManager.ReceiveDataKey.SEND_GAME_DATA)
			{
				pgm.RemoveReceiveData(receiveData);
			}
		}
		
		StartCoroutine (stampButtonViewer.Hide(0.3f));
		

		if(cpuPlayFlg)
		{
			GamePlayerData npc = pgm.GetGamePlayerFromUserId("-2");
			if(npc != null)
			{
				pgm.RemoveGamePlayer(npc);
			
				GameCpuManager.instance.NextCpu();
			}
		}else{
			GamePlayerData myPlayerData = pgm.myPlayerData;

			GameResultData resultData = roundDataManager.GetTargetPlayerResultData(PlayerType.MY);
			
			string winnerUserId = string.Empty;
			// The winner is derived from the MY result: a participant maps WIN to their own id and
			// LOSE to the other; a spectator maps it through player2, since player2 is MY. A draw
			// leaves winnerUserId empty.
			if(resultData.gameResultType == Constants.GameResultType.WIN || resultData.gameResultType == Constants.GameResultType.LOSE)
			{
				string player1UserId = pgm.player1UserId;
				string player2UserId = pgm.player2UserId;

				if(myPlayerData.isPlayer())
				{
					if(myPlayerData.userId.Equals(player1UserId))
					{
						winnerUserId = resultData.gameResultType == Constants.GameResultType.WIN ? player1UserId : player2UserId;
					}else{
						winnerUserId = resultData.gameResultType == Constants.GameResultType.WIN ? player2UserId : player1UserId;
					}
				}else{
					winnerUserId = resultData.gameResultType == Constants.GameResultType.WIN ? player2UserId : player1UserId;
				}

				pgm.winnerUserId = winnerUserId;

				if(Debug.isDebugBuild)
				{
					Debug.Log("StartGameEnd winnerUserId:" + pgm.winnerUserId + " / " + winnerUserId);
				}

				if(PhotonNetwork.isMasterClient) {
					ChangeTargetUserRoomCustomProperties(winnerUserId);
					yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f , "他の相手が確認中です\n少々お待ち下さい" , null));
				}
			}else if(resultData.gameResultType == Constants.GameResultType.DRAW){
				pgm.winnerUserId = winnerUserId;
			}
		}
		
		// A longer stuck-state limit than the turn states use, covering the wait at the end of the
		// match.
		stateHoldErrorTimeChecker.Set(180);
		
		canUpdateFlg = true;
		yield return null;
	}
	
	/// <summary>
	/// Leaves the current room, resets the game, progress and counter managers, then on success
	/// searches for a new room of the same round type; any failure shows an error message and
	/// returns to the lobby through VIEW_MESSAGE.
	/// </summary>
	IEnumerator StartInNewRoom()
	{
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		
		yield return StartCoroutine (pcm.LeaveRoom(delegate( PhotonConnectManager.ConnectResultType obj ) {
			resultType = obj;
		}));
		
		RPCManager.instance.pgm.Init();
		GameProgressDataManager.instance.ClearData();

		CounterEventManager.instance.Init();

		switch(resultType)
		{
			case PhotonConnectManager.ConnectResultType.SUCCESS:
			yield return StartCoroutine(StartJoinPhotonRoom(roundDataManager.roundType));
			break;
			
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			default:
			
			commonDialog.SetMessage("エラーが発生しました。\nロビーへ戻ります");
			commonDialog.SetUpdateHideTimer(2.0f);
			messegeViewEndState = State.LEAVE_GAME;
			ChangeState(State.VIEW_MESSAGE);
			break;
		}
	}
	
	/// <summary>
	/// Connects to the lobby named for the current game mode after publishing this player's custom
	/// properties. Success continues to CONNECT_PHOTON_ROOM; on server-full or error a dialog is
	/// shown that waits for a click, hides, and only then changes to LEAVE_GAME.
	/// </summary>
	IEnumerator StartJoinPhotonLobby()
	{
		if(!fadeObj.isFadeOn())
		{
			fadeObj.Fade(0.4f , 0.3f , 0f);
		}

		if(!connectDialog.gameObject.activeSelf)
		{
			StartCoroutine (connectDialog.Show(0.5f));
		}

		PhotonNetwork.player.SetCustomProperties(GamePlayerData.CreateCustomPlayerProperties());

		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		
		PhotonConnectManager pcm = RPCManager.instance.pcm;

		string lobbyName = Constants.PHOTON_LOBBY_NAME[GlobalData.instance.gameMode];

		yield return StartCoroutine (pcm.ConnectLobby(lobbyName, delegate( PhotonConnectManager.ConnectResultType obj ) {
			resultType = obj;
		}));
		
		//ロビーに入出
		
		switch(resultType)
		{
			case PhotonConnectManager.ConnectResultType.SUCCESS:
				ChangeState(State.CONNECT_PHOTON_ROOM);
				break;

		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			commonDialog.SetSize(600, 400 , false);
			StartCoroutine(commonDialog.ShowCoroutine(0.3f , "現在サーバーが混み合っています\n時間をおいて接続してください。\nロビーに戻ります。" , delegate() {
				commonDialog.SetClickAction(delegate(){
					StartCoroutine(commonDialog.HideCoroutine(0.3f , delegate(){
						ChangeState(State.LEAVE_GAME);
					}));
				});
			}));
			break;
		
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:

			commonDialog.SetSize(600, 400 , false);
			StartCoroutine(commonDialog.ShowCoroutine(0.3f , "エラーが発生しました。\nロビーに戻ります。" , delegate() {
				commonDialog.SetClickAction(delegate(){
					StartCoroutine(commonDialog.HideCoroutine(0.3f , delegate(){
						ChangeState(State.LEAVE_GAME);
					}));
				});
			}));
			break;
		}
	}
	
	/// <summary>
	/// Tries to join a random room matching the round-type properties. A common error or failed
	/// random join restarts this coroutine with one fewer retry and no wait; from the default of 3
	/// that means four join attempts (3, 2, 1, 0) before creating a room instead. Each retry runs
	/// as a new coroutine while this one ends.
	/// </summary>
	IEnumerator StartJoinPhotonRoom(Constants.RoundType roundType, int retryCnt = 3, float waitTime = 1.0f)
	{
		if(!fadeObj.isFadeOn())
		{
			fadeObj.Fade(0.4f , 0.3f , 0f);
		}

		if(!connectDialog.gameObject.activeSelf)
		{
			yield return StartCoroutine (connectDialog.Show(0.5f));
		}

		
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		
		ExitGames.Client.Photon.Hashtable cp = PhotonGameManager.CreateCustomRoomProperties(roundType);
		RoomOptions options = PhotonConnectManager.CreateRoomOption(cp, 2);
		
		yield return StartCoroutine(pcm.JoinRandomRoom(options , delegate( PhotonConnectManager.ConnectResultType obj ) {
			resultType = obj;
		}));
		
		switch(resultType)
		{
			case PhotonConnectManager.ConnectResultType.SUCCESS:
			
			// Success still waits, polling every 0.1 seconds, until the connection manager reports
			// IN_ROOM, then plays the round-1 transition and resets pgm before moving on.
			while(pcm.state != PhotonConnectManager.State.IN_ROOM)
			{
				yield return new WaitForSeconds(0.1f);
			}
			yield return StartCoroutine(roundEffect.StartRoundNextAnimetion(1 , nowBgSp , nextBgSp));

			PhotonGameManager pgm = RPCManager.instance.pgm;
			pgm.Init();

			canUpdateFlg = true;
			ChangeState(State.CONNECT_IN_ROOM);
			
			break;

		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			commonDialog.SetMessage("現在サーバーが混み合っています\n時間をおいて接続してください。\nロビーへ戻ります");
			commonDialog.SetUpdateHideTimer(2.0f);
			messegeViewEndState = State.LEAVE_GAME;
			ChangeState(State.VIEW_MESSAGE);
			break;
			
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			case PhotonConnectManager.ConnectResultType.RANDOM_JOIN_FAILED:
			if(retryCnt > 0)
			{
				StartCoroutine(StartJoinPhotonRoom(roundType , retryCnt-1 , 0f));
			}else{
				StartCoroutine(StartCreatePhotonRoom(roundType , 0f));
			}
			break;
		}
	}
	
	/// <summary>
	/// Creates a room with the round-type properties plus this user's id and waits, as in the join
	/// path, for IN_ROOM before resetting pgm and moving to CONNECT_IN_ROOM. A server-full result
	/// or a common error shows a message for two seconds and then returns to the lobby.
	/// </summary>
	IEnumerator StartCreatePhotonRoom(Constants.RoundType roundType, float waitTime = 1.0f)
	{	
		if(!fadeObj.isFadeOn())
		{
			fadeObj.Fade(0.4f , 0.3f , 0f);
		}

		if(!connectDialog.gameObject.activeSelf)
		{
			yield return StartCoroutine (connectDialog.Show(0.5f));
		}

		
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		
		ExitGames.Client.Photon.Hashtable cp = PhotonGameManager.CreateCustomRoomProperties(roundType);
		PhotonGameManager.SetUserIdPropertie(cp, UserData.instance.userInfo.userId);
		RoomOptions options = PhotonConnectManager.CreateRoomOption(cp, 2);
		
		yield return StartCoroutine(pcm.CreateRoom(null , options , delegate( PhotonConnectManager.ConnectResultType obj ) {
			resultType = obj;
		}));
		
		switch(resultType)
		{
			case PhotonConnectManager.ConnectResultType.SUCCESS:
			
			while(pcm.state != PhotonConnectManager.State.IN_ROOM)
			{
				yield return new WaitForSeconds(0.1f);
			}
			yield return StartCoroutine(roundEffect.StartRoundNextAnimetion(1 , nowBgSp , nextBgSp));

			PhotonGameManager pgm = RPCManager.instance.pgm;
			pgm.Init();
			
			ChangeState(State.CONNECT_IN_ROOM);
			
			break;

		case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
			commonDialog.SetMessage("現在サーバーが混み合っています\n時間をおいて接続してください。\nロビーへ戻ります");
			commonDialog.SetUpdateHideTimer(2.0f);
			messegeViewEndState = State.LEAVE_GAME;
			ChangeState(State.VIEW_MESSAGE);
			break;
			
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
			commonDialog.SetMessage("エラーが発生しました。\nロビーへ戻ります");
			commonDialog.SetUpdateHideTimer(2.0f);
			messegeViewEndState = State.LEAVE_GAME;
			ChangeState(State.VIEW_MESSAGE);
			break;
		}
	}
}
