/*
 * Keeps one networked player's Photon id, user id and seat state, and offers static helpers that
 * read and write entries of Photon custom-property tables by key. The state has no field of its
 * own and lives in an assigned property table. SetData fills the object. ChangeState updates the
 * state, copies it onto the local player's data held by RPCManager when the user ids match, and
 * can push it to the matching PhotonPlayer. WriteData and ReadData move id, user id and state
 * through a binary stream in the same order.
 */
using System.Collections;
using Photon;
using UnityEngine;
using System.IO;
using ExitGames.Client.Photon;

public class GamePlayerData {

	public enum State{

		NONE		// なし
		, IN_ROOM	// ルーム内
		, WAIT		// 待機
		, SPECTATOR	// 観戦
		, PLAYER1	// 先攻
		, PLAYER2	// 後攻

	};

	public bool leaveFlg = false;

	/// <summary>
	/// Backing store for state; it stays null until SetPlayerCustomProperties assigns a table, and
	/// while null, state reads as NONE and writes are dropped.
	/// </summary>
	private ExitGames.Client.Photon.Hashtable customProperties;

	//-----------------------------------------
	public GamePlayerData() {
	}

	//-----------------------------------------
	public int photonPlayerId {
		get;
		private set;
	}

	//-----------------------------------------
	public string userId {
		get;
		private set;
	}

	//-----------------------------------------
	public State state {
		get
		{
			// NONE is the result when the table is missing or lacks the key, because the helper
			// leaves sta untouched in both cases.
			State sta = State.NONE;
			if(customProperties != null)
			{
				GetCustomProperties<State>(customProperties
				                           , Constants.PlayerCustomPropertyKey.PLAYER_STATE
				                           , ref sta);
			}
			return sta;
		}//get
		private set
		{
			if(customProperties != null)
			{
				SetCustomProperties(customProperties
				                    , Constants.PlayerCustomPropertyKey.PLAYER_STATE
				                    , value);
			}
		}//set
	}

	//-----------------------------------------
	public void SetData(int photonPlayerId)
	{
		this.photonPlayerId = photonPlayerId;
	}

	//-----------------------------------------
	public void SetData(int photonPlayerId
	                    , string userId
	                    , State state
	)
	{
		this.photonPlayerId = photonPlayerId;
		this.userId = userId;
		// This overload assigns no table, so the state is stored here only if one was assigned
		// earlier; ChangeState still sends the new state to the matching PhotonPlayer.
		this.ChangeState(state);
	}

	//-----------------------------------------
	public void SetData(int photonPlayerId
	                    , string userId
	                    , State state
	                    , ExitGames.Client.Photon.Hashtable customProperties
	)
	{
		this.photonPlayerId = photonPlayerId;
		this.userId = userId;
		// The table is assigned before ChangeState so the state lands in it; passing false stops
		// ChangeState from sending the state to the PhotonPlayer.
		this.SetPlayerCustomProperties(customProperties);
		this.ChangeState(state, false);
	}

	//-----------------------------------------
	public void WriteData(BinaryWriter w)
	{
		// Field order must match ReadData: int id, string user id, then the state as an int.
		w.Write(this.photonPlayerId);
		w.Write(this.userId);
		w.Write((int)this.state);
	}

	//-----------------------------------------
	public void ReadData(BinaryReader r)
	{
		this.photonPlayerId = r.ReadInt32();
		this.userId = r.ReadString();
		// This goes through the private setter, so the state survives only if a table was assigned
		// before ReadData.
		this.state = (State)r.ReadInt32();
	}

	//-----------------------------------------
	public void 
	SetPlayerCustomProperties(ExitGames.Client.Photon.Hashtable customProperties)
	{
		this.customProperties = customProperties;
	}

	//-----------------------------------------
	public ExitGames.Client.Photon.Hashtable 
	GetPlayerCustomProperties()
	{
		// -1 means no Photon id; otherwise the live table of the matching PhotonPlayer is
		// returned, and the locally stored table is used when no such player exists.
		if(this.photonPlayerId != -1)
		{
			var pho = GetPhotonPlayerFromPlayerId(this.photonPlayerId);
			if(pho != null)
			{
				return pho.customProperties;
			}
		}
		return this.customProperties;
	}

	//-----------------------------------------
	public void 
	ChangeState(State nextState, bool changeCustomPropertiesFlg = true)
	{
		this.state = nextState;
		var myPlayerData = RPCManager.instance.pgm.myPlayerData;
		var player1UserId = RPCManager.instance.pgm.player1UserId;
		var player2UserId = RPCManager.instance.pgm.player2UserId;
		// When this object describes the same user as the local player's data, that copy is kept
		// in step; it receives this.state, which is NONE when no table is assigned here.
		if(myPlayerData != null && this.userId == myPlayerData.userId)
		{
			myPlayerData.state = this.state;
		}

		if(changeCustomPropertiesFlg)
		{
			var pho = GetPhotonPlayerFromUserId(this.userId);
			if(pho != null)
			{
				// The player's table is changed in place and then handed to
				// PhotonPlayer.SetCustomProperties so the new state is set on the Photon player.
				var cust = pho.customProperties;
				SetPlayerState(cust, nextState);
				pho.SetCustomProperties(cust);
			}
		}
	}

	//-----------------------------------------
	public bool isPlayer(){
		// Only the two seated states count as playing; WAIT, SPECTATOR, IN_ROOM and NONE do not.
		return this.state == State.PLAYER1 
			|| this.state == State.PLAYER2;
	}

	//-----------------------------------------
	public bool isSpectator(){
		return this.state == State.SPECTATOR;
	}
	
	//-----------------------------------------
	public bool isWait(){
		return this.state == State.WAIT;
	}

