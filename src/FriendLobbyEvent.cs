/// <summary>
/// フレンドロビーのイベント
/// </summary>
public class FriendLobbyEvent
{
	public interface FriendLobbyEventListner
	{
		// ルームを選択した
		void OnJoinRoom(RoomInfo roomInfo);
	}
}
