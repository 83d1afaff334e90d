/*
 * Runs a two-player card game over Photon as a state machine that ChangeState moves forward by
 * ending the old state and starting the new one. The master client enters room players and assigns
 * them to seats. It also waits until both players have published READY_OK in their custom
 * properties, then picks each round's starting player and deck. Full game state moves between
 * clients as a serialized string that GetSendGameData writes and SetSendGameData reads back field
 * by field in the same order. On each end the player1 client swaps MY and ENEMY for the turn
 * state, current player and koi-koi counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GameInputManager))]
public partial class GameController : Photon.MonoBehaviour, GameInputManager.InputEventListner {
	//------------------------------------------
	private const float SEND_REQUEST_GAME_DATA_TIME = 1f;
	private const float PARENT_SELECT_DIALOG_VIEW_TIME = 2f;
	private const int COMMON_DIALOG_WIDTH = 420;
	private const int COMMON_DIALOG_HEIGHT = 300;
	/// <summary>
	/// Dialog texts shown when a round or the match is ended early, or when a player leaves and is
	/// forced out, plus the two messages announcing first or second turn.
	/// </summary>
	private const string FORCE_END_ROUND_MSG_LEAVE_PLAYER = "対戦者が退室したため\n対局を終了します。";
	private const string FORCE_END_ROUND_MSG_ENTORY_PLAYER = "観戦者が現れたため\nコンピュータ戦を\n終了します。";
	private const string FORCE_END_ROUND_MSG_ENTORY_PLAYER_2_SPECTOR = "コンピュータ戦を\n終了しています。";
	private const string FORCE_END_GAME_MSG_PLAYER = "相手が退室したため\nあなたを勝者として\n対戦を終了します。";
	private const string FORCE_END_GAME_MSG_SPECTOR = "対戦者が退室したため\n対戦を終了します。";
	private const string LEAVE_MSG_FORCE_LOSE = "対戦は終了しました。\n\n敗北となるため\n部屋から追い出されます。";
	private const string PARENT_SELECT_MSG_PARENT = "あなたは親（先攻）です";
	private const string PARENT_SELECT_MSG_CHILD = "あなたは子（後攻）です";
	private const int USER_ICON_DEPTH = 5;
	private const int USER_ICON_CURSOR_DEPTH = 10;
	private const string USER_ICON_SURSOR_NAME = "UserIconCursor";

	//------------------------------------------
	public static GameController instance = null;
	private static NGUIFadeObject nguiAllFade = null;

	[SerializeField]
	private UIPanel uiPanel;
	[SerializeField]
	private UIPanel uiResultPanel;
	[SerializeField]
	private UIPanel uiOnNGUIPanel;
	[SerializeField]
	private UIPanel uiPanelTop;
	[SerializeField]
	private UIPanel uiPanelBottom;
	[SerializeField]
	private UIPanel uiOnNGUIPanelBottom;

	public CommonCamera mainCamera;
	public UICamera uiCamera;
	public SpriteRenderer nowBgSp;
	public SpriteRenderer nextBgSp;

	private static readonly List<CounterEventManager.CounterEventType> CHECK_TURN_EVENT_LIST = new List<CounterEventManager.CounterEventType> {
		CounterEventManager.CounterEventType.GAME_START_OPEN_DECK,
		CounterEventManager.CounterEventType.GAME_END_OPEN_DECK,
		CounterEventManager.CounterEventType.GAME_GET_FIELD_GET_CARD,
		CounterEventManager.CounterEventType.GAME_CHECK_WINNING_HAND,
	};
	private static readonly List<CounterEventManager.CounterEventType> CHECK_GAME_END_EVENT_LIST = new List<CounterEventManager.CounterEventType> {
		CounterEventManager.CounterEventType.GAME_START_DEAL,
	};

	/// <summary>
	/// The default State value is treated as "not started yet" by EntoryPlayerList and
	/// SelectPlayer.
	/// </summary>
	private State state;
	private TurnState turnState;
	private TimeChecker updateTimeChecker;
	private TimeChecker stateHoldErrorTimeChecker;
	private DeckCardViewer deckCardViewer;
	private FieldCardViewer fieldCardViewer;
	private Dictionary<PlayerType, HandCardViewer> dicHandViewer;
	private Dictionary<PlayerType, GetCardViewer> dicGetCardViewer;
	private GameResultViewer resultViewer;
	private GameEffectManager effectManager;
	private GameRoundDataManager roundDataManager;
	private RoundEffectObject roundEffect;
	private RoundViewer roundViewer;
	private FadeObject fadeObj;
	private NGUIFadeObject nguiFade;
	private KoiKoiDialog koikoiDialog;
	private Dictionary<GameLightObj.LightType, GameLightObj> dicGameLight;
	private int turnNum;
	private bool turnUpSkipFlg;
	/// <summary>
	/// Held from the local point of view and mirrored when sent or received by the player1 client.
	/// </summary>
	private PlayerType currentPlayer;
	private ResultType resultType;
	private Dictionary<PlayerType, List<WinningHandData>> dicWinningData;
	private Dictionary<PlayerType, Dictionary<WinningHandData.WinningHandType, int>> dicWinningTypeValue;
	private Dictionary<PlayerType, Dictionary<WinningHandData.WinningHandType, WinningLabel>> dicWinningLabel;
	/// <summary>
	/// Koi-koi count per side, keyed by the local point of view; SetSendGameData rebuilds it on
	/// every sync.
	/// </summary>
	private Dictionary<PlayerType, int> dicKoiKoiCnt;
	private CommonNGUISprite userIconCursor;
	private CommonNGUITexture winnerUserIcon;
	private bool playerEntoryFlg;
	private bool playerSelectFlg;
	private GameSpectorViewer spectorViewer;
	private GameUserRecordDialog userRecordDialog;
	private TimeChecker playerListGetTimeChecker;
	private PhotonErrorDisconnectDialog errorDCDialog;
	private CommonNGUIDialog commonDialog;
	private NGUIConnectDialog connectDialog;
	private ConnectObject connector;
	private CommonNGUIButton menuButton;
	private GameMenuDialog2 menuDialog2;
	private GameLeaveConfirmDialog leaveConfirmDialog;
	private GameRetryConfirmDialog retryConfirmDialog;
	private GameRematchConfirmDialog rematchConfirmDialog;
	private GameTimeLimitIconViewer timeLimitViewer;
	private GameReadyConfirmManager readyConfirmManager;
	private GameSelectCardActionViewer selectCardActionViewer;
	private GameLifeViewer gameLifeViewer;
	private bool cpuPlayFlg;
	private bool canProcyFlg;
	private bool canUpdateFlg;
	private bool gamePlayFlg;
	private GameStampButtonViewer stampButtonViewer;
	private GameStampObjectViewer stampObjectViewer;
	private GameStampSelectDialog stampSelectViewer;
	private bool dataBagLeaveFlg;
	private DebugLabel debugStateLabel;
	private DebugLabel debugCPLabel;
	private DebugLabel debugPhotonInfoLabel;
	private DebugProgressInfoDialog debugPIDialog;
	private BoxCollider2D debugHitMask;
	private bool debugViewFlg;
	private Dictionary<string, GameUserInfoObject> dicUserInfoObj = new Dictionary<string, GameUserInfoObject>();
	private bool dealFlg = true;
	private Dictionary<PlayerType, GameGetMonViewer> dicGetMonViewer = new Dictionary<PlayerType, GameGetMonViewer>();
	private Dictionary<PlayerType, GameWinningChainViewer> dicWinningChainViewer = new Dictionary<PlayerType, GameWinningChainViewer>();
	/// <summary>
	/// User id to "has left" flag; sent with the game data and used by EntoryPlayerList to restore
	/// the saved state of a seated player who comes back.
	/// </summary>
	private Dictionary<string, bool> dicPlayerLeaveFlg = new Dictionary<string, bool>();
	private State messegeViewEndState = State.LEAVE_GAME;
	private string retryRoomName = string.Empty;

	//------------------------------------------
	void Awake()
	{
		// Set before the first ChangeState so anything run while starting INIT can already reach
		// the controller through instance.
		instance = this;
		ChangeState(State.INIT);
	}

	//------------------------------------------
	private void ChangeState(State nextState)
	{
		// EndState is given the incoming state while state still holds the old one; StartState is
		// then given the previous state while state already holds the new one. For example, INIT
		// to READY calls EndState(READY) and then StartState(INIT).
		if (Debug.isDebugBuild) {
			DebugProgressInfo.instance.AppendLine("[ChangeState] " + state + " -> " + nextState, true);
		}
		EndState(nextState);
		State prevState = state;
		state = nextState;
		StartState(prevState);
	}

	//------------------------------------------
	private State CheckConnectResponseError(State sucsessState)
	{
		// Checks run in a fixed priority and the first match wins. A response with both a
		// maintenance code and errorFlg set therefore gives CONNECT_ERROR_MAINTENANCE, and only a
		// response matching none of them returns sucsessState.
		if (connector.responseCode == ConnectObject.ResponseCode.ERROR_FORCE_UPDATE) {
			return State.CONNECT_ERROR_VERSION_UP;
		}
		if (connector.responseCode == ConnectObject.ResponseCode.ERROR_MAINTENANCE) {
			return State.CONNECT_ERROR_MAINTENANCE;
		}
		if (connector.responseCode == ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_COMMON
			|| connector.responseCode == ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_ICON
			|| connector.responseCode == ConnectObject.ResponseCode.ERROR_BAN_ACCOUNT_NAME) {
			return State.CONNECT_ERROR_BAN;
		}
		// A local user id of "-1" counts as a common error whatever the response code is.
		if (connector.responseCode == ConnectObject.ResponseCode.ERROR_NONE_MY_USER || UserData.instance.userInfo.userId == "-1") {
			return State.CONNECT_ERROR_COMMON;
		}
		if (connector.responseCode == ConnectObject.ResponseCode.ERROR_NAME_EMPTY
			|| connector.responseCode == ConnectObject.ResponseCode.ERROR_NAME_NG
			|| connector.responseCode == ConnectObject.ResponseCode.ERROR_NAME_OVER) {
			return State.CONNECT_ERROR_COMMON;
		}
		if (connector.errorFlg) {
			return State.CONNECT_ERROR_COMMON;
		}
		return sucsessState;
	}

	//------------------------------------------
	private void SendPlayerCustomProperties()
	{
		// Writes the current state under the GAME_STATE key; on the master, CheckPlayerReady reads
		// this key to decide when both players are ready.
		ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.player.customProperties;
		GamePlayerData.SetCustomProperties(properties, Constants.PlayerCustomPropertyKey.GAME_STATE, state);
		PhotonNetwork.player.SetCustomProperties(properties);
	}

	//------------------------------------------
	private List<string> EntoryPlayerList()
	{
		// Only the master client with playerEntoryFlg set fills the list and updates states; every
		// other caller gets an empty list. Each IN_ROOM player that has GamePlayerData is listed
		// and then assigned a new state, which is broadcast by RPC.
		List<string> userIdList = new List<string>();
		if (state == default(State)) {
			return userIdList;
		}
		if (PhotonNetwork.isMasterClient) {
			if (playerEntoryFlg) {
				foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList) {
					string userId = GamePlayerData.GetPlayerUserId(photonPlayer);
					GamePlayerData.State playerState = GamePlayerData.GetPlayerState(photonPlayer);
					if (playerState != GamePlayerData.State.IN_ROOM) {
						continue;
					}
					PhotonGameManager pgm = RPCManager.instance.pgm;
					GamePlayerData gamePlayerData = pgm.GetGamePlayerFromUserId(userId);
					if (gamePlayerData == null) {
						if (Debug.isDebugBuild) {
							DebugProgressInfo.instance.AppendLine("EntoryPlayerList error gamePlayerData null userId:" + userId, true);
						}
						continue;
					}
					userIdList.Add(userId);

					// A seated player who was marked as left and has a saved entry gets that saved
					// state back, and the entry is removed so it is restored only once.
					bool returnFlg = false;
					if (dicPlayerLeaveFlg.ContainsKey(userId) && dicPlayerLeaveFlg[userId]
						&& (userId.Equals(pgm.player1UserId) || userId.Equals(pgm.player2UserId))
						&& pgm.dicReturnRoomPlayer.ContainsKey(userId)) {
						playerState = pgm.dicReturnRoomPlayer[userId];
						pgm.dicReturnRoomPlayer.Remove(userId);
						returnFlg = true;
					}
					// Otherwise new entrants wait while seats are still being filled or a CPU game
					// is running, and become spectators in any other case.
					if (!returnFlg) {
						if (playerSelectFlg) {
							playerState = GamePlayerData.State.WAIT;
						} else if (cpuPlayFlg) {
							playerState = GamePlayerData.State.WAIT;
						} else {
							playerState = GamePlayerData.State.SPECTATOR;
						}
					}
					gamePlayerData.ChangeState(playerState, false);
					pgm.SendRPCChangePlayerState(gamePlayerData.photonPlayerId, gamePlayerData.state);
				}
			}
		}
		return userIdList;
	}

	//------------------------------------------
	private void SelectPlayer()
	{
		// Returns early only when no state has started and entry is also off; if either condition
		// fails, the method carries on.
		if (state == default(State) && !playerEntoryFlg) {
			return;
		}
		PhotonGameManager pgm = RPCManager.instance.pgm;
		if (PhotonNetwork.isMasterClient) {
			// In the pre-game states, the master asks the manager to pick players while a seat is
			// open, then recomputes the flag so it stays true while either seat is empty. Other
			// clients only recompute the flag.
			if (state == State.CHECK_STATE || state == State.READY || state == State.READY_OK) {
				if (playerSelectFlg) {
					pgm.SelectPlayer();
				}
				playerSelectFlg = pgm.playerData1 == null || pgm.playerData2 == null;
			}
		} else if (state == State.CHECK_STATE || state == State.READY || state == State.READY_OK) {
			playerSelectFlg = pgm.playerData1 == null || pgm.playerData2 == null;
		}
	}

	//------------------------------------------
	private bool isPlayerLeaveTiming()
	{
		// True outside the in-match states listed here, from data setup through the result screen.
		return !(state == State.SET_DATA
			|| state == State.CONNECT_GAME_START
			|| state == State.VIEW_PARENT
			|| state == State.MY_TURN
			|| state == State.ENEMY_TURN
			|| state == State.GAME_RESULT);
	}

	//------------------------------------------
	private void CheckPlayerReady()
	{
		// Only the master decides readiness, and only once both seats are filled.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		PhotonGameManager pgm = RPCManager.instance.pgm;
		GamePlayerData player1 = pgm.playerData1;
		GamePlayerData player2 = pgm.playerData2;
		if (player1 == null || player2 == null) {
			return;
		}
		// Each player's published state is read with INIT as the starting value. The game moves to
		// SET_DATA only when both players read READY_OK.
		State player1State = State.INIT;
		GamePlayerData.GetCustomProperties<State>(player1.GetPlayerCustomProperties(), Constants.PlayerCustomPropertyKey.GAME_STATE, ref player1State);
		State player2State = State.INIT;
		GamePlayerData.GetCustomProperties<State>(player2.GetPlayerCustomProperties(), Constants.PlayerCustomPropertyKey.GAME_STATE, ref player2State);
		if (player1State == State.READY_OK && player2State == State.READY_OK) {
			ChangeState(State.SET_DATA);
		}
	}

	//------------------------------------------
	private void SetStartGame()
	{
		// Shuffles the deck, then works out which user starts the round and which state follows,
		// recording both in the progress data.
		if (!PhotonNetwork.isMasterClient) {
			return;
		}
		PhotonGameManager pgm = RPCManager.instance.pgm;
		if (Debug.isDebugBuild) {
			Debug.Log("SetStartGame cpuPlayFlg:" + cpuPlayFlg + " round:" + roundDataManager.round + " player:" + pgm.myPlayerData.isPlayer());
		}
		deckCardViewer.ShuffleDeckCard(null);
		State nextState = State.VIEW_PARENT;
		string startUserId = "-1";
		// For the first round, a new 10-character transaction id is drawn, repeating until it
		// differs from the previous id.
		if (roundDataManager.round == 1) {
			string transactionId = string.Empty;
			do {
				transactionId = Util.GetRandomString(10);
			} while (pgm.gameTransactionId.Equals(transactionId));
			pgm.gameTransactionId = transactionId;
			if (Debug.isDebugBuild) {
				DebugProgressInfo.instance.AppendLine("Create GameTransactionId:" + pgm.gameTransactionId, true);
			}
			// Against the CPU the local user starts and the NPC player is added; otherwise player1
			// starts.
			if (cpuPlayFlg) {
				startUserId = pgm.myPlayerData.userId;
				pgm.AddNpcPlayer();
				GamePlayerData player1 = pgm.playerData1;
				if (player1 != null) {
					ChangeTargetUserRoomCustomProperties(player1.userId);
				}
			} else {
				GamePlayerData player1 = pgm.playerData1;
				if (player1 != null) {
					ChangeTargetUserRoomCustomProperties(player1.userId);
				}
				startUserId = pgm.playerData1.userId;
				// Seated players record both opponents' ids to the battle save and go through
				// CONNECT_GAME_START instead of VIEW_PARENT.
				if (pgm.myPlayerData.isPlayer()) {
					GameBattleSaveData.instance.AddBattleUserId(pgm.player1UserId, false);
					GameBattleSaveData.instance.AddResultViewUserId(pgm.player1UserId, false);
					GameBattleSaveData.instance.AddBattleUserId(pgm.player2UserId, false);
					GameBattleSaveData.instance.AddResultViewUserId(pgm.player2UserId, false);
					GameBattleSaveData.instance.Save();
					nextState = State.CONNECT_GAME_START;
				}
			}
		} else {
			GameRoundDataManager.RoundData prevRoundData = roundDataManager.GetTargetRoundData(roundDataManager.round - 1);
			GamePlayerData myPlayerData = pgm.myPlayerData;
			bool isPlayer1 = myPlayerData.userId.Equals(pgm.playerData1.userId);
			// After a draw the start alternates from the previous round's starter. For round 3
			// following a drawn round 2 that player1 started, player2 starts. A draw in round 1
			// makes player2 start round 2.
			if (prevRoundData.drawFlg) {
				if (roundDataManager.round > 2) {
					GameProgressRoundData prevProgressData = GameProgressDataManager.instance.GetData(roundDataManager.round - 1);
					if (pgm.playerData1.userId.Equals(prevProgressData.startUserId)) {
						startUserId = pgm.playerData2.userId;
					} else {
						startUserId = pgm.playerData1.userId;
					}
				} else {
					startUserId = pgm.playerData2.userId;
				}
			} else if (prevRoundData.winPlayerType == PlayerType.MY) {
				if (myPlayerData.isPlayer()) {
					startUserId = isPlayer1 ? pgm.playerData1.userId : pgm.playerData2.userId;
				} else {
					startUserId = pgm.playerData2.userId;
				}
			} else if (myPlayerData.isPlayer()) {
				startUserId = isPlayer1 ? pgm.playerData2.userId : pgm.playerData1.userId;
			} else {
				startUserId = pgm.playerData1.userId;
			}
		}
		// Records the round, its starting user and the deck data before the state change, so the
		// GetSendGameData call can find this round's start user.
		GameProgressDataManager.instance.SetInitData(roundDataManager.round, startUserId, deckCardViewer.CreateDeckCardData());
		// Updates stay off while the coroutine hides the common dialog and passes nextState on.
		canUpdateFlg = false;
		StartCoroutine(StartHideCommonDialog(nextState));
	}

	//------------------------------------------
	private void SetWinningChainViewer()
	{
		// Does nothing until the local data and both seats exist. A player whose user info is
		// missing shows a chain of 0.
		GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
		GamePlayerData player1 = RPCManager.instance.pgm.playerData1;
		GamePlayerData player2 = RPCManager.instance.pgm.playerData2;
		if (myPlayerData == null || player1 == null || player2 == null) {
			return;
		}
		UserInfoData player1Info = GlobalData.instance.GetUserInfo(player1.userId);
		UserInfoData player2Info = GlobalData.instance.GetUserInfo(player2.userId);
		int player1ChainWin = player1Info == null ? 0 : player1Info.GetChainWinNum(GlobalData.instance.gameMode, roundDataManager.roundType);
		int player2ChainWin = player2Info == null ? 0 : player2Info.GetChainWinNum(GlobalData.instance.gameMode, roundDataManager.roundType);
		// Player1 sees its own chain on the MY side. Player2 and spectators see player1 on the
		// ENEMY side.
		if (myPlayerData.isPlayer() && myPlayerData.userId == player1.userId) {
			dicWinningChainViewer[PlayerType.MY].SetNumValue(player1ChainWin);
			dicWinningChainViewer[PlayerType.ENEMY].SetNumValue(player2ChainWin);
		} else {
			dicWinningChainViewer[PlayerType.MY].SetNumValue(player2ChainWin);
			dicWinningChainViewer[PlayerType.ENEMY].SetNumValue(player1ChainWin);
		}
	}

	//------------------------------------------
	private string GetSendGameData(bool targetPlayer = false)
	{
		// Layout order: transaction id, state, turn state, then deck, field, hands, captured cards
		// and round data. After these come the turn count, the round's starter, the current player
		// and the koi-koi counts for MY then ENEMY. The CPU flag comes last, followed by the
		// leave-flag count and its pairs.
		return Util.Serialize((System.IO.BinaryWriter w) => {
			PhotonGameManager pgm = RPCManager.instance.pgm;
			w.Write(pgm.gameTransactionId);
			GamePlayerData myPlayerData = pgm.myPlayerData;
			GamePlayerData player1 = pgm.playerData1;
			// The receiver works out its own perspective, so the data is written from the same side
			// whoever it is meant for, targetPlayer included.
			bool reverseFlg = myPlayerData.isPlayer() && myPlayerData.userId == player1.userId;
			// The sender rewrites the turn state for the receiver's view: when the two sides see
			// the turn from opposite seats, MY_TURN and ENEMY_TURN are exchanged.
			if (reverseFlg && (state == State.MY_TURN || state == State.ENEMY_TURN)) {
				w.Write(state == State.MY_TURN ? (int)State.ENEMY_TURN : (int)State.MY_TURN);
			} else {
				w.Write((int)state);
			}
			w.Write((int)turnState);
			deckCardViewer.WriteSendData(w);
			fieldCardViewer.WriteSendData(w);
			HandCardViewer.WriteSendData(w, dicHandViewer);
			GetCardViewer.WriteSendData(w, dicGetCardViewer);
			roundDataManager.WriteSendData(w);
			w.Write(turnNum);
			// Needs progress data for the current round, which SetStartGame or an earlier sync
			// provides.
			w.Write(GameProgressDataManager.instance.GetData(roundDataManager.round).startUserId);
			// The player1 client writes the current player mirrored and the two koi-koi counts in
			// swapped order.
			if (!reverseFlg) {
				w.Write((int)currentPlayer);
				w.Write(dicKoiKoiCnt[PlayerType.MY]);
				w.Write(dicKoiKoiCnt[PlayerType.ENEMY]);
			} else {
				w.Write(currentPlayer == PlayerType.MY ? (int)PlayerType.ENEMY : (int)PlayerType.MY);
				w.Write(dicKoiKoiCnt[PlayerType.ENEMY]);
				w.Write(dicKoiKoiCnt[PlayerType.MY]);
			}
			w.Write(cpuPlayFlg);
			w.Write(dicPlayerLeaveFlg.Count);
			foreach (KeyValuePair<string, bool> pair in dicPlayerLeaveFlg) {
				w.Write(pair.Key);
				w.Write(pair.Value);
			}
		});
	}

	//------------------------------------------
	private void SetSendGameData(string data)
	{
		// Reads back exactly the layout written by GetSendGameData. The reader works out its own
		// reverseFlg, so both sides must agree on who player1 is.
		Util.Desirialize(data, (System.IO.BinaryReader r) => {
			PhotonGameManager pgm = RPCManager.instance.pgm;
			pgm.gameTransactionId = r.ReadString();
			if (Debug.isDebugBuild) {
				DebugProgressInfo.instance.AppendLine("Set GameTransactionId:" + pgm.gameTransactionId, true);
			}
			GamePlayerData myPlayerData = pgm.myPlayerData;
			GamePlayerData player1 = pgm.playerData1;
			// Uses the same test as the writer, so a state written by the player1 client is
			// mirrored back, and a state read by the player1 client is mirrored into its own view.
			bool reverseFlg = myPlayerData.isPlayer() && myPlayerData.userId == player1.userId;
			State nextState = (State)r.ReadInt32();
			if (reverseFlg) {
				if (nextState == State.MY_TURN) {
					nextState = State.ENEMY_TURN;
				} else if (nextState == State.ENEMY_TURN) {
					nextState = State.MY_TURN;
				}
			}
			// Held until after ChangeState so the received value replaces whatever starting the
			// new state left in turnState.
			TurnState nextTurnState = (TurnState)r.ReadInt32();
			deckCardViewer.ReadSendData(r);
			fieldCardViewer.ReadSendData(r);
			HandCardViewer.ReadSendData(r, dicHandViewer);
			GetCardViewer.ReadSendData(r, dicGetCardViewer);
			roundDataManager.ReadSendData(r);
			turnNum = r.ReadInt32();
			GameProgressDataManager.instance.SetStartUserId(roundDataManager.round, r.ReadString());
			if (!reverseFlg) {
				currentPlayer = (PlayerType)r.ReadInt32();
				// Cleared before adding so repeated syncs never hit a duplicate key.
				dicKoiKoiCnt.Clear();
				dicKoiKoiCnt.Add(PlayerType.MY, r.ReadInt32());
				dicKoiKoiCnt.Add(PlayerType.ENEMY, r.ReadInt32());
			} else {
				PlayerType sendPlayer = (PlayerType)r.ReadInt32();
				currentPlayer = sendPlayer == PlayerType.MY ? PlayerType.ENEMY : PlayerType.MY;
				dicKoiKoiCnt.Clear();
				dicKoiKoiCnt.Add(PlayerType.ENEMY, r.ReadInt32());
				dicKoiKoiCnt.Add(PlayerType.MY, r.ReadInt32());
			}
			cpuPlayFlg = r.ReadBoolean();
			// Replaced wholesale on each sync; a user id repeated in the stream would make Add
			// throw.
			dicPlayerLeaveFlg.Clear();
			int leaveCount = r.ReadInt32();
			for (int i = 0; i < leaveCount; i++) {
				string userId = r.ReadString();
				bool leaveFlg = r.ReadBoolean();
				dicPlayerLeaveFlg.Add(userId, leaveFlg);
			}
			// Refreshes the round background, round counter and round display to match the
			// received round data.
			roundEffect.SetRound(roundDataManager.round, nowBgSp, nextBgSp);
			roundViewer.SetRound(roundDataManager.round, roundDataManager.GetRoundMax());
			StartCoroutine(roundViewer.SetShow(false));
			// With CPU play on, the NPC player is added only when no player has user id "-2", so
			// repeated syncs do not add a second one.
			if (cpuPlayFlg && pgm.GetGamePlayerFromUserId("-2") == null) {
				pgm.AddNpcPlayer();
			}

			// All winning data and labels are reset before being rebuilt from the received
			// captured cards.
			foreach (PlayerType playerType in Enum.GetValues(typeof(PlayerType))) {
				dicWinningData[playerType].Clear();
				dicWinningTypeValue[playerType].Clear();
				foreach (WinningLabel label in dicWinningLabel[playerType].Values) {
					label.SetInit();
				}
			}

			foreach (PlayerType playerType in Enum.GetValues(typeof(PlayerType))) {
				// Completed hands (not reach) store their card count by type. Labels are created
				// once per hand type and reused afterwards.
				dicWinningData[playerType] = WinningHandData.GetWinningHandDataList(dicGetCardViewer[playerType].dicCardList, true);
				foreach (WinningHandData winningData in dicWinningData[playerType]) {
					if (!winningData.reachFlg) {
						if (!dicWinningTypeValue[playerType].ContainsKey(winningData.type)) {
							dicWinningTypeValue[playerType].Add(winningData.type, winningData.cards.Count);
						} else {
							dicWinningTypeValue[playerType][winningData.type] = winningData.cards.Count;
						}
					}
					if (!dicWinningLabel[playerType].ContainsKey(winningData.type)) {
						WinningLabel label = WinningLabel.CreateObject(uiPanel.gameObject, false);
						dicWinningLabel[playerType].Add(winningData.type, label);
					}
					dicWinningLabel[playerType][winningData.type].SetData(winningData);
				}
				SetCountWinningLabel(playerType, CardObject.CardType.CARD_TYPE_TANE, WinningHandData.WinningHandType.TANE);
				SetCountWinningLabel(playerType, CardObject.CardType.CARD_TYPE_TAN, WinningHandData.WinningHandType.TAN);
				SetCountWinningLabel(playerType, CardObject.CardType.CARD_TYPE_KASU, WinningHandData.WinningHandType.KASU);

				// Each of the four label slots counts its visible labels, so each label gets the
				// next row in its slot. Two visible labels in slot 1 get rows 0 and 1, and hidden
				// labels take no row.
				Dictionary<int, int> dicLabelPosCount = new Dictionary<int, int> {
					{ 0, 0 },
					{ 1, 0 },
					{ 2, 0 },
					{ 3, 0 },
				};
				foreach (KeyValuePair<WinningHandData.WinningHandType, WinningLabel> pair in dicWinningLabel[playerType]) {
					if (pair.Value.isStateHide()) {
						continue;
					}
					int posIndex = WinningHandData.WINNINGHAND_INFO[pair.Key].labelPosIndex;
					pair.Value.SetPos(playerType, posIndex, dicLabelPosCount[posIndex]++);
				}
			}

			// For each side, every reach hand of the opponent that needs a card this side already
			// holds is marked NG on the opponent's label.
			foreach (PlayerType playerType in Enum.GetValues(typeof(PlayerType))) {
				PlayerType otherType = playerType == PlayerType.MY ? PlayerType.ENEMY : PlayerType.MY;
				if (dicWinningData[otherType] == null) {
					continue;
				}
				foreach (WinningHandData winningData in dicWinningData[otherType]) {
					if (winningData.reachFlg && winningData.CheckHasWinningNeedCards(dicGetCardViewer[playerType].dicCardList)) {
						dicWinningLabel[otherType][winningData.type].SetNgData();
					}
				}
			}

			// Counter events are reset, and then both sides' captured values and chain counts are
			// shown, each with a 0.3 delay.
			CounterEventManager.instance.Init();
			foreach (PlayerType playerType in Enum.GetValues(typeof(PlayerType))) {
				dicGetMonViewer[playerType].SetMonValue(roundDataManager.GetTargetPlayerResultData(playerType).getMonNum);
				StartCoroutine(dicGetMonViewer[playerType].Show(0.3f));
				SetWinningChainViewer();
				StartCoroutine(dicWinningChainViewer[playerType].Show(0.3f));
			}
			// The state change runs after all view data is rebuilt, so the new state starts on
			// synced data.
			ChangeState(nextState);
			turnState = nextTurnState;
		});
	}
}
