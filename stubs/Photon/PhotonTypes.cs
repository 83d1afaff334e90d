// Stands in for PUN classic's small types: PhotonTargets, ConnectionState, DisconnectCause, LobbyType, MatchmakingMode, TypedLobby, RoomOptions, PhotonMessageInfo and the [PunRPC] attribute.
using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others, MasterClient }

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServerLogic }

public enum LobbyType { Default }

public enum MatchmakingMode { FillRoom }

public class TypedLobby
{
	public string name;
	public LobbyType type;

	public TypedLobby(string name, LobbyType type) { this.name = name ?? string.Empty; this.type = type; }
}

public class RoomOptions
{
	public byte maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }
