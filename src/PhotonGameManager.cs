/*
 * Keeps the room's roster of game players, keyed by user ID and built from each Photon player's
 * custom properties. It seats two of them as PLAYER1 and PLAYER2, and carries game actions between
 * clients over Photon RPCs. RPC handlers do not act on a message; each wraps it as a ReceiveData
 * and enqueues it, and game logic drains the queue through the GetReceiveData methods. Seat, leave
 * and full-game-data messages go out only from the master client, and receivers drop any that the
 * master did not send. Photon connect, disconnect and property callbacks keep the roster current,
 * and Init must run to rebuild it from PhotonNetwork.playerList. AddGamePlayer queues other users'
 * IDs, which Update fetches from the server one at a time, and static helpers read and write room
 * custom properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.IO;

/// <summary>
/// フォトンゲームマネージャ
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class PhotonGameManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Once the room holds at least this many players, OnPhotonPlayerConnected on the master raises
	/// the room's maxPlayers to RANDAM_MUTCHI_MAX_PLAYER_MAX, so more clients can join than there
	/// are seats.
	/// </summary>
	public const int		RANDAM_MUTCHI_MAX_PLAYER_NUM	= 2;
	public const int		RANDAM_MUTCHI_MAX_PLAYER_MAX	= 7;
	
	/// <summary>
	/// Update creates this connector the first time it is needed and reuses it for every later
	/// user-info request.
	/// </summary>
	private ConnectObject	getUserInfoConnector = null;
	/// <summary>
	/// True while a user-info request is running. Update will not start another until
	/// StartConnectGetUserInfo sets it back to false.
	/// </summary>
	private bool			getUserInfoEndFlg = false;

	// フォトンルームの実態
	public	string										gameTransactionId		= string.Empty;
	/// <summary>
	/// The roster is keyed by user ID rather than Photon ID. When a user rejoins with a new Photon
	/// ID, AddGamePlayer reuses their old entry, and the NPC is stored under "-2".
	/// </summary>
	private Dictionary<string, GamePlayerData>			dicGamePlayerData		= new Dictionary<string, GamePlayerData>();
	/// <summary>
	/// Holds the earlier state of a user whose entry was already a player when AddGamePlayer saw
	/// them again. The entry is removed when that user disconnects, or when a property change shows
	/// them as a player.
	/// </summary>
	public Dictionary<string, GamePlayerData.State>		dicReturnRoomPlayer		= new Dictionary<string, GamePlayerData.State>();

	/// <summary>
	/// AddGamePlayer sets this when an entry's Photon ID is the local player's, except for the NPC
	/// entry. Init clears it, and so does RemoveGamePlayer when it removes the local entry.
	/// </summary>
	public GamePlayerData		myPlayerData { get; private set; }
	
	// プレイヤー１
	public GamePlayerData		playerData1 { get { return GetPlayer1(); } }
	// プレイヤー２
	public GamePlayerData		playerData2 { get { return GetPlayer2(); } }

	/// <summary>
	/// "-1" means the seat ID has not been resolved yet. The getter then calls GetPlayer1, which
	/// copies PLAYER_ID from the PLAYER1 entry's properties into the backing field. If no entry is
	/// PLAYER1, the value stays "-1".
	/// </summary>
	public string				player1UserId { get { if("-1".Equals(_player1UserId)) GetPlayer1(); return _player1UserId; } }
	private string				_player1UserId = "-1";
	public string				player2UserId { get { if("-1".Equals(_player2UserId)) GetPlayer2(); return _player2UserId; } }
	private string				_player2UserId = "-1";
	
	/// <summary>
	/// Always true, whatever the state of any player.
	/// </summary>
	public bool			handOpenFlg { get { return true;  } }
	
	/// <summary>
	/// SelectPlayer reads this to seat the winner as player 1, then resets it to empty so the next
	/// selection does not reuse it.
	/// </summary>
	public string				winnerUserId = string.Empty;
	
	
	/// <summary>
	/// Tags each queued message, and the payload type depends on the key. It can be a string
	/// written by Util.Serialize, a boxed int Photon ID, a List&lt;object&gt; or a plain string;
	/// each handler below notes its own layout.
	/// </summary>
	public enum ReceiveDataKey : int
	{
		NONE,
		REQ_MASTER_GAME_STATE,
		SEND_MASTER_GAME_STATE,
		REQ_GAME_START_DATA,
		SEND_GAME_START_DATA,
		SEND_CHANGE_PLAYER_STATE,
		SEND_LEAVE_PLAYER,
		TAKEOUT_HAND_CARD,
		TAKEOUT_DECK_CARD,
		KOI_KOI,
		AGARI,
		REQ_GAME_DATA,
		SEND_GAME_DATA,
		SEND_SET_LEAVE_FLG,
		SEND_LOSE_LEAVE_ROOM,
		SEND_FORCE_END_ROUND_STATE,
		PUSH_STAMP,
	}
	/// <summary>
	/// Only the RPC handlers fill this queue. The filtered removal methods swap in a new Queue
	/// instance instead of editing this one in place.
	/// </summary>
	private Queue<ReceiveData>		queueReceiveData	= new Queue<ReceiveData>();

	/// <summary>
	/// Pairs a key with an untyped payload, so the consumer must cast data according to the key.
	/// </summary>
	public class ReceiveData
	{
		public ReceiveDataKey	key;
		public object			data;
		
		public ReceiveData(ReceiveDataKey key, object data=null)
		{
			this.key		= key;
			this.data		= data;
		}
	}
	
	/// <summary>
	/// User IDs waiting for a user-info fetch. AddGamePlayer adds each ID once, and an ID leaves
	/// the list only after its request has finished.
	/// </summary>
	List<string> getUserInfoList = new List<string>();

	//-----------------------------------------------------------
	// 各PhotonPlayer毎の設定処理
	//-----------------------------------------------------------
	private void Awake()
	{	PhotonPlayer	photonPlayer			= PhotonNetwork.player;
		// The local player publishes a freshly created property set as soon as the component
		// wakes, so other clients can read its properties when they build their rosters.
		ExitGames.Client.Photon.Hashtable	customPlayerProperties	= GamePlayerData.CreateCustomPlayerProperties();
		photonPlayer.SetCustomProperties(customPlayerProperties);
	}

	/// <summary>
	/// Runs at most one user-info request at a time and always takes the head of getUserInfoList.
	/// The flag is set before the coroutine starts, so the next frame does not start a second
	/// request.
	/// </summary>
	void Update()
	{
		if(!this.getUserInfoEndFlg && 0 < this.getUserInfoList.Count) {
			if(this.getUserInfoConnector == null) {
				this.getUserInfoConnector = ConnectObject.CreateObject();
				this.getUserInfoConnector.Init(ConnectObject.ConnectType.GET_USER_INFO);
			}
			this.getUserInfoEndFlg = true;
			StartCoroutine(StartConnectGetUserInfo(this.getUserInfoList[0]));
		}
	}

	/// <summary>
	/// Posts the caller's own user ID, the target's cached icon version, the target ID and
	/// gamedata_flag=1, then polls isDone every 0.1 s. When the request completes, it drops the ID
	/// from the list and clears the flag so Update can move on to the next ID.
	/// </summary>
	private IEnumerator StartConnectGetUserInfo(string userId) {
		if(string.IsNullOrEmpty(userId)) {
			this.getUserInfoEndFlg = false;	// 次は呼ばれるようにFalse
			yield break;					// 送信には入らないbreak
		}

		// リクエスト通信を送信する
		this.getUserInfoConnector.SetTypeFormData("userid",			UserData.instance.userInfo.userId);
		
		// iconVerを設定
		UserInfoData userInfo = GlobalData.instance.GetUserInfo(userId);
		// Sends the icon version cached in GlobalData for the target, or 0 when nothing is cached
		// for that user yet.
		if(userInfo != null) {
			this.getUserInfoConnector.SetTypeFormData("iconver",	userInfo.iconVer);
		} else {
			this.getUserInfoConnector.SetTypeFormData("iconver",	0);
		}
		this.getUserInfoConnector.SetTypeFormData("targetid",		userId);
		this.getUserInfoConnector.SetTypeFormData("gamedata_flag",	1);
		this.getUserInfoConnector.Connect(3);	//通信開始

		while(!this.getUserInfoConnector.isDone) {
			yield return new WaitForSeconds(0.1f);	//通信が終了するまで待つ
		}

		// The ID stays at the head of the list while the request runs and leaves only here, after
		// completion.
		this.getUserInfoList.Remove(userId);

		this.getUserInfoEndFlg = false;
	}

	/// <summary>
	/// 自分のゲームプレイヤーか
	/// </summary>
	private bool isMyGamePlayerData(GamePlayerData gamePlayerData)
	{
		// Matches on Photon player ID against the local player, so an entry counts as ours only
		// while its stored Photon ID is current.
		if(gamePlayerData == null)					return false;
		if(gamePlayerData.photonPlayerId != PhotonNetwork.player.ID)	return false;
		return true;
	}

	/// <summary>
	/// マスタークライアントからの送信か
	/// </summary>
	private static bool IsSentByMasterClient(PhotonMessageInfo pmi)
	{
		// The authoritative RPC handlers call this to ignore any message not sent by the current
		// master client. A null sender counts as not master.
		return pmi.sender != null && pmi.sender.isMasterClient;
	}
	
	/// <summary>
	/// ゲームプレイヤー追加
	/// </summary>
	private GamePlayerData AddGamePlayer(int photonId, ExitGames.Client.Photon.Hashtable customPlayerProperties)
	{
		// The ID and state read from the properties start as "-1" and NONE. The code passes them
		// in by ref, so a missing key can leave those starting values in place.
		string userId = "-1";
		GamePlayerData.State playerState = GamePlayerData.State.NONE;
		GamePlayerData.GetCustomProperties<string>(customPlayerProperties, Constants.PlayerCustomPropertyKey.PLAYER_ID, ref userId);
		GamePlayerData.GetCustomProperties<GamePlayerData.State>(customPlayerProperties, Constants.PlayerCustomPropertyKey.PLAYER_STATE, ref playerState);
		
		if(Debug.isDebugBuild) Debug.Log("AddGamePlayer photonId:"+photonId+" userId:"+userId+" playerState:"+playerState);
		
		GamePlayerData gamePlayerData = null;
		// A known user ID reuses the existing entry. If that entry is currently a player, its old
		// state is recorded in dicReturnRoomPlayer before SetData receives the new state.
		if(!dicGamePlayerData.ContainsKey(userId)) {
			gamePlayerData = new GamePlayerData();
			dicGamePlayerData.Add(userId, gamePlayerData);
		} else {
			gamePlayerData = dicGamePlayerData[userId];
			if(gamePlayerData.isPlayer()) {
				if(dicReturnRoomPlayer.ContainsKey(userId)) {
					dicReturnRoomPlayer[userId] = gamePlayerData.state;
				} else {
					dicReturnRoomPlayer.Add(userId, gamePlayerData.state);
				}
			}
		}
		
		// Both paths end here, so a new entry and a reused one get the same Photon ID, user ID,
		// state and properties.
		gamePlayerData.SetData(photonId, userId, playerState, customPlayerProperties);
		
		if(isMyGamePlayerData(gamePlayerData)) {
			// The "-2" check keeps the NPC entry from ever becoming myPlayerData.
			if(gamePlayerData.userId != "-2") {
				myPlayerData = gamePlayerData;
			}
		}

		// Only real other users are queued for a user-info fetch. Entries with "-1", the NPC "-2"
		// and the local user are all skipped.
		if(!"-1".Equals(userId) && !"-2".Equals(userId) && !UserData.instance.userInfo.userId.Equals(userId)) {
			if(!this.getUserInfoList.Contains(userId)) {
				this.getUserInfoList.Add(userId);
			}
		}
		return gamePlayerData;
	}
	
	/// <summary>
	/// ターゲットのステートのプレイヤー取得(一番最初に見つかったもの)
	/// </summary>
	private GamePlayerData GetTargetStatePlayer(GamePlayerData.State targetState)
	{
		// Returns the first entry in the given state, or null if there is none. If two entries
		// share the state, the result is whichever the dictionary enumerates first.
		GamePlayerData getGamePlayerData = null;
		foreach(GamePlayerData gamePlayerData in dicGamePlayerData.Values) {
			if(gamePlayerData.state == targetState) {
				getGamePlayerData = gamePlayerData;
				break;
			}
		}
		return getGamePlayerData;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// Clears the roster, seat IDs and winner, rebuilds the roster from every Photon player in
		// the room, then discards any queued messages. It does not clear dicReturnRoomPlayer or
		// getUserInfoList, and the rebuild can add IDs to getUserInfoList.
		dicGamePlayerData.Clear();
		
		myPlayerData	= null;

		this._player1UserId	= "-1";
		this._player2UserId	= "-1";
		
		winnerUserId	= string.Empty;
		
		PhotonPlayer[] photonPlayerList = PhotonNetwork.playerList;
		foreach(PhotonPlayer photonPlayer in photonPlayerList) {
			string playerUserId = GamePlayerData.GetPlayerUserId(photonPlayer);
			AddGamePlayer(photonPlayer.ID, photonPlayer.customProperties);
		}
		queueReceiveData.Clear();
	}
	
	/// <summary>
	/// ゲーム用プレイヤーデータリストの取得
	/// </summary>
	public List<GamePlayerData> GetGamePlayerDataList()
	{
		// The list is a new copy, but it holds the same GamePlayerData instances as the roster, so
		// changes to an element affect the roster too.
		return new List<GamePlayerData>(dicGamePlayerData.Values);
	}

	/// <summary>
	/// NPCプレイヤー追加
	/// </summary>
	public GamePlayerData AddNpcPlayer()
	{
		// Requires myPlayerData to be set. If the local user is a player, they are moved to
		// PLAYER2, and the NPC then takes PLAYER1.
		if(myPlayerData.isPlayer()) {
			myPlayerData.ChangeState(GamePlayerData.State.PLAYER2, true);
			_player2UserId = myPlayerData.userId;
		}
		
		// The NPC has Photon ID -1, so GetGamePlayerFromPhotonPlayerId(-1) finds it and it never
		// matches a real Photon player.
		int photonId = -1;
		
		ExitGames.Client.Photon.Hashtable customPlayerProperties = GamePlayerData.CreateCustomPlayerProperties();
		// "-2" is the NPC's user ID, and AddGamePlayer and the roster filters check for it.
		// Calling AddNpcPlayer again reuses the same "-2" entry instead of adding a second NPC.
		GamePlayerData.SetCustomProperties(customPlayerProperties, Constants.PlayerCustomPropertyKey.PLAYER_ID, "-2");
		GamePlayerData.SetCustomProperties(customPlayerProperties, Constants.PlayerCustomPropertyKey.PLAYER_NAME, "NPC");
		GamePlayerData.SetCustomProperties(customPlayerProperties, Constants.PlayerCustomPropertyKey.PLAYER_STATE, GamePlayerData.State.PLAYER1);
		GamePlayerData.SetCustomProperties(customPlayerProperties, Constants.PlayerCustomPropertyKey.GAME_STATE, GameController.State.CHECK_STATE);
		GamePlayerData.SetCustomProperties(customPlayerProperties, Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG, true);
		
		// AddGamePlayer sees the "-2" ID, so it neither sets myPlayerData nor queues a user-info
		// fetch for the NPC.
		GamePlayerData gamePlayerData = AddGamePlayer(photonId, customPlayerProperties);
		gamePlayerData.ChangeState(GamePlayerData.State.PLAYER1, true);
		_player1UserId = gamePlayerData.userId;

		return gamePlayerData;
	}
	
	/// <summary>
	/// プレイヤー１取得
	/// </summary>
	public GamePlayerData GetPlayer1()
	{
		// As a side effect, this refreshes _player1UserId from the seated entry's PLAYER_ID
		// property. That refresh is what the player1UserId getter relies on.
		GamePlayerData getGamePlayerData = GetTargetStatePlayer(GamePlayerData.State.PLAYER1);
		if(getGamePlayerData != null) {
			GamePlayerData.GetCustomProperties<string>(getGamePlayerData.GetPlayerCustomProperties(), Constants.PlayerCustomPropertyKey.PLAYER_ID, ref _player1UserId);
		}
		return getGamePlayerData;
	}
	
	/// <summary>
	/// プレイヤー２取得
	/// </summary>
	public GamePlayerData GetPlayer2()
	{
		// Same as GetPlayer1, but for the PLAYER2 seat and _player2UserId.
		GamePlayerData getGamePlayerData = GetTargetStatePlayer(GamePlayerData.State.PLAYER2);
		if(getGamePlayerData != null) {
			GamePlayerData.GetCustomProperties<string>(getGamePlayerData.GetPlayerCustomProperties(), Constants.PlayerCustomPropertyKey.PLAYER_ID, ref _player2UserId);
		}
		return getGamePlayerData;
	}
	
	/// <summary>
	/// ゲームプレイヤー削除
	/// </summary>
	public bool RemoveGamePlayer(GamePlayerData gamePlayer)
	{
		// Returns false and changes nothing if the user is not in the roster, or if a Photon
		// player with that user ID is still in the room. Only entries of users who have left can
		// be removed.
		if(!dicGamePlayerData.ContainsKey(gamePlayer.userId)) {
			return false;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[PhotonGameManager] RemoveGamePlayer userId:"+gamePlayer.userId, true);

		PhotonPlayer[] photonPlayerList = PhotonNetwork.playerList;
		foreach(PhotonPlayer photonPlayer in photonPlayerList) {
			string playerUserId = GamePlayerData.GetPlayerUserId(photonPlayer);
			if(playerUserId.Equals(gamePlayer.userId)) {
				return false;
			}
		}
		dicGamePlayerData.Remove(gamePlayer.userId);

		// If the removed entry is the local one, myPlayerData is cleared so it does not keep
		// pointing at an entry that is no longer in the roster.
		if(isMyGamePlayerData(gamePlayer)) {
			myPlayerData	= null;
		}
		return true;
	}

	/// <summary>
	/// プレイ中のプレイヤーを選出
	/// </summary>
	public void SelectPlayer()
	{
		// Picks up to two seated players. The roster is sorted by ascending Photon ID, with the
		// winner, if any, moved to the front. The first pass seats entries for which isPlayer() is
		// true and collects WAIT entries, plus SPECTATOR entries whose GAME_STATE property is
		// READY, as candidates. The second pass fills the remaining seats from the candidates in
		// that order.
		int getCnt = 0;
		GamePlayerData[] getGamePlayerData = new GamePlayerData[] { null, null };
		
		List<GamePlayerData> getSpecList = new List<GamePlayerData>();
		
		List<GamePlayerData> allPlayerList = new List<GamePlayerData>(dicGamePlayerData.Values);
		// Sorting by Photon ID gives a fixed order, so every client that runs this on the same
		// roster picks the same seats.
		allPlayerList.Sort((a,b) => a.photonPlayerId - b.photonPlayerId);

		// 勝者がいたなら１P固定
		if(!string.IsNullOrEmpty(winnerUserId) && dicGamePlayerData.ContainsKey(winnerUserId)) {
			// Example: with entries at Photon IDs 1, 2 and 3 and winnerUserId naming the entry
			// with ID 2, the order becomes 2, 1, 3.
			GamePlayerData gamePlayerData = dicGamePlayerData[winnerUserId];
			allPlayerList.Remove(gamePlayerData);
			allPlayerList.Insert(0, gamePlayerData);
			if(Debug.isDebugBuild)	Debug.Log("SelectPlayer winnerUserId:"+winnerUserId);
			winnerUserId = string.Empty;
		}
		
		foreach(GamePlayerData gamePlayerData in allPlayerList) {
			// プレイヤーを抽出
			if(getCnt < 2 && gamePlayerData.isPlayer()) {
				getGamePlayerData[getCnt++] = gamePlayerData;
				continue;
			}

			// 抜けたプレイヤー以外のスペクテーターを抽出
			if(gamePlayerData.state == GamePlayerData.State.WAIT) {
				getSpecList.Add(gamePlayerData);
				continue;
			}
			if(gamePlayerData.state == GamePlayerData.State.SPECTATOR) {
				GameController.State gameState = GameController.State.INIT;
				GamePlayerData.GetCustomProperties<GameController.State>(gamePlayerData.GetPlayerCustomProperties(), Constants.PlayerCustomPropertyKey.GAME_STATE, ref gameState);
				if(gameState == GameController.State.READY) {
					getSpecList.Add(gamePlayerData);
				}
				continue;
			}
		}

		// Example: three WAIT entries with Photon IDs 7, 3 and 5 (isPlayer() false), no winner and
		// no seated players. Sorting gives 3, 5, 7; 3 and 5 take the seats, and 7 is set to
		// SPECTATOR.
		foreach(GamePlayerData gamePlayerData in getSpecList) {
			if(getCnt < 2) {
				getGamePlayerData[getCnt++] = gamePlayerData;
			} else {
				// スペクテーター
				gamePlayerData.ChangeState(GamePlayerData.State.SPECTATOR, false);
				// SendRPCChangePlayerState only sends when this client is master, but ChangeState
				// above always applies locally.
				SendRPCChangePlayerState(gamePlayerData.photonPlayerId, gamePlayerData.state);
			}
		}
		
		if(getGamePlayerData[0] != null) {
			// The RPC goes out only when the seat actually changes. An entry that is already
			// PLAYER1 is re-applied locally without a message.
			bool sendFlg = getGamePlayerData[0].state != GamePlayerData.State.PLAYER1;	// ステートを変更するなら送信
			getGamePlayerData[0].ChangeState(GamePlayerData.State.PLAYER1, false);
			if(sendFlg) {
				SendRPCChangePlayerState(getGamePlayerData[0].photonPlayerId, GamePlayerData.State.PLAYER1);
			}
			_player1UserId = getGamePlayerData[0].userId;
		}
		if(getGamePlayerData[1] != null) {
			bool sendFlg = getGamePlayerData[1].state != GamePlayerData.State.PLAYER2;	// ステートを変更するなら送信
			getGamePlayerData[1].ChangeState(GamePlayerData.State.PLAYER2, false);
			if(sendFlg) {
				SendRPCChangePlayerState(getGamePlayerData[1].photonPlayerId, GamePlayerData.State.PLAYER2);
			}
			_player2UserId = getGamePlayerData[1].userId;
		}
	}

	/// <summary>
	/// 自分以外の次のステートになれるかチェック
	/// </summary>
	public bool CheckOtherAllNextPlayState()
	{
		// Returns true when every entry other than the local one is NONE, IN_ROOM or WAIT, and
		// false as soon as another entry is in any other state. An empty roster gives true, and
		// the local entry is skipped whatever its state.
		foreach(GamePlayerData gamePlayerData in dicGamePlayerData.Values) {
			if(gamePlayerData.state	!= GamePlayerData.State.NONE			&&
			   gamePlayerData.state	!= GamePlayerData.State.IN_ROOM			&&
			   gamePlayerData.state	!= GamePlayerData.State.WAIT			) {
				if(myPlayerData != null && 
				   myPlayerData.userId == gamePlayerData.userId) {
					continue;
				}
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// ゲームプレイヤー取得 : PhotonPlayerIDから
	/// </summary>
	public GamePlayerData GetGamePlayerFromPhotonPlayerId(int photonPlayerId)
	{
		// A linear search that returns the first match or null. The NPC entry has Photon ID -1.
		foreach(GamePlayerData gamePlayerData in dicGamePlayerData.Values) {
			if(gamePlayerData.photonPlayerId == photonPlayerId) {
				return gamePlayerData;
			}
		}
		return null;
	}

	/// <summary>
	/// ゲームプレイヤー取得 : ユーザーIDから
	/// </summary>
	public GamePlayerData GetGamePlayerFromUserId(string userId)
	{
		// Returns null for an unknown user ID instead of throwing, unlike a direct dictionary
		// index.
		return dicGamePlayerData.ContainsKey(userId) ? dicGamePlayerData[userId] : null;
	}

	/// <summary>
	/// ゲームプレイヤー人数取得
	/// </summary>
	public int GetGamePlayerNum(bool allFlg=false)
	{
		// Always skips entries with leaveFlg set, and skips NONE and IN_ROOM unless allFlg is
		// true. Example: PLAYER1, IN_ROOM, and WAIT with leaveFlg gives 1 by default and 2 with
		// allFlg.
		int getNum = 0;
		foreach(GamePlayerData gamePlayerData in dicGamePlayerData.Values) {
			if(!allFlg && (gamePlayerData.state == GamePlayerData.State.NONE ||
			   			   gamePlayerData.state == GamePlayerData.State.IN_ROOM) ) {
				continue;
			}
			if(gamePlayerData.leaveFlg) {
				continue;
			}
			getNum++;
		}
		return getNum;
	}
	
	/// <summary>
	/// 受信データ取得
	/// </summary>
	public ReceiveData GetReceiveData(bool removeFlg=true)
	{	
		// Returns null when the queue is empty. With removeFlg false it peeks, so the same message
		// is returned again on the next call.
		ReceiveData getReceiveData = null;
		if(0 < queueReceiveData.Count) {
			if(removeFlg) {
				getReceiveData = queueReceiveData.Dequeue();
			} else {
				getReceiveData = queueReceiveData.Peek();
			}
		}
		return getReceiveData;
	}
	
	/// <summary>
	/// 受信データ取得(複数)
	/// </summary>
	public List<ReceiveData> GetReceiveDataList(bool removeFlg=true)
	{	
		// Returns a snapshot in arrival order. With removeFlg false the messages stay queued and
		// will be returned again.
		List<ReceiveData> getReceiveDataList = new List<ReceiveData>( queueReceiveData );
		if(removeFlg) {
			queueReceiveData.Clear();
		} 
		return getReceiveDataList;
	}
	
	/// <summary>
	/// Collects every message with the given key in arrival order. When removing, it rebuilds the
	/// queue from the remaining messages so their order is kept.
	/// </summary>
	public List<ReceiveData> GetReceiveDataList(ReceiveDataKey key, bool removeFlg=true)
	{	
		List<ReceiveData> getReceiveDataList = new List<ReceiveData>();
		if(removeFlg) {
			Queue<ReceiveData>	tmpQueue = new Queue<ReceiveData>();
			foreach(ReceiveData data in queueReceiveData) {
				if(data.key == key) {
					getReceiveDataList.Add(data);
				} else {
					tmpQueue.Enqueue(data);
				}
			}
			queueReceiveData	= tmpQueue;
		} else { 
			foreach(ReceiveData data in queueReceiveData) {
				if(data.key == key) {
					getReceiveDataList.Add(data);
				}
			}
		}
		return getReceiveDataList;
	}
	
	/// <summary>
	/// ReceiveData does not override equality, so this matches by reference and removes every
	/// occurrence of that exact object.
	/// </summary>
	public void RemoveReceiveData(ReceiveData data)
	{
		Queue<ReceiveData>	tmpQueue = new Queue<ReceiveData>();
		foreach(ReceiveData queueData in queueReceiveData) {
			if(queueData == data) {
				continue;
			} else {
				tmpQueue.Enqueue(queueData);
			}
		}
		queueReceiveData	= tmpQueue;
	}
	
	public void RemoveReceiveData(List<ReceiveData> dataList)
	{
		// A null list is ignored. Contains also compares by reference, so only the exact objects
		// passed in are removed.
		if(dataList == null) {
			return;
		}
		Queue<ReceiveData>	tmpQueue = new Queue<ReceiveData>();
		foreach(ReceiveData queueData in queueReceiveData) {
			if(dataList.Contains(queueData)) {
				continue;
			} else {
				tmpQueue.Enqueue(queueData);
			}
		}
		queueReceiveData	= tmpQueue;
	}
	
	/// <summary>
	/// 受信データカウント取得
	/// </summary>
	public int GetReceiveDataCnt()
	{
		return queueReceiveData.Count;
	}
	
	/// <summary>
	/// 受信データ初期化
	/// </summary>
	public void ClearReceiveData()
	{
		queueReceiveData.Clear();
	}

	/// <summary>
	/// IDからPhotonPlayer取得
	/// </summary>
	public static PhotonPlayer GetPhotonPlayer(int photonPlayerId)
	{
		// Searches the players currently in the room and returns null for an ID that is not
		// present, such as the NPC's -1.
		PhotonPlayer[] photonPlayerList = PhotonNetwork.playerList;
		foreach(PhotonPlayer photonPlayer in photonPlayerList) {
			if(photonPlayer.ID == photonPlayerId) {
				return photonPlayer;
			}
		}
		return null;
	}

	/// <summary>
	/// ゲーム開始データリクエストRPC送信
	/// </summary>
	public void SendRPCRequestGameStartData(int round)
	{
		// Only a non-master client online sends this. The master's handler queues
		// REQ_GAME_START_DATA with the round and the requester's ID, which game logic can answer
		// with SendRPCSendGameStartData.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCRequestStartData round:"+round, true);
		photonView.RPC(
				"OnReceiveRPCRequestStartData", 
				PhotonTargets.Others,
				round
				);
	}

	/// <summary>
	/// ゲーム開始データ送信RPC送信
	/// </summary>
	public void SendRPCSendGameStartData(int targetPlayerId, string startGameData)
	{
		// Broadcast to all other clients with a target ID, because every receiver except the
		// target discards it.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCSendGameStartData", true);
		photonView.RPC(
				"OnReceiveRPCSendGameStartData", 
				PhotonTargets.Others,
				targetPlayerId,
				startGameData);
	}

	/// <summary>
	/// ゲームデータリクエストRPC送信
	/// </summary>
	public void SendRPCRequestGameData()
	{
		// Sent by a non-master client to ask the master for the full game state. On receivers
		// other than the master, the handler ignores it.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCRequestGameData", true);
		photonView.RPC(
				"OnReceiveRPCRequestGameData", 
				PhotonTargets.Others);
	}
	
	/// <summary>
	/// ゲームデータ送信RPC送信
	/// </summary>
	public void SendRPCGameData(int targetPlayerId, string sendData)
	{
		// Only the master sends this. The target's handler clears its queue before enqueuing the
		// data.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCGameData", true);
		photonView.RPC(
				"OnReceiveRPCGameData", 
				PhotonTargets.Others,
				targetPlayerId,
				sendData);
	}
	
	/// <summary>
	/// プレイヤーステート変更RPC送信
	/// </summary>
	public void SendRPCChangePlayerState(int targetPlayerId, GamePlayerData.State playerState)
	{
		// Sent to All, so the master also receives its own message. Each handler applies the state
		// only when the target ID is its own player. The state travels as an int and is cast back
		// on receipt.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCChangePlayerState targetPlayerId:"+targetPlayerId+" playerState:"+playerState, true);
		photonView.RPC(
				"OnReceiveRPCChangePlayerState", 
				PhotonTargets.All,
				targetPlayerId,
				(int)playerState);
	}

	/// <summary>
	/// プレイヤー強制退出RPC送信
	/// </summary>
	public void SendRPCLeavePlayer(string targetUserId)
	{
		// Receivers remove the entry through RemoveGamePlayer, which keeps it if that user is
		// still in the room.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCLeavePlayer targetUserId:"+targetUserId, true);
		photonView.RPC(
				"OnReceiveRPCLeavePlayer", 
				PhotonTargets.Others,
				targetUserId);
	}

	/// <summary>
	/// 退出フラグ設定RPC送信
	/// </summary>
	public void SendRPCSetLeaveFlg(string targetUserId, bool flg)
	{
		// Receivers do not apply the flag directly; they queue SEND_SET_LEAVE_FLG for game logic
		// to handle.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCSetLeaveFlg targetUserId:"+targetUserId+" flg:"+flg, true);
		photonView.RPC(
				"OnReceiveRPCSetLeaveFlg", 
				PhotonTargets.Others,
				targetUserId,
				flg);
	}

	/// <summary>
	/// 負け後退室RPC送信
	/// no offline proc」
	/// </summary>
	public void SendRPCLosePlayerLeaveRoom(string targetUserId)
	{
		// Only the client whose user ID matches targetUserId queues the message, and all others
		// drop it.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCLosePlayerLeaveRoom targetUserId:"+targetUserId, true);
		photonView.RPC(
				"OnReceiveRPCLosePlayerLeaveRoom", 
				PhotonTargets.Others,
				targetUserId);
	}
	
	/// <summary>
	/// ラウンド終了強制RPC送信
	/// no offline proc」
	/// </summary>
	public void SendRPCForceEndRoundScene(string msg)
	{
		// The message string is passed through as the payload of SEND_FORCE_END_ROUND_STATE.
		if(PhotonNetwork.offlineMode) {
			return;
		}
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCForceEndRoundScene msg:"+msg, true);
		photonView.RPC(
				"OnReceiveRPCForceEndRoundScene", 
				PhotonTargets.Others,
				msg);
	}
	
	/// <summary>
	/// 手札取る : RPC送信
	/// </summary>
	public void SendRPCTakeOutHandCard(int round, int turn, CardObject cardObj, CardObject targetCardObj)
	{
		// no offline proc
		if(PhotonNetwork.offlineMode) {
			// There is no master check, so either client can send its own moves. The transaction
			// ID, round and turn travel with the card indices into the receiver's queue.
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCTakeOutHandCard gameTransactionId:"+gameTransactionId+" round:"+round+" turn:"+turn+" cardIndex:"+cardObj.cardIndex+" targetCardIndex:"+targetCardObj.cardIndex, true);
		photonView.RPC(
				"OnReceiveRPCTakeOutHandCard", 
				PhotonTargets.Others, 
				gameTransactionId, 
				round, 
				turn, 
				cardObj.cardIndex, 
				targetCardObj.cardIndex);
	}
	
	/// <summary>
	/// 山札取る : RPC送信
	/// </summary>
	public void SendRPCTakeOutDeckCard(int round, int turn, CardObject cardObj, CardObject targetCardObj)
	{
		// no offline proc
		if(PhotonNetwork.offlineMode) {
			// Sends the same fields as SendRPCTakeOutHandCard, but receivers queue it under
			// TAKEOUT_DECK_CARD.
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCTakeOutDeckCard gameTransactionId:"+gameTransactionId+" round:"+round+" turn:"+turn+" cardIndex:"+cardObj.cardIndex+" targetCardIndex:"+targetCardObj.cardIndex, true);
		photonView.RPC(
				"OnReceiveRPCTakeOutDeckCard", 
				PhotonTargets.Others, 
				gameTransactionId, 
				round, 
				turn, 
				cardObj.cardIndex, 
				targetCardObj.cardIndex);
	}
	
	/// <summary>
	/// こいこい : RPC送信
	/// </summary>
	public void SendRPCKoiKoi(int round, int turn)
	{
		// no offline proc
		if(PhotonNetwork.offlineMode) {
			// Sends the transaction ID, round and turn without a master check, and receivers queue
			// them under KOI_KOI.
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCKoiKoi gameTransactionId:"+gameTransactionId+" round:"+round+" turn:"+turn, true);
		photonView.RPC(
				"OnReceiveRPCKoiKoi", 
				PhotonTargets.Others, 
				gameTransactionId, 
				round, 
				turn);
	}
	
	/// <summary>
	/// 上がり : RPC送信
	/// </summary>
	public void SendRPCAgari(int round, int turn)
	{
		// no offline proc
		if(PhotonNetwork.offlineMode) {
			// Sends the transaction ID, round and turn without a master check, and receivers queue
			// them under AGARI.
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[SendData] OnReceiveRPCAgari gameTransactionId:"+gameTransactionId+" round:"+round+" turn:"+turn, true);
		photonView.RPC(
				"OnReceiveRPCAgari", 
				PhotonTargets.Others, 
				gameTransactionId, 
				round, 
				turn);
	}
	
	/// <summary>
	/// スタンプ押す : RPC送信
	/// </summary>
	public void SendRPCPushStamp(StampData.StampType stampType)
	{
		if(PhotonNetwork.offlineMode) {
			return;
		}
		// Sends the local user's own ID together with the stamp as an int.
		photonView.RPC(
				"OnReceiveRPCPushStamp", 
				PhotonTargets.Others, 
				UserData.instance.userInfo.userId,
				(int)stampType);
	}
	
	//-----------------------------------------------------------
	// RPC
	//-----------------------------------------------------------
	/// <summary>
	/// ゲーム開始データリクエスト : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCRequestStartData(int round, PhotonMessageInfo pmi)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.REQ_GAME_START_DATA + " sender:"+pmi.sender.ID + " round:"+round, true);
		
		// The payload is the round followed by the requester's Photon ID, and readers must read
		// them in that order.
		string sendData = Util.Serialize(
							(BinaryWriter	w) =>
							{
								w.Write(round);
								w.Write(pmi.sender.ID);
							});
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.REQ_GAME_START_DATA, sendData));
	}
	
	/// <summary>
	/// ゲーム開始データ送信 : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCSendGameStartData(int targetPlayerId, string startGameData, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		// The message is broadcast, so each client keeps only the copy addressed to its own Photon
		// ID.
		if(targetPlayerId != PhotonNetwork.player.ID) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_GAME_START_DATA + " sender:"+pmi.sender.ID, true);
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.SEND_GAME_START_DATA, startGameData));
	}

	/// <summary>
	/// ゲームデータリクエスト : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCRequestGameData(PhotonMessageInfo pmi)
	{
		// Only the master queues this request, so other receivers ignore it.
		if(!PhotonNetwork.isMasterClient) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.REQ_GAME_DATA + " sender:"+pmi.sender.ID, true);
		// The payload is the requester's Photon ID as a boxed int, which the master uses as the
		// target for SendRPCGameData.
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.REQ_GAME_DATA, pmi.sender.ID));
	}
	
	/// <summary>
	/// ゲームデータ送信 : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCGameData(int targetPlayerId, string sendData, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		if(targetPlayerId != PhotonNetwork.player.ID) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_GAME_DATA + " targetPlayerId:"+targetPlayerId, true);
		// Any earlier queued messages are discarded, so the full game data is the only pending
		// message after this call.
		queueReceiveData.Clear();
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.SEND_GAME_DATA, sendData));
	}

	/// <summary>
	/// プレイヤーステート変更: RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCChangePlayerState(int targetPlayerId, int playerState, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		if(targetPlayerId != PhotonNetwork.player.ID) {
			return;
		}
		// Applied straight to myPlayerData instead of being queued, so myPlayerData must be set
		// when a state change arrives.
		GamePlayerData.State stateType = (GamePlayerData.State)playerState;
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_CHANGE_PLAYER_STATE + " targetPlayerId:"+targetPlayerId+" playerState:"+playerState+" state:"+stateType, true);
		
		myPlayerData.ChangeState(stateType, true);
	}
	
	/// <summary>
	/// プレイヤー強制退出: RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCLeavePlayer(string targetUserId, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_LEAVE_PLAYER + " targetUserId:"+targetUserId, true);

		// The entry is removed only if that user is no longer among the room's Photon players.
		GamePlayerData gamePlayerData = GetGamePlayerFromUserId(targetUserId);
		if(gamePlayerData != null) {
			RemoveGamePlayer(gamePlayerData);
		}
	}
	
	/// <summary>
	/// 退出フラグ設定: RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCSetLeaveFlg(string targetUserId, bool flg, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_SET_LEAVE_FLG + " targetUserId:"+targetUserId+" flg:"+flg, true);

		// The payload is the user ID followed by the bool flag, and readers must read them in that
		// order.
		string sendData = Util.Serialize(
							(BinaryWriter	w) =>
							{
								w.Write(targetUserId);
								w.Write(flg);
							});
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.SEND_SET_LEAVE_FLG, sendData));
	}

	/// <summary>
	/// 負け後退室: RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCLosePlayerLeaveRoom(string targetUserId, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		// Compared with the local user ID, so only the losing player queues the message.
		if(targetUserId != UserData.instance.userInfo.userId) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_LOSE_LEAVE_ROOM + " targetUserId:"+targetUserId, true);

		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.SEND_LOSE_LEAVE_ROOM, targetUserId));
	}
	
	/// <summary>
	/// ラウンド終了強制: RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCForceEndRoundScene(string msg, PhotonMessageInfo pmi)
	{
		if(!IsSentByMasterClient(pmi)) {
			return;
		}
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.SEND_FORCE_END_ROUND_STATE + " msg:"+msg, true);
		
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.SEND_FORCE_END_ROUND_STATE, msg));
	}
	
	/// <summary>
	/// 手札取る : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCTakeOutHandCard(string gameTransactionId, int round, int turn, int cardIndex, int targetCardIndex, PhotonMessageInfo pmi)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.TAKEOUT_HAND_CARD + " gameTransactionId:"+gameTransactionId + " round:"+round + " turn:"+turn + " cardIndex:"+cardIndex + " targetCardIndex:"+targetCardIndex, true);
		
		// Consumers read this list by position: transaction ID, round, turn, card index, then
		// target card index.
		List<object> sendDataList = new List<object>
		{
			gameTransactionId,
			round,
			turn,
			cardIndex,
			targetCardIndex
		};
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.TAKEOUT_HAND_CARD, sendDataList));
	}
	
	/// <summary>
	/// 山札取る : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCTakeOutDeckCard(string gameTransactionId, int round, int turn, int cardIndex, int targetCardIndex, PhotonMessageInfo pmi)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.TAKEOUT_DECK_CARD + " gameTransactionId:"+gameTransactionId + " round:"+round + " turn:"+turn + " cardIndex:"+cardIndex + " targetCardIndex:"+targetCardIndex, true);
		
		List<object> sendDataList = new List<object>
		{
			gameTransactionId,
			round,
			turn,
			cardIndex,
			targetCardIndex
		};
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.TAKEOUT_DECK_CARD, sendDataList));
	}
	
	/// <summary>
	/// こいこい : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCKoiKoi(string gameTransactionId, int round, int turn, PhotonMessageInfo pmi)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.KOI_KOI + " gameTransactionId:"+gameTransactionId + " round:"+round + " turn:"+turn + " sender:"+pmi.sender.ID, true);

		// Three elements by position: transaction ID, round, then turn.
		List<object> sendDataList = new List<object>
		{
			gameTransactionId,
			round,
			turn
		};
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.KOI_KOI, sendDataList));
	}
	
	/// <summary>
	/// 上がり : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCAgari(string gameTransactionId, int round, int turn, PhotonMessageInfo pmi)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("[ReceiveData] key:" + ReceiveDataKey.AGARI + " gameTransactionId:"+gameTransactionId + " round:"+round + " turn:"+turn + " sender:"+pmi.sender.ID, true);

		List<object> sendDataList = new List<object>
		{
			gameTransactionId,
			round,
			turn
		};
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.AGARI, sendDataList));
	}
	
	/// <summary>
	/// スタンプ押す : RPC受信
	/// </summary>
	[PunRPC]
	private void OnReceiveRPCPushStamp(string userId, int tmpStampType, PhotonMessageInfo pmi)
	{
		// Drops any stamp value that is not defined in StampData.StampType, so only known stamps
		// reach the queue.
		if(!System.Enum.IsDefined(typeof(StampData.StampType), (StampData.StampType)tmpStampType)) {
			return;
		}
		// The payload is the sender's user ID followed by the stamp as an int.
		string sendData = Util.Serialize(
							(BinaryWriter	w) =>
							{
								w.Write(userId);
								w.Write(tmpStampType);
							});
		queueReceiveData.Enqueue(new ReceiveData(ReceiveDataKey.PUSH_STAMP, sendData));
	}

	//-----------------------------------------------------------
	// カスタムプロパティのデータを操作する便利関数
	//-----------------------------------------------------------
	// ルーム
	//--------------------
	public static ExitGames.Client.Photon.Hashtable CreateCustomRoomProperties(Constants.RoundType roundType)
	{
		// Starts the room properties with a single entry, the round type stored as an int, which
		// GetRoundType casts back.
		return new ExitGames.Client.Photon.Hashtable{{Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.ROUND_TYPE), (int)roundType}};
	}
	
	public static void InitCustomRoomProperties(ExitGames.Client.Photon.Hashtable cp, bool friendParamClearFlg=true)
	{
		// Blanks the owner ID, owner name and chain-win count. With friendParamClearFlg, the
		// permitted user list and password are blanked too.
		SetUserIdPropertie(cp, string.Empty);
		SetUserNamePropertie(cp, string.Empty);
		SetChainWinNum(cp, string.Empty);
		if(friendParamClearFlg) {
			SetPermitionUserId(cp, string.Empty);
			SetPasswordPropertie(cp, string.Empty);
		}
	}

	public static Constants.RoundType GetRoundType(RoomInfo roomInfo)
	{
		// Falls back to ROUND_3 when the room has no round-type property.
		string roundType = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.ROUND_TYPE);
		if(roomInfo.customProperties.ContainsKey(roundType)) {
			return (Constants.RoundType)((int)roomInfo.customProperties[roundType]);
		}
		return Constants.RoundType.ROUND_3;
	}
	
	public static string GetUserIdPropertie(RoomInfo roomInfo)
	{
		// Returns an empty string when the key is absent. The cast assumes the value was stored as
		// a string, as SetUserIdPropertie does.
		string userId = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.USER_ID);
		if(roomInfo.customProperties.ContainsKey(userId)) {
			return (string)roomInfo.customProperties[userId];
		}
		return string.Empty;
	}
	
	public static void SetUserIdPropertie(ExitGames.Client.Photon.Hashtable	cp, string userId)
	{
		// Overwrites an existing key instead of calling Add, because Add would throw on a key that
		// is already there.
		string userIdPropertie = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.USER_ID);
		if(cp.ContainsKey(userIdPropertie)) {
			cp[userIdPropertie] = userId;
		} else {
			cp.Add(userIdPropertie, userId);
		}
	}
	
	public static string GetUserNamePropertie(RoomInfo roomInfo)
	{
		// Returns an empty string when the key is absent. The cast assumes a string value.
		string userName = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.USER_NAME);
		if(roomInfo.customProperties.ContainsKey(userName)) {
			return (string)roomInfo.customProperties[userName];
		}
		return string.Empty;
	}
	
	public static void SetUserNamePropertie(ExitGames.Client.Photon.Hashtable	cp, string userName)
	{
		// Uses the same add-or-overwrite pattern for the owner name.
		string userNamePropertie = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.USER_NAME);
		if(cp.ContainsKey(userNamePropertie)) {
			cp[userNamePropertie] = userName;
		} else {
			cp.Add(userNamePropertie, userName);
		}
	}
	
	public static string GetWinChain(RoomInfo roomInfo)
	{
		// The chain-win count is stored as a string, so it comes back as a string and is empty
		// when missing.
		string chainWinNum = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.CHAIN_WIN_NUM);
		if(roomInfo.customProperties.ContainsKey(chainWinNum)) {
			return (string)roomInfo.customProperties[chainWinNum];
		}
		return string.Empty;
	}
	
	public static void SetChainWinNum(ExitGames.Client.Photon.Hashtable	cp, string chainWinNum)
	{
		// The caller converts the count to a string first, as OnPhotonPlayerConnected does with
		// ToString().
		string chainWinNumPropertie = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.CHAIN_WIN_NUM);
		if(cp.ContainsKey(chainWinNumPropertie)) {
			cp[chainWinNumPropertie] = chainWinNum;
		} else {
			cp.Add(chainWinNumPropertie, chainWinNum);
		}
	}
	
	public static string GetPermissonUserId(RoomInfo roomInfo)
	{
		// Returns the permitted user IDs as stored, as one string, or empty when the key is
		// absent.
		string permissonUserId = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.PERMISSION_USER_ID);
		if(roomInfo.customProperties.ContainsKey(permissonUserId)) {
			return (string)roomInfo.customProperties[permissonUserId];
		}
		return string.Empty;
	}
	
	public static void SetPermitionUserId(ExitGames.Client.Photon.Hashtable	cp, string permitionUserIds)
	{
		// Uses the same add-or-overwrite pattern for the permitted user IDs.
		string permissonUserIdPropertie = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.PERMISSION_USER_ID);
		if(cp.ContainsKey(permissonUserIdPropertie)) {
			cp[permissonUserIdPropertie] = permitionUserIds;
		} else {
			cp.Add(permissonUserIdPropertie, permitionUserIds);
		}
	}
	
	public static string GetPasswordPropertie(RoomInfo roomInfo)
	{
		// Returns an empty string when the password key is absent.
		string passwordPropertie = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.PASSWORD);
		if(roomInfo.customProperties.ContainsKey(passwordPropertie)) {
			return (string)roomInfo.customProperties[passwordPropertie];
		}
		return string.Empty;
	}
	
	public static void SetPasswordPropertie(ExitGames.Client.Photon.Hashtable	cp, string	password)
	{
		// Uses the same add-or-overwrite pattern for the password.
		string passwordPropertie = Constants.GetCustomPropertyKey(Constants.CustomPropertyKey.PASSWORD);
		if(cp.ContainsKey(passwordPropertie)) {
			cp[passwordPropertie] = password;
		} else {
			cp.Add(passwordPropertie, password);
		}
	}

	public static bool CheckSetTargetPropertie(RoomInfo roomInfo, Constants.CustomPropertyKey key)
	{
		// Checks only that the key exists, so a key set to an empty string still counts as set.
		return roomInfo.customProperties.ContainsKey(Constants.GetCustomPropertyKey(key));
	}

	public static TypedLobby GetTypedLobby()		
	{
		// Always returns null.
		return	null;
	}

	/// <summary>
	/// 他のPhotonPlayerがルーム参加
	/// </summary>
	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("OnPhotonPlayerConnected newPlayer.ID:"+newPlayer.ID+GamePlayerData.GetPlayerState(newPlayer), true);

		string playerUserId = GamePlayerData.GetPlayerUserId(newPlayer);

		// If the new player is the local one, the whole roster is rebuilt from the room's player
		// list. Otherwise only the newcomer is added or refreshed.
		if(newPlayer.ID == PhotonNetwork.player.ID) {
			dicGamePlayerData.Clear();
			
			PhotonPlayer[] photonPlayerList = PhotonNetwork.playerList;
			foreach(PhotonPlayer photonPlayer in photonPlayerList) {
				string pUID = GamePlayerData.GetPlayerUserId(photonPlayer);
				AddGamePlayer(photonPlayer.ID, photonPlayer.customProperties);
			}
		} else {
			AddGamePlayer(newPlayer.ID, newPlayer.customProperties);
		}

		// マスタークライアントなら「ルーム待機人数」を増やす
		{
			// Example: when a second player joins, playerCount is 2, so the master sets maxPlayers
			// to 7 and republishes the room properties once. Later joins find maxPlayers already 7
			// and skip this block.
			if(PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount >= RANDAM_MUTCHI_MAX_PLAYER_NUM) {
				if(PhotonNetwork.room.maxPlayers != PhotonGameManager.RANDAM_MUTCHI_MAX_PLAYER_MAX) {
					PhotonNetwork.room.maxPlayers = PhotonGameManager.RANDAM_MUTCHI_MAX_PLAYER_MAX;
					
					// フォトンロビー再設定処理
					ExitGames.Client.Photon.Hashtable cp = PhotonNetwork.room.customProperties;
					// The room is relisted with this master's own user ID, name and chain-win
					// count for the current game mode and round type.
					UserInfoData userInfo = UserData.instance.userInfo;
					SetUserIdPropertie(cp, userInfo.userId);
					SetUserNamePropertie(cp, userInfo.userName);
					Constants.RoundType roundType = GetRoundType(PhotonNetwork.room);
					SetChainWinNum(cp, userInfo.GetChainWinNum(GlobalData.instance.gameMode, roundType).ToString());
					PhotonNetwork.room.SetCustomProperties(cp);
					
					// The listed keys are set after the properties, so the lobby shows the updated
					// values.
					List<string> lobbyPropertyKey = PhotonConnectManager.CreatePropertiesForLobby(cp);
					PhotonNetwork.room.SetPropertiesListedInLobby(lobbyPropertyKey.ToArray());	// フォトンロビーにデータ送信
				}
			}
		}
	}
	
	/// <summary>
	/// 他のPhotonPlayerがルーム退出
	/// </summary>
	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		if(Debug.isDebugBuild)	DebugProgressInfo.instance.AppendLine("OnPhotonPlayerDisconnected otherPlayer.ID:"+otherPlayer.ID, true);

		string playerUserId = GamePlayerData.GetPlayerUserId(otherPlayer);
		// The entry is kept but marked leaveFlg, which removes it from GetGamePlayerNum. Because
		// the user is no longer in playerList, RemoveGamePlayer can now remove it.
		if(dicGamePlayerData.ContainsKey(playerUserId)) {
			GamePlayerData gamePlayerData = dicGamePlayerData[playerUserId];
			gamePlayerData.leaveFlg = true;
		}
		// Any return record for that user is dropped when they leave.
		if(dicReturnRoomPlayer.ContainsKey(playerUserId)) {
			dicReturnRoomPlayer.Remove(playerUserId);
		}
	}

	/// <summary>
	/// 他のPhotonPlayerのデータが変更された
	/// </summary>
	public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		// PUN passes the changed player at index 0 of the callback argument.
		PhotonPlayer	photonPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
		string userId = GamePlayerData.GetPlayerUserId(photonPlayer);
		string userName = GamePlayerData.GetPlayerUserName(photonPlayer);
		GamePlayerData.State userState = GamePlayerData.GetPlayerState(photonPlayer);

		if(Debug.isDebugBuild) {
			GameController.State gameState = GameController.State.INIT;
			bool leaveFlg = false;
			bool suspendFlg = false;
			bool openFlg = false;
			Debug.Log(
						"OnPhotonPlayerPropertiesChanged "+
						"sceneName:"+Application.loadedLevelName+
						" userId:"+userId+
						" userName:"+userName+
						" userState:"+userState+
						" gameState:"+gameState+
						" leaveFlg:"+leaveFlg+
						" suspendFlg:"+suspendFlg+
						" openFlg:"+openFlg
						);
		}
		
		// Only known users are updated, so a property change for a user not in the roster is
		// ignored.
		if(dicGamePlayerData.ContainsKey(userId)) {
			GamePlayerData gamePlayerData = dicGamePlayerData[userId];
			
			ExitGames.Client.Photon.Hashtable oldCustomProperties = gamePlayerData.GetPlayerCustomProperties();
			ExitGames.Client.Photon.Hashtable newCustomProperties = photonPlayer.customProperties;
			// The entry takes the player's full current property set, not just the keys that
			// changed.
			gamePlayerData.SetPlayerCustomProperties(newCustomProperties);
			
			// Once the entry counts as a player again, its return record is no longer needed and
			// is removed.
			if(gamePlayerData.isPlayer()) {
				if(dicReturnRoomPlayer.ContainsKey(userId)) {
					dicReturnRoomPlayer.Remove(userId);
				}
			}
		}
	}
}
