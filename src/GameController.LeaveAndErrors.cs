/*
 * Runs the end-of-game and error paths of the game controller as coroutines for the states that
 * ChangeState moves between. These cover leaving a room, sending the round outcome to the server,
 * offering a paid retry or a rematch, and showing error, update, maintenance or ban dialogs.
 * StartLeaveGame is the hub: it fades the screen, clears round state, disconnects from Photon and
 * picks the next scene from the game mode. On every branch it calls StartConnectLeaveGame before
 * showing its final dialog. A rematch leads to CONNECT_PHOTON_REMATCH_ROOM, and
 * StartRematchPhotonRoom then rejoins the room name saved in retryRoomName. The rest of the code
 * ends rounds by force, writes room custom properties, shows stamps and handles hand-card input
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon;
using Zensatra.Ad;

public partial class GameController : Photon.MonoBehaviour , GameInputManager.InputEventListner
{
	/// <summary>
	/// Reconnects to the lobby for the current game mode, then joins the room saved by
	/// StartLeaveGame. A failed lobby connection stops here with an error dialog whose click leads
	/// to LEAVE_GAME. Success in both steps plays the round transition, initialises pgm, sets
	/// canUpdateFlg and moves to CONNECT_IN_ROOM.
	/// </summary>
	IEnumerator StartRematchPhotonRoom()
	{
		if(!fadeObj.isFadeOn()){
			fadeObj.Fade(0.4f,0.3f,0.0f);
		}
		
		if(!connectDialog.gameObject.activeSelf){
			StartCoroutine(connectDialog.Show(0.5f));
		}
		
		// Player custom properties are rebuilt from GamePlayerData before any connection attempt,
		// as StartLeaveGame also does after disconnecting.
		PhotonNetwork.player.SetCustomProperties(GamePlayerData.CreateCustomPlayerProperties());
		// Starts as ERROR_COMMON, so if the callback never assigns a value, the failure branch is
		// taken.
		PhotonConnectManager.ConnectResultType resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		PhotonConnectManager pcm = RPCManager.instance.pcm;
		string lobbyName = Constants.PHOTON_LOBBY_NAME[GlobalData.instance.gameMode];
		yield return StartCoroutine(pcm.ConnectLobby(lobbyName,delegate(PhotonConnectManager.ConnectResultType obj) {
			resultType = obj;
		}));
		if(resultType != PhotonConnectManager.ConnectResultType.SUCCESS){
			commonDialog.SetSize(600,400);
			yield return StartCoroutine(connectDialog.Hide(0.5f));
			StartCoroutine(commonDialog.ShowCoroutine(0.3f,"エラーが発生しました。\nロビーに戻ります。",delegate {
				commonDialog.SetClickAction(delegate {
					StartCoroutine(commonDialog.HideCoroutine(0.3f,delegate {
						ChangeState(State.LEAVE_GAME);
					}));
				});
			}));
			yield break;
		}
		
		// Reset again before JoinRoom so that the SUCCESS value from the lobby step cannot be read
		// as a join result.
		resultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		yield return StartCoroutine(pcm.JoinRoom(retryRoomName,delegate(PhotonConnectManager.ConnectResultType obj) {
			resultType = obj;
		}));
		switch (resultType) {
			case PhotonConnectManager.ConnectResultType.SUCCESS:
				// A SUCCESS result is followed by polling every 0.1 s until pcm reports IN_ROOM,
				// so the round animation and pgm.Init run only once the client is actually in the
				// room.
				while(pcm.state != PhotonConnectManager.State.IN_ROOM){
					yield return new WaitForSeconds(0.1f);
				}
				
				yield return StartCoroutine(roundEffect.StartRoundNextAnimetion(1,nowBgSp,nextBgSp));
				PhotonGameManager pgm = RPCManager.instance.pgm;
				
				pgm.Init();
				canUpdateFlg = true;
				ChangeState(State.CONNECT_IN_ROOM);
				break;
			// A full server gets its own message asking the user to try later; both error cases
			// end in LEAVE_GAME once the dialog is clicked and hidden.
			case PhotonConnectManager.ConnectResultType.ERROR_MAX_CCU_REACHED:
				commonDialog.SetSize(600,400);
				StartCoroutine(commonDialog.ShowCoroutine(0.3f,"現在サーバーが混み合っています\n時間をおいて接続してください。\nロビーに戻ります。",delegate {
					commonDialog.SetClickAction(delegate {
						StartCoroutine(commonDialog.HideCoroutine(0.3f,delegate {
							ChangeState(State.LEAVE_GAME);
						}));
					});
				}));
				break;
			case PhotonConnectManager.ConnectResultType.ERROR_COMMON:
				commonDialog.SetSize(600,400);
				StartCoroutine(commonDialog.ShowCoroutine(0.3f,"エラーが発生しました。\nロビーに戻ります。",delegate {
					commonDialog.SetClickAction(delegate {
						StartCoroutine(commonDialog.HideCoroutine(0.3f,delegate {
							ChangeState(State.LEAVE_GAME);
						}));
					});
				}));
				break;
		}
	}
	
	/// <summary>
	/// Shows whatever message is already set on commonDialog, for example by ForceEndRound. A click
	/// hides it and moves to messegeViewEndState, so that field must be set before the state
	/// changes to VIEW_MESSAGE.
	/// </summary>
	IEnumerator StartViewMessage ()
	{
		commonDialog.SetSize(COMMON_DIALOG_WIDTH,COMMON_DIALOG_HEIGHT);
		commonDialog.SetClickAction(delegate {
			StartCoroutine(commonDialog.HideCoroutine(0.3f,delegate {
				ChangeState(messegeViewEndState);
			}));
		});
		// Show is not awaited, so the 0.3 s wait below matches the show duration.
		commonDialog.Show(0.3f);
		yield return new WaitForSeconds(0.3f);
	}
	
	IEnumerator StartLeaveGame ()
	{
		// Read before anything is reset, because dataBagLeaveFlg is cleared further down and
		// pgm.Init runs; true only for a human-vs-human player who did not leave through the
		// data-bag path.
		bool isPlayer = !cpuPlayFlg && RPCManager.instance.pgm.myPlayerData != null && RPCManager.instance.pgm.myPlayerData.isPlayer() && !dataBagLeaveFlg;
		if(commonDialog.showFlg){
			yield return StartCoroutine(commonDialog.HideCoroutine(0.3f,null));
		}
		
		if(!fadeObj.isFadeOn()){
			fadeObj.Fade(0.4f,0.3f,0.0f);
		}
		if(!connectDialog.gameObject.activeSelf){
			yield return StartCoroutine(connectDialog.Show(0.5f));
		}
		
		
		// dicWinningLabel needs an entry for every PlayerType value, otherwise the indexer throws
		// KeyNotFoundException.
		foreach (PlayerType playerType in System.Enum.GetValues(typeof(PlayerType))) {
			foreach(WinningLabel winningLabel in dicWinningLabel[playerType].Values){
				winningLabel.SetHide();
			}
		}		
		
		GameProgressDataManager.instance.ClearData();
		CounterEventManager.instance.Init();
		// The room name is kept before disconnecting, because it is the room
		// StartRematchPhotonRoom rejoins.
		if(PhotonNetwork.room != null){
			retryRoomName = PhotonNetwork.room.name;
		}
		
		string loadLevel = string.Empty;
		Constants.GameMode gameMode = GlobalData.instance.gameMode;
		PhotonConnectManager.ConnectResultType connectResultType = PhotonConnectManager.ConnectResultType.ERROR_COMMON;
		// Pending result-view users send the flow to Result whatever the mode. Otherwise ONLINE
		// goes to Lobby, FRIEND and PASSWORD go to FriendLobby, and any other mode goes to Title
		// without a disconnect, which leaves connectResultType at ERROR_COMMON in the debug log.
		if(GameBattleSaveData.instance.GetResultViewUserIdList().Count > 0){
			yield return StartCoroutine(RPCManager.instance.pcm.DisconnectCoroutine (delegate(PhotonConnectManager.ConnectResultType obj) {
				connectResultType = obj;
			}));
			loadLevel = "Result";
		}else{
			if(gameMode == Constants.GameMode.ONLINE){
				yield return StartCoroutine(RPCManager.instance.pcm.DisconnectCoroutine (delegate(PhotonConnectManager.ConnectResultType obj) {
					connectResultType = obj;
				}));
				loadLevel = "Lobby";
			}else if(gameMode == Constants.GameMode.FRIEND){
				yield return StartCoroutine(RPCManager.instance.pcm.DisconnectCoroutine (delegate(PhotonConnectManager.ConnectResultType obj) {
					connectResultType = obj;
				}));
				loadLevel = "FriendLobby";
			}else if(gameMode == Constants.GameMode.PASSWORD){
				yield return StartCoroutine(RPCManager.instance.pcm.DisconnectCoroutine (delegate(PhotonConnectManager.ConnectResultType obj) {
					connectResultType = obj;
				}));
				loadLevel = "FriendLobby";
			}else{
				if(Debug.isDebugBuild){
					Debug.Log("StartLeaveGame loadLevel error gameMode:"+gameMode);
				}
				loadLevel = "Title";
			}
		}
		
		if(Debug.isDebugBuild){
			DebugProgressInfo.instance.AppendLine("GameController StartLeaveGame Disconnect gameMode:"+gameMode+" resultType:"+connectResultType,true);
		}
		
		// The properties are rebuilt and pgm is reset after the disconnect, so the next room
		// starts from clean player data.
		PhotonNetwork.player.SetCustomProperties(GamePlayerData.CreateCustomPlayerProperties());
		RPCManager.instance.pgm.Init();
		dataBagLeaveFlg = false;
		GameBattleSaveData.instance.ClearLastGameData();
		
		// Recorded before StartConnectLeaveGame runs and passed to gameLifeViewer.Show further
		// down.
		int prevLifeNum = UserData.instance.userTicketData.hasTicketNum;
		
		// Non-players, and players who won, skip the retry and rematch flow; they only send the
		// result and see the leave message.
		if(isPlayer){
			GameResultData myResultData = roundDataManager.GetTargetPlayerResultData(PlayerType.MY);
			
			if(myResultData.GetGameResult() == Constants.GameResultType.LOSE || myResultData.GetGameResult() == Constants.GameResultType.DRAW){
				// The retry and rematch offers appear only while the total result screen is up. A
				// loss or draw shown elsewhere goes to the life viewer and then the leave message.
				if(resultViewer.state == GameResultViewer.State.TOTAL_RESULT){
					yield return StartCoroutine(resultViewer.HideLifeViewer());
					resultViewer.TotalResult2LeaveRoom(loadLevel);
					
					int continueParam = 0;
					
					// A paid retry is offered only for a win chain of 2 or more and when the retry
					// shop item exists. For example, winChainNum 1 skips the dialog and
					// continueParam stays 0.
					int winChainNum = UserData.instance.userInfo.GetChainWinNum(GlobalData.instance.gameMode,GlobalData.instance.gameRoundType);
					if(winChainNum >= 2){
						ServerShopData shopData = GlobalData.instance.GetServerShopData ("jp.zensatra.hfvs.retry");
						if(shopData != null){
							retryConfirmDialog.SetWinChainNum(winChainNum);
							
							retryConfirmDialog.SetOnRetry(delegate {
								if(Debug.isDebugBuild){
									DebugProgressInfo.instance.Append("RETRY EXEC",true);
								}
								StartCoroutine(retryConfirmDialog.Hide());
								continueParam = 1;
							});
							retryConfirmDialog.SetOnCansel(delegate {
								if(Debug.isDebugBuild){
									DebugProgressInfo.instance.Append("RETRY CANCEL",true);
								}
								StartCoroutine(retryConfirmDialog.Hide());
								continueParam = 0;
							});
							yield return StartCoroutine(retryConfirmDialog.Show());
							// The dialog's callbacks hide it and set continueParam, so this loop
							// waits until one of them has run.
							while(retryConfirmDialog.gameObject.activeSelf){
								yield return null;
							}
				
							
							// The purchase is polled until it is no longer connecting. Any
							// purchase error drops continueParam back to 0, so the server is told
							// not to continue.
							if(continueParam == 1){
								InAppPurchaseManager.instance.ConnectPurchase (shopData);
								while(InAppPurchaseManager.instance.connecting){
									yield return null;
								}
								if(Debug.isDebugBuild){
									DebugProgressInfo.instance.AppendLine("InAppPurchaseManager retry errorFlg:"+InAppPurchaseManager.instance.errorFlg
									+" responseCode"+InAppPurchaseManager.instance.responseCode
									+" errorMsg"+InAppPurchaseManager.instance.errorMsg,true);
								}
								if(InAppPurchaseManager.instance.errorFlg){
									continueParam = 0;
								}
							}
						}
					}
					
					// continueParam reaches the server as the "continue" field; 1 only after the
					// user confirmed the retry and the purchase reported no error.
					yield return StartCoroutine(StartConnectLeaveGame(isPlayer,continueParam));
					yield return StartCoroutine(connectDialog.Hide(0.5f));
					// ONLINE goes straight to the leave message. FRIEND and PASSWORD first offer a
					// rematch; other modes show nothing in this switch.
					switch (gameMode) {
						case Constants.GameMode.ONLINE:
							resultViewer.ViewTotalResult2LeaveRoomMsgDialog(myResultData.GetGameResult() == Constants.GameResultType.DRAW);
							break;
						case Constants.GameMode.PASSWORD:
						case Constants.GameMode.FRIEND:
							int usedLifeNum = GlobalData.instance.serverConstantsData.GetUsedTicketNum(GlobalData.instance.gameRoundType);
							// The rematch is offered only if the user holds enough tickets for the
							// round type. For example, usedLifeNum 2 with hasTicketNum 1 skips
							// straight to the leave message.
							if(UserData.instance.userTicketData.hasTicketNum >= usedLifeNum){
								StartCoroutine(resultViewer.ShowLifeViewer());
								bool rematch = false;
								rematchConfirmDialog.SetOnRematch(delegate {
									rematch = true;
									StartCoroutine(rematchConfirmDialog.Hide());
								});
								rematchConfirmDialog.SetOnCansel(delegate {
									rematch = false;
									StartCoroutine(rematchConfirmDialog.Hide());
								});
								yield return StartCoroutine(rematchConfirmDialog.Show());
								while(rematchConfirmDialog.gameObject.activeSelf){
									yield return null;
								}
								
								StartCoroutine(resultViewer.HideLifeViewer());
								// On a rematch the game is cleaned and the state moves to
								// CONNECT_PHOTON_REMATCH_ROOM. The yield break keeps the leave
								// message from showing, and loadLevel goes unused.
								if(rematch){
									CleanGame();
									resultViewer.HideTotalResutl();
									ChangeState(State.CONNECT_PHOTON_REMATCH_ROOM);
									yield break;
								}
							}
							resultViewer.ViewTotalResult2LeaveRoomMsgDialog(myResultData.GetGameResult() == Constants.GameResultType.DRAW);
							break;
					}
				}else{
					// Sends the result with continue 0, then waits until gameLifeViewer
					// deactivates itself before showing the leave message.
					yield return StartCoroutine(StartConnectLeaveGame(isPlayer,0));
					yield return StartCoroutine(connectDialog.Hide(0.5f));
					StartCoroutine(gameLifeViewer.Show(prevLifeNum));
					while(gameLifeViewer.gameObject.activeSelf){
						yield return null;
					}						
					commonDialog.SetSize(COMMON_DIALOG_WIDTH,COMMON_DIALOG_HEIGHT);
					// The callback passed to ShowCoroutine makes the ad banner visible again if it
					// is hidden, then loads the scene chosen above.
					commonDialog.SetUpdateHideTimer(2f);
					yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f,"部屋から退室しました。",delegate {
						if (!AdManager.instance.visible) {
							AdManager.instance.SetVisible(true);
						}
						TransitonController.LoadLevel(loadLevel,false,0);
					}));
				}
			}else{
				yield return StartCoroutine(StartConnectLeaveGame(isPlayer,0));
				yield return StartCoroutine(connectDialog.Hide(0.5f));
				commonDialog.SetSize(COMMON_DIALOG_WIDTH,COMMON_DIALOG_HEIGHT);
				commonDialog.SetUpdateHideTimer(2f);
				yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f,"部屋から退室しました。",delegate {
					if (!AdManager.instance.visible) {
						AdManager.instance.SetVisible(true);
					}
					TransitonController.LoadLevel(loadLevel,false,0);
				}));
			}
		}else{
			yield return StartCoroutine(StartConnectLeaveGame(isPlayer,0));
			yield return StartCoroutine(connectDialog.Hide(0.5f));
			commonDialog.SetSize(COMMON_DIALOG_WIDTH,COMMON_DIALOG_HEIGHT);
			commonDialog.SetUpdateHideTimer(2f);
			yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f,"部屋から退室しました。",delegate {
				if (!AdManager.instance.visible) {
					AdManager.instance.SetVisible(true);
				}
				TransitonController.LoadLevel(loadLevel,false,0);
			}));
		}
	}
	
	/// <summary>
	/// Fades and shows the connect dialog if not already shown, then sends a LEAVE_ROOM request
	/// with the round type under "gt" and the outcome under "result". A player also sends
	/// "continue"; a non-player sends result 0. Polls isDone every 0.1 s and then checks the
	/// response with INIT as a sentinel: any other state returned is switched to and the coroutine
	/// ends.
	/// </summary>
	private IEnumerator StartConnectLeaveGame(bool isPlayer,int continueParam = 0){
		if(!fadeObj.isFadeOn()){
			fadeObj.Fade(0.4f,0.3f,0.0f);
		}
		
		
		if(!connectDialog.gameObject.activeSelf){
			yield return StartCoroutine(connectDialog.Show(0.5f));
		}
		
		connector.Init(ConnectObject.ConnectType.LEAVE_ROOM);
		int result = 0;
		// The table is indexed first by game mode, then by the round type of the finished round.
		connector.SetTypeFormData("gt",Constants.CONNECT_SEND_ROUND_TYPE[GlobalData.instance.gameMode][roundDataManager.roundType]);
		if(isPlayer){
			GameResultData myResultData = roundDataManager.GetTargetPlayerResultData(PlayerType.MY);
			// Sends the integer value of the local player's GameResultType.
			result = (int)myResultData.GetGameResult();
			connector.SetTypeFormData("result",result);
			connector.SetTypeFormData("continue",continueParam);
		}else{
			connector.SetTypeFormData("result",result);
		}
		if(Debug.isDebugBuild){
			DebugProgressInfo.instance.AppendLine("StartConnectLeaveGame isPlayer:"+isPlayer+" result:"+result+" continueParam:"+continueParam,true);
		}
		connector.Connect(3);
		while(!connector.isDone){
			yield return new WaitForSeconds(0.1f);
		}
		
		State nextState = State.INIT;
		nextState = CheckConnectResponseError(nextState);
		if(nextState != State.INIT){
			ChangeState(nextState);
			yield break;
		}
	}
	
	/// <summary>
	/// Generic error with no recovery: the click-free dialog's callback disconnects Photon and,
	/// after hiding, loads Boot if the local user was a player, or Title otherwise.
	/// </summary>
	private IEnumerator StartErrorCommon(){
		if(!fadeObj.isFadeOn()){
			fadeObj.Fade(0.4f,0.3f,0.0f);
		}
		commonDialog.SetSize(COMMON_DIALOG_WIDTH,COMMON_DIALOG_HEIGHT);
		commonDialog.SetUpdateHideTimer(2f);
		string msg = "エラーが発生しました。\nタイトルに戻ります。";
		yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f,msg,delegate {
			RPCManager.instance.pcm.Disconnect();
			StartCoroutine(commonDialog.HideCoroutine(0.3f,delegate {
				if(RPCManager.instance.pgm.myPlayerData != null && RPCManager.instance.pgm.myPlayerData.isPlayer()){
					TransitonController.LoadLevel("Boot",false,0);
				}else{
					TransitonController.LoadLevel("Title",false,0);
				}
			}));
		}));
	}
	
	/// <summary>
	/// Error after a failed server request. The dialog is moved under uiOnNGUIPanel at depth 900 so
	/// it shows above the game UI, and debug builds append the response code. A click leads to
	/// LEAVE_GAME, which runs the full leave flow.
	/// </summary>
	private IEnumerator StartConnectErrorCommon(){
		if(!fadeObj.isFadeOn()){
			fadeObj.Fade(0.4f,0.3f,0.0f);
		}
		
		commonDialog.transform.SetParent(this.uiOnNGUIPanel.transform);
		commonDialog.SetSize(COMMON_DIALOG_WIDTH,COMMON_DIALOG_HEIGHT);
		commonDialog.SetUpdateHideTimer(2f);
		commonDialog.SetDepth(900);
		string msg = "エラーが発生しました。\nロビーに戻ります。";
		if(Debug.isDebugBuild){
			msg += "\n["+connector.responseCode+"]";
		}
		yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f,msg,delegate {
			commonDialog.SetClickAction(delegate {
				StartCoroutine(commonDialog.HideCoroutine(0.3f,delegate {
					ChangeState(State.LEAVE_GAME);
				}));
			});
		}));
	}
	
	/// <summary>
	/// Disconnects from Photon first, then builds an update dialog under uiOnNGUIPanel at depth
	/// 900; no state change follows in this coroutine.
	/// </summary>
	private IEnumerator StartConnectErrorVersionUp(){
		RPCManager.instance.pcm.Disconnect();
		CommonNGUIUpdateDialog updateDialog = CommonNGUIUpdateDialog.CreateObject(this.uiOnNGUIPanel.gameObject);
		updateDialog.Init();
		updateDialog.SetDepth(900);
		yield return StartCoroutine(updateDialog.Show(0.3f));
	}
	
	/// <summary>
	/// Same pattern as the update case, with the dialog built from the maintenance type held by
	/// MaintenanceData.
	/// </summary>
	private IEnumerator StartConnectErrorMaintenance(){
		RPCManager.instance.pcm.Disconnect();
		CommonNGUIMaintenanceDialog maintenanceDialog = CommonNGUIMaintenanceDialog.CreateObject(this.uiOnNGUIPanel.gameObject);
		maintenanceDialog.Init(MaintenanceData.instance.type);
		maintenanceDialog.SetDepth(900);
		yield return StartCoroutine(maintenanceDialog.Show(0.3f));
	}
	
	/// <summary>
	/// Same pattern again for a ban, creating the ban dialog under uiOnNGUIPanel.
	/// </summary>
	private IEnumerator StartConnectErrorBan(){
		RPCManager.instance.pcm.Disconnect();
		NGUIBanDialog banDialog = NGUIBanDialog.CreateObject(this.uiOnNGUIPanel.gameObject,true);
		banDialog.Init(0.8f);
		banDialog.SetDepth(900);
		yield return StartCoroutine(banDialog.Show(0.3f));
	}
	
	/// <summary>
	/// Stops a round in progress: cancels any selected card, clears input and tweens, and hides the
	/// effects, the action viewer, the koikoi dialog, the cursor, the stamps and the record dialog.
	/// It then shows msg through VIEW_MESSAGE and continues to RETRY.
	/// </summary>
	private void ForceEndRound(string msg){
		fadeObj.Fade(0.4f,0.3f,0.0f);
		CardObject selectCard = OnInputEventGetSelectCard();
		if(selectCard != null){
			OnInputEventCancelSelectCard(selectCard);
		}
		GameInputManager inputManager = base.gameObject.GetComponent<GameInputManager>();
		inputManager.ClearParam();
		
		
		if(Debug.isDebugBuild){
			Debug.Log("ForceEndRound");
		}
		List<CardObject> allCardObjectList = CardObject.GetCardObjectList();
		foreach (CardObject card in allCardObjectList) {
			card.cardEffect.SetView(false);
			MyTween myTween = card.gameObject.GetComponent<MyTween>();
			if(myTween != null){
				myTween.Clear();
			}
		}
		// Only the three listed viewer states have a hide call; in any other state the viewer is
		// left as it is.
		switch (selectCardActionViewer.state) {
			case GameSelectCardActionViewer.State.HAND_SELECT:
				StartCoroutine(selectCardActionViewer.HideHandAction());
				break;
			case GameSelectCardActionViewer.State.DECK_SELECT:
				StartCoroutine(selectCardActionViewer.HideDeckAction());
				break;
			case GameSelectCardActionViewer.State.ENEMY_PLAY:
				StartCoroutine(selectCardActionViewer.HideEnemyAction());
				break;
		}
		if(koikoiDialog.gameObject.activeSelf){
			koikoiDialog.SetView(false,KoiKoiDialog.Type.SELF_KOIKOI,false);
		}
		
		deckCardViewer.GetOpenCard();
		
		StartCoroutine(HidePlayerIconCursor());
		
		StartCoroutine(stampButtonViewer.Hide(0.3f));
		if(userRecordDialog.gameObject.activeSelf || userRecordDialog.showFlg){
			nguiFade.Fade(0f,0.3f,0.0f);
			StartCoroutine(userRecordDialog.Hide());
		}
		
		commonDialog.SetMessage(msg);
		commonDialog.SetUpdateHideTimer(2f);
		// Must be set before ChangeState, because StartViewMessage reads it when the dialog is
		// clicked.
		messegeViewEndState = State.RETRY;
		ChangeState(State.VIEW_MESSAGE);
	}
	
	/// <summary>
	/// Applies only to random online rooms; FRIEND and PASSWORD return early and leave the room
	/// untouched. Caps the room at 2 players, initialises its custom properties with the local user
	/// id and publishes both the properties and the subset listed in the lobby. At this point
	/// friendGameFlg is false, so true is passed to InitCustomRoomProperties.
	/// </summary>
	private void InitOnlineRoomCustomProperties(){
		bool friendGameFlg = GlobalData.instance.gameMode == Constants.GameMode.FRIEND || GlobalData.instance.gameMode == Constants.GameMode.PASSWORD;
		if(friendGameFlg){
			return;
		}
		PhotonNetwork.room.maxPlayers = 2;
		
		ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.room.customProperties;
		PhotonGameManager.InitCustomRoomProperties (customProperties, !friendGameFlg);
		PhotonGameManager.SetUserIdPropertie(customProperties,UserData.instance.userInfo.userId);
		
		PhotonNetwork.room.SetCustomProperties (customProperties);
		
		List<string> propertiesListedInLobby = PhotonConnectManager.CreatePropertiesForLobby(customProperties);
		PhotonNetwork.room.SetPropertiesListedInLobby (propertiesListedInLobby.ToArray ());
		
		if(Debug.isDebugBuild){
			DebugProgressInfo.instance.AppendLine("SetCustomProperties maxPlayers"+PhotonNetwork.room.maxPlayers,true);
		}
	}
	
	/// <summary>
	/// Rewrites the room's user id, user name and win-chain properties so they describe the given
	/// user, then republishes the lobby-listed subset. CPU games and users without UserInfoData are
	/// skipped.
	/// </summary>
	private void ChangeTargetUserRoomCustomProperties(string userId){
	
		if(cpuPlayFlg){
			return;
		}
		
		UserInfoData userInfo = UserInfoData.GetUserInfo(userId);
		if(userInfo == null){
			return;
		}
		
		Constants.GameMode gameMode = GlobalData.instance.gameMode;
		Constants.RoundType gameRoundType = GlobalData.instance.gameRoundType;
		ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.room.customProperties;
		
		PhotonGameManager.SetUserIdPropertie(customProperties,userId);
		PhotonGameManager.SetUserNamePropertie(customProperties,userInfo.userName);
		// The win-chain count is stored as a string, taken for the current mode and round type.
		PhotonGameManager.SetChainWinNum(customProperties,userInfo.GetChainWinNum(gameMode,gameRoundType).ToString());
		PhotonNetwork.room.SetCustomProperties (customProperties);
		
		List<string> propertiesListedInLobby = PhotonConnectManager.CreatePropertiesForLobby(customProperties);
		PhotonNetwork.room.SetPropertiesListedInLobby (propertiesListedInLobby.ToArray ());
		
		if(Debug.isDebugBuild){
			DebugProgressInfo.instance.AppendLine("ChangeTargetUserRoomCustomProperties userId:"+userId,true);
		}
	}
	
	/// <summary>
	/// Drops the stamp if the user has no info object, stamps are turned off in options, the user
	/// is blocked or on the NG list, or any of the three player records is missing. Otherwise it
	/// picks one of six view types from the local role and the sender, plays the stamp's sound and,
	/// if sendRPCFlg is set, forwards it to the other clients.
	/// </summary>
	private void ViewStamp(string userId,StampData.StampType stampType,bool sendRPCFlg = false){
		if(!dicUserInfoObj.ContainsKey(userId)){
			return;
		}
		
		bool viewStampFlg = (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIEW_STAMP_FLG);
		if(!viewStampFlg){
			return;
		}
		
		if(FriendDataManager.instance.isBlockUser(userId)){
			return;
		}
		
		if(GlobalData.instance.isNgUser(userId)){
			return;
		}
		
		GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
		// When the local user is not a player, this record stands in for the local user: matching
		// its userId gives SPECTOR_MY.
		GamePlayerData spectorData = RPCManager.instance.pgm.playerData2;
		GamePlayerData targetPlayerData = RPCManager.instance.pgm.GetGamePlayerFromUserId(userId);
		
		if(myPlayerData == null || spectorData == null || targetPlayerData == null){
			return;
		}
		
		GameUserInfoObject userInfoObj = dicUserInfoObj[userId];
		// Example: a local player receiving a stamp from the other player gets PLAYER_ENEMY, and
		// from a spectator gets PLAYER_SPECTOR.
		if(myPlayerData.isPlayer()){
			if(myPlayerData.userId.Equals(targetPlayerData.userId)){
				stampObjectViewer.PushStamp(userInfoObj.transform.localPosition,stampType,GameStampObject.ViewType.PLAYER_MY);
			}else if(targetPlayerData.isPlayer()){
				stampObjectViewer.PushStamp(userInfoObj.transform.localPosition,stampType,GameStampObject.ViewType.PLAYER_ENEMY);
			}else{
				stampObjectViewer.PushStamp(userInfoObj.transform.localPosition,stampType,GameStampObject.ViewType.PLAYER_SPECTOR);
			}
		}else{
			if(spectorData.userId.Equals(targetPlayerData.userId)){
				stampObjectViewer.PushStamp(userInfoObj.transform.localPosition,stampType,GameStampObject.ViewType.SPECTOR_MY);
			}else if(targetPlayerData.isPlayer()){
				stampObjectViewer.PushStamp(userInfoObj.transform.localPosition,stampType,GameStampObject.ViewType.SPECTOR_ENEMY);
			}else{
				stampObjectViewer.PushStamp(userInfoObj.transform.localPosition,stampType,GameStampObject.ViewType.SPECTOR_SPECTOR);
			}
		}
		StampData stampData = StampDataManager.instance.GetStampData(stampType);
		if(stampData !=null){
			SoundManager.instance.PlaySe(stampData.seType,1f,0f,true);
		}
		if(sendRPCFlg){
			RPCManager.instance.pgm.SendRPCPushStamp(stampType);
		}
	}
	
	/// <summary>
	/// Only players react. On the player's own turn the other hand cards are reset, this one is
	/// selected, the hand action is shown and the stamps are hidden; the matching field cards are
	/// highlighted on either turn.
	/// </summary>
	public void OnInputEventSelectHandCard(CardObject cardObj){
		if(RPCManager.instance.pgm.myPlayerData.isPlayer()){
			if(currentPlayer == PlayerType.MY){
				foreach (CardObject card in dicHandViewer[PlayerType.MY].cards) {
					dicHandViewer[PlayerType.MY].SetNormal(card);
				}
				dicHandViewer[PlayerType.MY].SetSelect(cardObj);
				StartCoroutine(selectCardActionViewer.ShowHandAction());
				StartCoroutine(stampButtonViewer.Hide(0.1f));
			}
			fieldCardViewer.SetActiveMatchingFieldCard(cardObj);
		}
	}
	
	/// <summary>
	/// Returns every card in HAND_SELECT to its hand position at scale M, using the tween from
	/// ResetPosition when there is one and NormalScale when there is none. The field highlight,
	/// hand action and stamps are restored only if a card was actually cancelled.
	/// </summary>
	public void OnInputEventCancelSelectHandCard(){
		if(!RPCManager.instance.pgm.myPlayerData.isPlayer()){
			return;
		}
		bool cancelFlg = false;
		Vector3 localScale = Vector3.one * CardObject.CARD_SCALES[CardObject.CardScaleType.SCALE_M];
		foreach(CardObject card in dicHandViewer[PlayerType.MY].cards) {
			if(card.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT){
				MyTween resultTween = dicHandViewer[PlayerType.MY].ResetPosition(card,true);
				if(resultTween != null){
					resultTween.Scale(localScale,null);
				}else{
					card.NormalScale(true,0.4f,0f);
				}
				card.ChangeState(CardObject.CardState.CARD_STATE_SELF_HAND);
				card.ChangeSpLayer("HandCards");
				cancelFlg = true;
			}
		}
		if(cancelFlg){
			fieldCardViewer.ClearMatchingFieldCard();
			StartCoroutine(selectCardActionViewer.HideHandAction());
			StartCoroutine(stampButtonViewer.Show(0.3f, true));
		}
	}
	
	/// <summary>
	/// Sends the card back by its current state; a hand card is reset only if that hand's list
	/// holds it. Cards in any other state are left as they are.
	/// </summary>
	public void OnInputEventCancelSelectCard(CardObject cardObj){
		if(cardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT){
			if(dicHandViewer[PlayerType.MY].cards.Contains(cardObj)){
				dicHandViewer[PlayerType.MY].ResetPositionWithSelectCard(cardObj);
			}
		}else if(cardObj.cardState == CardObject.CardState.CARD_STATE_SELF_HAND){
			if(dicHandViewer[PlayerType.MY].cards.Contains(cardObj)){
				dicHandViewer[PlayerType.MY].ResetPosition(cardObj,true);
			}
		}else if(cardObj.cardState == CardObject.CardState.CARD_STATE_ENEMY_HAND){
			if(dicHandViewer[PlayerType.ENEMY].cards.Contains(cardObj)){
				dicHandViewer[PlayerType.ENEMY].ResetPosition(cardObj,true);
			}
		}else if(cardObj.cardState == CardObject.CardState.CARD_STATE_DECK_OPEN){
			deckCardViewer.ResetPosition(cardObj);
		}else if(cardObj.cardState == CardObject.CardState.CARD_STATE_FIELD){
			fieldCardViewer.ResetPosition(cardObj,0.2f,0f);
		}
	}
	
	/// <summary>
	/// Players only. Whichever way the card is reset, the hand action is shown and the stamps are
	/// hidden afterward.
	/// </summary>
	public void OnInputEventResetpositionHandCard(CardObject cardObj){
		if(!RPCManager.instance.pgm.myPlayerData.isPlayer()){
			return;
		}
		if(cardObj.cardState == CardObject.CardState.CARD_STATE_HAND_SELECT){
			dicHandViewer[PlayerType.MY].ResetPositionWithSelectCard(cardObj);
		}else{
			dicHandViewer[PlayerType.MY].ResetPosition(cardObj,true);
		}
		StartCoroutine(selectCardActionViewer.ShowHandAction());
		StartCoroutine(stampButtonViewer.Hide(0.1f));
	}
}
