// Stands in for PUN classic's PhotonNetwork: connection, lobbies and room list, rooms, players, properties and RPCs,
// over loopback TCP to the relay in stubs/GameServer (address in PHOTON_RELAY, host:port, default 127.0.0.1:5055).
// Every callback (OnJoinedLobby, OnJoinedRoom, ...) is sent to each active MonoBehaviour on the main thread during a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	public static bool autoJoinLobby = true;
	public static int sendRate = 20;

	public static ConnectionState connectionState { get; private set; }
	public static bool insideLobby { get; private set; }
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1);
	public static Room room { get; private set; }

	internal static int masterId = -1;
	static readonly Dictionary<int, PhotonPlayer> others = new Dictionary<int, PhotonPlayer>();
	static RoomInfo[] roomList = new RoomInfo[0];
	static string lobby = string.Empty;
	static PhotonLink link;
	static bool offline;

	// Offline, rooms are local and no relay is used.
	public static bool offlineMode {
		get { return offline; }
		// No callback follows here, whereas PUN sends OnConnectedToMaster when offline mode is
		// switched on.
		set { offline = value; connectionState = value ? ConnectionState.Connected : ConnectionState.Disconnected; }
	}

	public static bool isMasterClient { get { return offline || (room != null && masterId == player.ID); } }
	public static PhotonPlayer masterClient { get { return room == null ? null : FindPlayer(masterId); } }
	public static PhotonPlayer[] playerList { get { return others.Values.Concat(new[] { player }).OrderBy(p => p.ID).ToArray(); } }

	public static RoomInfo[] GetRoomList() { return roomList; }

	/// <summary>
	/// gameVersion is ignored, so clients of any version meet at the relay. In PUN, only clients
	/// with the same version see each other.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (offline || connectionState != ConnectionState.Disconnected) return false;
		connectionState = ConnectionState.Connecting;
		link = new PhotonLink();
		link.Start();
		return true;
	}

	public static void Disconnect()
	{
		if (offline) {
			ClearRoom();
			offlineMode = false;
			Call("OnDisconnectedFromPhoton");
			return;
		}
		if (link == null || connectionState == ConnectionState.Disconnecting) return;
		connectionState = ConnectionState.Disconnecting;
		link.Close();
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (room != null) return false;
		lobby = typedLobby == null ? string.Empty : typedLobby.name;
		if (offline) {
			insideLobby = true;
			Call("OnJoinedLobby");
			return true;
		}
		if (!Ready()) return false;
		link.Send(w => { w.Write(PhotonLink.JOIN_LOBBY); w.Write(lobby); });
		return true;
	}

	// A null name lets the relay choose one; a null lobby means the lobby joined, if any.
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (room != null) return false;
		roomOptions = roomOptions ?? new RoomOptions();
		if (offline) return OfflineRoom(roomName, roomOptions.customRoomProperties, true);
		if (!Ready()) return false;
		string lobbyName = LobbyFor(typedLobby);
		string[] keys = roomOptions.customRoomPropertiesForLobby ?? new string[0];
		link.Send(w => {
			w.Write(PhotonLink.CREATE_ROOM); w.Write(roomName ?? string.Empty); w.Write(lobbyName); w.Write((int)roomOptions.maxPlayers);
			PhotonLink.WriteProps(w, roomOptions.customRoomProperties); PhotonLink.WriteKeys(w, keys); PhotonLink.WriteProps(w, player.customProperties);
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (room != null) return false;
		if (offline) return OfflineRoom(roomName, null, false);
		if (!Ready()) return false;
		link.Send(w => { w.Write(PhotonLink.JOIN_ROOM); w.Write(roomName ?? string.Empty); PhotonLink.WriteProps(w, player.customProperties); });
		return true;
	}

	// Picks, among the open rooms of the lobby that are not full, have the expected properties and (when given) the expected
	// max players, the one with the most players.
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
	{
		// matchingType and sqlLobbyFilter are never sent to the relay, whereas PUN applies both
		// when it picks a room.
		if (room != null) return false;
		if (offline) return OfflineRoom(null, null, false);
		if (!Ready()) return false;
		string lobbyName = LobbyFor(typedLobby);
		link.Send(w => {
			w.Write(PhotonLink.JOIN_RANDOM); w.Write(lobbyName); PhotonLink.WriteProps(w, expectedCustomRoomProperties);
			w.Write((int)expectedMaxPlayers); PhotonLink.WriteProps(w, player.customProperties);
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (room == null) return false;
		if (offline) {
			ClearRoom();
			Call("OnLeftRoom");
			return true;
		}
		if (!Ready()) return false;
		link.Send(w => w.Write(PhotonLink.LEAVE_ROOM));
		return true;
	}

	#region internals used by PhotonPlayer, Room and PhotonView

	internal static PhotonPlayer FindPlayer(int id)
	{
		if (id == player.ID) return player;
		PhotonPlayer p;
		return others.TryGetValue(id, out p) ? p : null;
	}

	internal static void SetPlayerProperties(PhotonPlayer target, Hashtable props)
	{
		if (props == null) return;
		props = Merge(target.customProperties, props);
		if (room == null) return;
		if (!offline && Ready()) link.Send(w => { w.Write(PhotonLink.SET_PLAYER_PROPS); w.Write(target.ID); PhotonLink.WriteProps(w, props); });
		Call("OnPhotonPlayerPropertiesChanged", new object[] { target, props });
	}

	internal static void SetRoomProperties(Hashtable props)
	{
		if (room == null || props == null) return;
		props = Merge(room.customProperties, props);
		if (!offline && Ready()) link.Send(w => { w.Write(PhotonLink.SET_ROOM_PROPS); PhotonLink.WriteProps(w, props); });
		Call("OnPhotonCustomRoomPropertiesChanged", props);
	}

	internal static void SendRoomInfo()
	{
		if (room == null || offline || !Ready()) return;
		link.Send(w => { w.Write(PhotonLink.SET_ROOM_INFO); w.Write(room.max); w.Write(room.isOpen); PhotonLink.WriteKeys(w, room.lobbyKeys); });
	}

	internal static void SendRpc(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		bool local = target == PhotonTargets.All || (target == PhotonTargets.MasterClient && isMasterClient);
		if (!offline && room != null && Ready() && !(target == PhotonTargets.MasterClient && local)) {
			byte[] data = PhotonLink.Encode(args);
			link.Send(w => { w.Write(PhotonLink.RPC); w.Write((byte)target); w.Write(view.viewID); w.Write(method); PhotonLink.WriteBlob(w, data); });
		}
		if (local) view.Execute(method, args, player);
	}

	// A copy is merged, so a table may be merged into itself; a null value removes its key.
	static Hashtable Merge(Hashtable target, Hashtable delta)
	{
		Hashtable copy = new Hashtable();
		// Keys of any type are kept, whereas PUN merges only string keys into custom properties
		// and drops the rest.
		foreach (KeyValuePair<object, object> kv in delta.ToList()) {
			copy[kv.Key] = kv.Value;
			if (kv.Value == null) target.Remove(kv.Key); else target[kv.Key] = kv.Value;
		}
		return copy;
	}

	static bool Ready() { return link != null && connectionState == ConnectionState.Connected; }

	static string LobbyFor(TypedLobby typedLobby) { return typedLobby != null ? typedLobby.name : (insideLobby ? lobby : string.Empty); }

	static bool OfflineRoom(string name, Hashtable props, bool created)
	{
		room = new Room { name = name ?? "offline room", max = 1 };
		if (props != null) Merge(room.customProperties, props);
		player.ID = masterId = 1;
		room.count = 1;
		insideLobby = false;
		if (created) Call("OnCreatedRoom");
		Call("OnJoinedRoom");
		return true;
	}

	static void ClearRoom()
	{
		room = null;
		others.Clear();
		masterId = -1;
		player.ID = -1;
	}

	static void BackOnMaster()
	{
		if (autoJoinLobby) JoinLobby(new TypedLobby(lobby, LobbyType.Default));
		else Call("OnConnectedToMaster");
	}

	#endregion

	#region relay link events (on the main thread)

	internal static void OnLinkUp(PhotonLink l)
	{
		if (l != link || connectionState == ConnectionState.Disconnecting) return;
		connectionState = ConnectionState.Connected;
		Dispatch("OnConnectedToPhoton", new object[0]);
		lobby = string.Empty;
		BackOnMaster();
	}

	internal static void OnLinkDown(PhotonLink l, bool connected, bool requested)
	{
		if (l != link) return;
		link = null;
		ClearRoom();
		insideLobby = false;
		roomList = new RoomInfo[0];
		connectionState = ConnectionState.Disconnected;
		if (!connected && !requested) { Dispatch("OnFailedToConnectToPhoton", new object[] { DisconnectCause.ExceptionOnConnect }); return; }
		if (!requested) Dispatch("OnConnectionFail", new object[] { DisconnectCause.Exception });
		Dispatch("OnDisconnectedFromPhoton", new object[0]);
	}

	internal static void OnFrame(PhotonLink l, BinaryReader r)
	{
		if (l != link) return;
		switch (r.ReadByte()) {
		case PhotonLink.ROOM_LIST: {
			RoomInfo[] list = new RoomInfo[r.ReadInt32()];
			for (int i = 0; i < list.Length; i++)
				list[i] = new RoomInfo { name = r.ReadString(), count = r.ReadInt32(), max = r.ReadInt32(), isOpen = r.ReadBoolean(), customProperties = PhotonLink.ReadProps(r) };
			roomList = list;
			Dispatch("OnReceivedRoomListUpdate", new object[0]);
			break;
		}
		case PhotonLink.JOINED_LOBBY:
			insideLobby = true;
			Dispatch("OnJoinedLobby", new object[0]);
			break;
		case PhotonLink.JOINED_ROOM: {
			bool created = r.ReadBoolean();
			player.ID = r.ReadInt32();
			room = new Room { name = r.ReadString(), max = r.ReadInt32(), isOpen = r.ReadBoolean(), customProperties = PhotonLink.ReadProps(r) };
			room.lobbyKeys = PhotonLink.ReadKeys(r);
			masterId = r.ReadInt32();
			others.Clear();
			for (int n = r.ReadInt32(); n > 0; n--) {
				int id = r.ReadInt32();
				Hashtable props = PhotonLink.ReadProps(r);
				if (id != player.ID) others[id] = new PhotonPlayer(false, id, props);
			}
			room.count = others.Count + 1;
			insideLobby = false;
			roomList = new RoomInfo[0];
			if (created) Dispatch("OnCreatedRoom", new object[0]);
			Dispatch("OnJoinedRoom", new object[0]);
			break;
		}
		case PhotonLink.OP_FAILED: {
			byte op = r.ReadByte();
			object[] codeAndMsg = { r.ReadInt16(), r.ReadString() };
			string name = op == PhotonLink.CREATE_ROOM ? "OnPhotonCreateRoomFailed" : op == PhotonLink.JOIN_ROOM ? "OnPhotonJoinRoomFailed" : "OnPhotonRandomJoinFailed";
			Dispatch(name, new object[] { codeAndMsg });
			break;
		}
		case PhotonLink.PLAYER_JOINED: {
			PhotonPlayer p = new PhotonPlayer(false, r.ReadInt32(), PhotonLink.ReadProps(r));
			if (room == null) break;
			others[p.ID] = p;
			room.count = others.Count + 1;
			Dispatch("OnPhotonPlayerConnected", new object[] { p });
			break;
		}
		case PhotonLink.PLAYER_LEFT: {
			int id = r.ReadInt32(), master = r.ReadInt32();
			PhotonPlayer p;
			if (room == null || !others.TryGetValue(id, out p)) break;
			// As PUN: the new master is announced while the one who left is still in the player list, then the player is
			// removed and OnPhotonPlayerDisconnected follows.
			bool switched = master != masterId;
			masterId = master;
			if (switched) Dispatch("OnMasterClientSwitched", new object[] { masterClient });
			others.Remove(id);
			room.count = others.Count + 1;
			Dispatch("OnPhotonPlayerDisconnected", new object[] { p });
			break;
		}
		case PhotonLink.PLAYER_PROPS: {
			PhotonPlayer p = FindPlayer(r.ReadInt32());
			Hashtable delta = PhotonLink.ReadProps(r);
			if (room == null || p == null) break;
			Merge(p.customProperties, delta);
			Dispatch("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { p, delta } });
			break;
		}
		case PhotonLink.ROOM_PROPS: {
			Hashtable delta = PhotonLink.ReadProps(r);
			if (room == null) break;
			Merge(room.customProperties, delta);
			Dispatch("OnPhotonCustomRoomPropertiesChanged", new object[] { delta });
			break;
		}
		case PhotonLink.ROOM_INFO: {
			int max = r.ReadInt32();
			bool open = r.ReadBoolean();
			string[] keys = PhotonLink.ReadKeys(r);
			if (room == null) break;
			room.max = max; room.isOpen = open; room.lobbyKeys = keys;
			break;
		}
		case PhotonLink.RPC: {
			int sender = r.ReadInt32(), viewId = r.ReadInt32();
			string method = r.ReadString();
			object[] args = (object[])PhotonLink.Decode(PhotonLink.ReadBlob(r));
			if (room == null) break;
			foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
				if (view != null && view.viewID == viewId) view.Execute(method, args, FindPlayer(sender));
			break;
		}
		case PhotonLink.LEFT_ROOM:
			ClearRoom();
			Dispatch("OnLeftRoom", new object[0]);
			BackOnMaster();
			break;
		}
	}

	#endregion

	#region callbacks as messages

	// Sent on a later frame, as a server's answer would be.
	static void Call(string name, object arg = null)
	{
		object[] args = arg == null ? new object[0] : new[] { arg };
		// PUN sends offline and local callbacks at once, inside the call. Here they arrive on a
		// later frame, so the caller's next lines run first.
		Host.Post(() => Dispatch(name, args));
	}

	// Sends the callback, as Unity's SendMessage would, to each MonoBehaviour of the active GameObjects: the method of that
	// name taking the arguments given, or else one taking none.
	static void Dispatch(string name, object[] args)
	{
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
			if (mb == null || !mb.gameObject.activeInHierarchy) continue;
			MethodInfo best = null;
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (n == args.Length) { best = m; break; }
					if (n == 0) best = m;
				}
			}
			if (best != null) Invoke(mb, best, best.GetParameters().Length == 0 ? new object[0] : args);
		}
	}

	internal static void Invoke(object target, MethodInfo m, object[] args)
	{
		try { m.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	#endregion
}