	//-----------------------------------------
	static public PhotonPlayer GetPhotonPlayerFromUserId(string targetUserId)
	{
		PhotonPlayer[] play = PhotonNetwork.playerList;
		// Linear scan of the room's players by their PLAYER_ID property; players without that
		// property report "-1", so a target of "-1" matches the first such player.
		foreach(var pl in play)
		{
			var plUserId = GetPlayerUserId(pl);
			if(targetUserId.Equals(plUserId)){
				return pl;
			}
		}
		return null;
	}
	
	//-----------------------------------------
	static public PhotonPlayer GetPhotonPlayerFromPlayerId(int playerId)
	{
		return PhotonPlayer.Find(playerId);
	}
	
	//-----------------------------------------
	static public ExitGames.Client.Photon.Hashtable 
	CreateCustomPlayerProperties()
	{
		// The new table holds the local user's id and name, state NONE, game state INIT and the
		// card-open option value.
		var customPlayerProperties = new ExitGames.Client.Photon.Hashtable(){
			{Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_ID)
				, UserData.instance.userInfo.userId}
			, {Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_NAME)
				, UserData.instance.userInfo.userName}
			, {Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_STATE)
			, State.NONE}
			, {Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.GAME_STATE)
			, GameController.State.INIT}
			, {Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG)
			, OptionData.instance.GetOptionParam(OptionData.OptionType.CARD_OPEN_FLG)}
		};
		return customPlayerProperties;
	}

	//-----------------------------------------
	static public string GetPlayerUserId(PhotonPlayer player)
	{
		// "-1" is returned for a null player or for one whose table lacks PLAYER_ID.
		string userId = "-1";
		if(player != null)
		{
			var key = Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_ID);
			if(player.customProperties != null
			   && player.customProperties.ContainsKey(key))
			{
				userId = (string)player.customProperties[key];
			}
		}
		return userId;
	}

	//-----------------------------------------
	static public string GetPlayerUserName(PhotonPlayer player)
	{
		var userName = Constants.DEFAULT_USER_NAME;
		if(player != null)
		{
			var key = Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_NAME);
			if(player.customProperties != null
			   && player.customProperties.ContainsKey(key))
			{
				userName = (string)player.customProperties[key];
			}
		}
		return userName;
	}

	//-----------------------------------------
	static public State GetPlayerState(PhotonPlayer player)
	{
		var state = State.NONE;
		if(player != null)
		{
			var key = Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_STATE);
			if(player.customProperties != null
			   && player.customProperties.ContainsKey(key))
			{
				// The stored value is unboxed as an int and then cast to State.
				state = (State)(int)player.customProperties[key];
			}
		}
		return state;
	}

	//-----------------------------------------
	static public void
	SetPlayerState(ExitGames.Client.Photon.Hashtable customPlayerProperties, State state)
	{
		var key = Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.PLAYER_STATE);
		// Adds or overwrites the key; unlike SetCustomProperties, this one needs a non-null table.
		if(customPlayerProperties.ContainsKey(key))
		{
			customPlayerProperties[key] = state;
		}else{
			customPlayerProperties.Add(key, state);
		}
	}

	//-----------------------------------------
	static public bool GetPlayerOpenHandFlg(PhotonPlayer player)
	{
		// Hands count as open when the player, the table or the flag is missing.
		var state = true;
		if(player != null)
		{
			var key = Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG);
			if(player.customProperties != null
			   && player.customProperties.ContainsKey(key))
			{
				state = (bool)player.customProperties[key];
			}
		}
		return state;
	}

	//-----------------------------------------
	static public ExitGames.Client.Photon.Hashtable
	SetPlayerOpenHandFlg(ExitGames.Client.Photon.Hashtable customProperties, bool openFlg = true)
	{
		var key = Constants.GetPlayerCustomPropertyKey(Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG);
		// A null table is replaced by a fresh default one, so callers must use the returned table
		// rather than their argument.
		if(customProperties == null) customProperties = CreateCustomPlayerProperties();
		if(customProperties.ContainsKey(key))
		{
			customProperties[key] = openFlg;
		}else{
			customProperties.Add(key, openFlg);
		}
		return customProperties;
	}

	//-----------------------------------------
	static public void 
	GetCustomProperties<T>(PhotonPlayer player, Constants.PlayerCustomPropertyKey key, ref T obj)
	{
		// obj keeps its caller-set value when the player, the table or the key is missing, so that
		// value acts as the default; a stored value of another type makes the cast throw.
		if(player == null) return;

		var customKey = Constants.GetPlayerCustomPropertyKey(key);
		if(player.customProperties != null 
		   && player.customProperties.ContainsKey(customKey))
		{
			obj = (T)player.customProperties[customKey];
		}
	}

	//-----------------------------------------
	static public void
	GetCustomProperties<T>(ExitGames.Client.Photon.Hashtable customProperties, Constants.PlayerCustomPropertyKey key, ref T obj)
	{
		if(customProperties == null) return;
		
		var customKey = Constants.GetPlayerCustomPropertyKey(key);
		if(customProperties.ContainsKey(customKey))
		{
			obj = (T)customProperties[customKey];
		}else if(Debug.isDebugBuild){
			Debug.Log("GetCustomProperties none param key:" + key);
		}
	}
	
	//-----------------------------------------
	static public void 
	SetCustomProperties(ExitGames.Client.Photon.Hashtable customProperties
	                    , Constants.PlayerCustomPropertyKey key, object val)
	{
		// A null table is ignored, which is why the state setter does nothing before a table is
		// assigned.
		if(customProperties == null) return;

		var customKey = Constants.GetPlayerCustomPropertyKey(key);
		if(customProperties.ContainsKey(customKey))
		{
			customProperties[customKey] = val;
		}else{
			customProperties.Add(customKey, val);
		}
	}
}
