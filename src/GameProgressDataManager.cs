/*
 * Records each round's start state and turn plays in a singleton, keyed by round number. Each
 * setter creates the round entry the first time it is needed. CreateSendStartGameDeta serializes a
 * round's start state together with the PhotonGameManager transaction id, and
 * ReadReceiveStartGameData parses that same order on the other side.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameProgressDataManager
{
	private static GameProgressDataManager _instance;
	private GameProgressDataManager ()
	{
		ClearData ();
	}
	public static GameProgressDataManager instance
	{
		get {
			if (_instance == null)
			{
				_instance = new GameProgressDataManager ();
			}
			return _instance;
		}
	}

	//経過データ
	//ラウンドデータ<ラウンド数, >
	private Dictionary<int, GameProgressRoundData> dicRoundData = new Dictionary<int, GameProgressRoundData>();

	//ラウンドデータの削除
	public void ClearData()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log ("GameProgressDataManager ClearData");
		}
		dicRoundData.Clear ();
	}

	//ラウンド初期データセット
	public void SetInitData(int round, string startUserId, string startDeckCardData)
	{
		if (!dicRoundData.ContainsKey(round)) {
			dicRoundData.Add (round, new GameProgressRoundData ());
		}
		dicRoundData [round].SetInitData (startUserId, startDeckCardData);
	}

	//ラウンド開始ユーザーID
	public void SetStartUserId(int round, string userId)
	{
		if (!dicRoundData.ContainsKey(round)) {
			dicRoundData.Add (round, new GameProgressRoundData ());
		}
		dicRoundData [round].SetStartUserId (userId);
	}

	//ラウンド開始時のデッキカードデータ
	public void SetStartDeckCardData(int round, string deckData)
	{
		if (!dicRoundData.ContainsKey(round)) {
			dicRoundData.Add (round, new GameProgressRoundData ());
		}
		dicRoundData [round].SetStartDeckCardData (deckData);
	}

	//ターン中に行われたデータ
	public void SetProgressTurnData(int round, GameProgressTurnData data)
	{
		// Null data is rejected before any round is created, so it never leaves an empty round
		// behind.
		if (data == null) {
			return;
		}
		if (!dicRoundData.ContainsKey(round)) {
			dicRoundData.Add (round, new GameProgressRoundData ());
		}
		dicRoundData [round].SetProgressTurnData (data);
	}

	//ラウンドデータの取得
	public GameProgressRoundData GetData(int round)
	{
		if (dicRoundData.ContainsKey(round)) {
			return dicRoundData [round];
		}
		// A round that was never set gives null, so callers have to check for it.
		return null;
	}
		
	//開始時の送信データ作成
	public string CreateSendStartGameDeta(int round)
	{
		if (!dicRoundData.ContainsKey(round)) {
			return string.Empty;
		}
		PhotonGameManager pgm = RPCManager.instance.pgm;
		// The fields are written in the order transaction id, round, start user id and deck data,
		// and ReadReceiveStartGameData reads them in that same order. A round created only through
		// SetStartDeckCardData still has a null startUserId, which BinaryWriter.Write(string) does
		// not accept.
		return Util.Serialize (w => {
			w.Write(pgm.gameTransactionId);
			w.Write(round);
			w.Write(dicRoundData[round].startUserId);
			w.Write(dicRoundData[round].startDeckCardData);
		});
	}


	//開始時の受信データ解析
	public void ReadReceiveStartGameData(string sirializeData)
	{
		PhotonGameManager pgm = RPCManager.instance.pgm;
		Util.Desirialize(sirializeData, r =>
			{
				// Parsing also overwrites the shared transaction id on the PhotonGameManager.
				pgm.gameTransactionId = r.ReadString();
				int round = r.ReadInt32();
				string startUserId = r.ReadString();
				string startDeckCardData = r.ReadString();

				if (!dicRoundData.ContainsKey(round)) {
					dicRoundData.Add (round, new GameProgressRoundData ());
				}
				dicRoundData [round].SetInitData (startUserId, startDeckCardData);
			});
	}
}
