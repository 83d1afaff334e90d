// Stands in for PUN classic's RoomInfo (an entry of the lobby's room list) and Room (the room joined).
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomInfo
{
	internal int count;
	internal int max;
	internal bool isOpen = true;

	public string name { get; internal set; }
	public int playerCount { get { return count; } }
	public Hashtable customProperties { get; internal set; } = new Hashtable();

	// Rooms are told apart by name, as the room list keys them.
	public override bool Equals(object other) { RoomInfo r = other as RoomInfo; return r != null && r.name == name; }
	public override int GetHashCode() { return (name ?? string.Empty).GetHashCode(); }
}

public class Room : RoomInfo
{
	internal string[] lobbyKeys = new string[0];

	public int maxPlayers { get { return max; } set { max = value; PhotonNetwork.SendRoomInfo(); } }
	public bool open { get { return isOpen; } set { isOpen = value; PhotonNetwork.SendRoomInfo(); } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		PhotonNetwork.SetRoomProperties(propertiesToSet);
	}

	public void SetPropertiesListedInLobby(string[] propsListedInLobby)
	{
		lobbyKeys = propsListedInLobby ?? new string[0];
		PhotonNetwork.SendRoomInfo();
	}
}
