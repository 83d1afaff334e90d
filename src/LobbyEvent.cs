/// <summary>
/// ロビーのイベント
/// </summary>
public class LobbyEvent
{
	public interface LobbyEventListner
	{
		// ルームを選択した
		void OnJoinRoom(RoomInfo roomInfo);
	}
}
