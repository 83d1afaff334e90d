/*
 * Holds one round's start state and its turn records, and GameProgressTurnData holds a single turn
 * together with its string serialization. setDataFlg is recomputed by every start-state setter and
 * is true only when the start user id is not "-1" and the deck data is not empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameProgressRoundData
{
	//直近のターンデータか
	private Dictionary<int, GameProgressTurnData> dicGameProgressData = new Dictionary<int, GameProgressTurnData> ();

	public GameProgressRoundData ()
	{
	}

	/// <summary>
	/// For example, SetStartUserId("5") with empty deck data gives false, and a later
	/// SetStartDeckCardData("x") gives true. A new instance has a null startUserId, which is not
	/// "-1", so only the deck data matters until ClearData runs.
	/// </summary>
	public bool setDataFlg{ get; private set; }

	//ラウンド開始時のユーザーID
	public string startUserId{ get; private set; }

	//ラウンド開始時のデッキカードデータ
	public string startDeckCardData{ get; private set; }

	//このラウンドのデータ削除
	public void ClearData()
	{
		setDataFlg = false;
		// "-1" is the "no user" value that the setDataFlg checks compare against.
		startUserId = "-1";
		startDeckCardData = string.Empty;
		dicGameProgressData.Clear ();
	}

	//初期データセット
	public void SetInitData(string userId, string deckData)
	{
		startUserId = userId;
		startDeckCardData = deckData;
		setDataFlg = (startUserId != "-1" && !string.IsNullOrEmpty (startDeckCardData));
	}

	//ラウンド開始ユーザーID
	public void SetStartUserId(string userId)
	{
		startUserId = userId;
		setDataFlg = (startUserId != "-1" && !string.IsNullOrEmpty (startDeckCardData));
	}

	//ラウンド開始時のデッキカードデータ
	public void SetStartDeckCardData(string deckData)
	{
		startDeckCardData = deckData;
		setDataFlg = (startUserId != "-1" && !string.IsNullOrEmpty (startDeckCardData));
	}

	//ターン中に行われたデータ
	public void SetProgressTurnData(GameProgressTurnData data)
	{
		if (data == null) {
			return;
		}
		// Turns are keyed by number, so a second record for the same turn replaces the first one.
		if ( dicGameProgressData.ContainsKey( data.turn ) ) {
			dicGameProgressData[data.turn] = data;
		}
		else {
			dicGameProgressData.Add (data.turn, data);
		}
	}
}

/// <summary>
/// A card id of -1 means no card was played or taken in that step.
/// </summary>
public class GameProgressTurnData
{
	public enum Result
	{
		NONE = 0,
		WIN = 1,	//コイを放棄して勝ち
		KOIKOI = 2,	//コイを宣言
	}

	//ターン
	public int turn;

	//結果
	public Result result;

	//プレイしたユーザーID
	public string userId = "-1";

	//手札から出した(出す時は-1なのと、onIDのため負にならない数値にしている)
	public int takeOutHandCardId = -1;

	//出した時の取ったカード(出す時は-1なのと、onIDのため負にならない数値にしている)
	public int takeOutHandCardTargetCardId = -1;

	//山札から出した
	public int takeOutDeckCardId = -1;

	//出した時の取ったカード
	public int takeOutDeckCardTargetCardId = -1;


	public GameProgressTurnData()
	{
	}

	public string CreateSendData()
	{
		// The fields are written in the order user id, turn, the four card ids and then the result
		// as an int, and ReadSendData has to read them in exactly this order. A null userId is not
		// accepted by BinaryWriter.Write(string).
		return Util.Serialize (w => {
			w.Write(userId);
			w.Write(turn);
			w.Write(takeOutHandCardId);
			w.Write(takeOutHandCardTargetCardId);
			w.Write(takeOutDeckCardId);
			w.Write(takeOutDeckCardTargetCardId);
			w.Write((int)result);
		});
	}

	public void ReadSendData(string serializeData)
	{
		Util.Desirialize(serializeData, r =>
			{
				userId = r.ReadString();
				turn = r.ReadInt32();
				takeOutHandCardId = r.ReadInt32();
				takeOutHandCardTargetCardId = r.ReadInt32();
				takeOutDeckCardId = r.ReadInt32();
				takeOutDeckCardTargetCardId = r.ReadInt32();
				// The cast does not check the value, so an int outside the enum becomes an unnamed
				// Result value.
				result = (Result)r.ReadInt32();
			});
	}
}
