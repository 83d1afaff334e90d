/*
 * Keeps the result of each round of a match and the running totals for both sides that are built
 * from those results. SetRooundData records one round at a time: it appends a RoundData and folds
 * it into the MY and ENEMY GameResultData. NextRound moves on only after the current round has
 * been recorded. Init and Clear reset the round number, the list and the totals. ReadSendData
 * replaces all of these from a stream written by WriteSendData and recomputes the totals from the
 * rounds it receives. RoundData writes and reads its own fields and swaps MY and ENEMY on the
 * playerData1 side.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// ラウンドごとの結果を管理する
/// </summary>
public class GameRoundDataManager {

	/// <summary>
	/// GetRoundMax uses this limit instead of the table value while the NPC flag is set.
	/// </summary>
	private const int NPC_ROUND_MAX = 1;

	private bool npcFlg;

	/// <summary>
	/// Totals for the two sides. The entries are created once and only reinitialised afterwards, so
	/// objects returned by GetTargetPlayerResultData stay the live totals.
	/// </summary>
	private Dictionary<GameController.PlayerType, GameResultData> dicGameResultData = new Dictionary<GameController.PlayerType, GameResultData>() {
		{ GameController.PlayerType.MY, new GameResultData(GameController.PlayerType.MY) },
		{ GameController.PlayerType.ENEMY, new GameResultData(GameController.PlayerType.ENEMY) },
	};

	public Constants.RoundType roundType {
		get;
		private set;
	}

	public int round {
		get;
		protected set;
	}

	public List<RoundData> roundDataList {
		get;
		private set;
	}

	public GameRoundDataManager() {
		roundType = Constants.RoundType.ROUND_12;
		round = 1;
		roundDataList = new List<RoundData>();
	}

	/// <summary>
	/// Clears the NPC flag, so SetNpcFlg has to be called after Init to take effect.
	/// </summary>
	public void Init(Constants.RoundType roundType) {
		this.roundType = roundType;
		npcFlg = false;
		Clear();
	}

	public void SetNpcFlg(bool flg) {
		npcFlg = flg;
	}

	public void Clear() {
		round = 1;
		roundDataList.Clear();
		foreach (var resultData in dicGameResultData.Values) {
			resultData.Init();
		}
	}

	#region 通信データ

	/// <summary>
	/// The field order (round type, round, count, each round, NPC flag) must match ReadSendData
	/// exactly.
	/// </summary>
	public void WriteSendData(BinaryWriter w) {
		w.Write((int)roundType);
		w.Write(round);
		w.Write(roundDataList.Count);
		foreach (var roundData in roundDataList) {
			roundData.WriteSendData(w);
		}
		w.Write(npcFlg);
	}

	public void ReadSendData(BinaryReader r) {
		roundType = (Constants.RoundType)r.ReadInt32();
		round = r.ReadInt32();

		roundDataList.Clear();
		int count = r.ReadInt32();
		for (int i = 0; i < count; i++) {
			RoundData roundData = RoundData.ReadSendData(r);
			roundDataList.Add(roundData);
		}

		// 結果を再計算
		foreach (var resultData in dicGameResultData.Values) {
			// Totals are zeroed before the received rounds are folded in, so rounds already
			// counted locally are not added twice.
			resultData.Init();
		}
		foreach (var roundData in roundDataList) {
			GameResultData.CalcRoundData(roundData, dicGameResultData);
		}

		// The NPC flag is read last, matching where WriteSendData writes it.
		npcFlg = r.ReadBoolean();
	}

	#endregion 通信データ

	public void SetRooundData(GameController.PlayerType winPlayerType, int winPoint, int koikoiNum, bool drawFlg) {
		// 既に登録済み
		if (round != roundDataList.Count + 1) {
			return;
		}
		RoundData roundData = new RoundData(round, winPlayerType, winPoint, koikoiNum, drawFlg);
		roundDataList.Add(roundData);
		GameResultData.CalcRoundData(roundData, dicGameResultData);
	}

	/// <summary>
	/// Round numbers are 1-based. With two recorded rounds, round 2 reads index 1 and round 3
	/// returns null.
	/// </summary>
	public RoundData GetTargetRoundData(int round) {
		if (roundDataList.Count < round) {
			return null;
		}
		return roundDataList[round - 1];
	}

	/// <summary>
	/// Advances only when the round is below the limit and the current round is already recorded.
	/// For example, round 2 with two entries and a limit of 12 moves to round 3, while round 2 with
	/// one entry stays where it is.
	/// </summary>
	public bool NextRound() {
		if (round == GetRoundMax()) {
			return false;
		}
		if (round != roundDataList.Count) {
			return false;
		}
		round += 1;
		return true;
	}

	public int GetRoundMax() {
		if (npcFlg) {
			return NPC_ROUND_MAX;
		}
		// The limit comes from the Constants.ROUND_MAX table, keyed by the round type.
		return Constants.ROUND_MAX[roundType];
	}

	public GameResultData GetTargetPlayerResultData(GameController.PlayerType targetPlayer) {
		return dicGameResultData[targetPlayer];
	}

	/// <summary>
	/// Checks MY before ENEMY and returns null when neither side has a WIN result.
	/// </summary>
	public GameResultData GetWinnerResultData() {
		if (dicGameResultData[GameController.PlayerType.MY].GetGameResult() == Constants.GameResultType.WIN) {
			return dicGameResultData[GameController.PlayerType.MY];
		}
		if (dicGameResultData[GameController.PlayerType.ENEMY].GetGameResult() == Constants.GameResultType.WIN) {
			return dicGameResultData[GameController.PlayerType.ENEMY];
		}
		return null;
	}

	public GameResultData GetLoserResultData() {
		if (dicGameResultData[GameController.PlayerType.MY].GetGameResult() == Constants.GameResultType.LOSE) {
			return dicGameResultData[GameController.PlayerType.MY];
		}
		if (dicGameResultData[GameController.PlayerType.ENEMY].GetGameResult() == Constants.GameResultType.LOSE) {
			return dicGameResultData[GameController.PlayerType.ENEMY];
		}
		return null;
	}


	/// <summary>
	/// 1ラウンド分の結果
	/// </summary>
	public class RoundData {

		public int round {
			get;
			private set;
		}

		public GameController.PlayerType winPlayerType {
			get;
			private set;
		}

		public int winPoint {
			get;
			private set;
		}

		public int koikoiNum {
			get;
			private set;
		}

		public bool drawFlg {
			get;
			private set;
		}

		/// <summary>
		/// Used by ReadSendData, which then fills each property from the stream.
		/// </summary>
		private RoundData() {
		}

		public RoundData(int round, GameController.PlayerType winPlayerType, int winPoint, int koikoiNum, bool drawFlg) {
			this.round = round;
			this.winPlayerType = winPlayerType;
			this.winPoint = winPoint;
			this.koikoiNum = koikoiNum;
			this.drawFlg = drawFlg;
		}

		public void WriteSendData(BinaryWriter w) {
			GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
			// When the local participant is a player whose userId matches playerData1, MY and
			// ENEMY are swapped before writing. Any value other than MY becomes MY.
			GameController.PlayerType sendWinPlayerType = winPlayerType;
			// プレイヤー1の場合は勝者を反転する
			if (myPlayerData.isPlayer()) {
				GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;
				if (playerData1 != null && myPlayerData.userId.Equals(playerData1.userId)) {
					sendWinPlayerType = (winPlayerType == GameController.PlayerType.MY) ? GameController.PlayerType.ENEMY : GameController.PlayerType.MY;
				}
			}
			// The order must match ReadSendData: round, winner, points, koikoi count, draw flag.
			w.Write(round);
			w.Write((int)sendWinPlayerType);
			w.Write(winPoint);
			w.Write(koikoiNum);
			w.Write(drawFlg);
		}

		public static RoundData ReadSendData(BinaryReader r) {
			RoundData roundData = new RoundData();
			roundData.round = r.ReadInt32();
			roundData.winPlayerType = (GameController.PlayerType)r.ReadInt32();
			// プレイヤー1の場合は勝者を反転する
			GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
			// Applies the same swap as WriteSendData under the same condition, so a round written
			// and read on that side keeps its winner.
			if (myPlayerData.isPlayer()) {
				GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;
				if (playerData1 != null && myPlayerData.userId.Equals(playerData1.userId)) {
					roundData.winPlayerType = (roundData.winPlayerType == GameController.PlayerType.MY) ? GameController.PlayerType.ENEMY : GameController.PlayerType.MY;
				}
			}
			roundData.winPoint = r.ReadInt32();
			roundData.koikoiNum = r.ReadInt32();
			roundData.drawFlg = r.ReadBoolean();
			return roundData;
		}
	}
}
