// Stands in for PUN classic's PhotonPlayer: a player of the room (or the local player outside one) with an actor ID and custom properties.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public readonly bool isLocal;
	public Hashtable customProperties { get; internal set; }

	internal PhotonPlayer(bool isLocal, int id, Hashtable props = null)
	{
		this.isLocal = isLocal;
		ID = id;
		customProperties = props ?? new Hashtable();
	}

	public bool isMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.masterId == ID; } }

	// Merged into the properties at once (a null value removes its key) and sent to the room.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		PhotonNetwork.SetPlayerProperties(this, propertiesToSet);
	}

	public static PhotonPlayer Find(int ID)
	{
		return PhotonNetwork.FindPlayer(ID);
	}

	public override string ToString() { return "#" + ID; }
}
