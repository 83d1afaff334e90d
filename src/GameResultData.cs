/*
 * Tracks one player's running game outcome: accumulated mon points, koikoi count and a result
 * type. CalcRoundData adds a finished round's points and koikoi count to the round winner's entry,
 * then compares both players' totals to set WIN, LOSE or DRAW on both entries. GetGameResult lets
 * a forced result replace the computed one. Init resets every field except playerType.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameResultData {

	public GameController.PlayerType playerType { get; private set; }

	public Constants.GameResultType gameResultType { get; private set; }

	public int getMonNum { get; private set; }

	public int koikoiNum { get; private set; }

	/// <summary>
	/// Unlike the other properties this one is publicly settable, and Init clears it back to NONE.
	/// </summary>
	public Constants.GameResultType forceGameResultType { get; set; }

	public void Init() {
		this.gameResultType = Constants.GameResultType.NONE;
		this.getMonNum = 0;
		this.koikoiNum = 0;
		this.forceGameResultType = Constants.GameResultType.NONE;
	}

	/// <summary>
	/// The playerType argument is stored in the playerType property.
	/// </summary>
	public GameResultData(GameController.PlayerType playerType) {
		this.playerType = playerType;
		Init ();
	}

	public Constants.GameResultType GetGameResult() {
		// Any forced value other than NONE wins; for example, a forced LOSE is returned even when
		// gameResultType is WIN.
		return (forceGameResultType == Constants.GameResultType.NONE) ? gameResultType : forceGameResultType;
	}

	// ゲーム全体の結果計算は此処で行う。
	public static void CalcRoundData(GameRoundDataManager.RoundData roundData,Dictionary<GameController.PlayerType, GameResultData> dicGameResultData) {

		// 勝者
		dicGameResultData[roundData.winPlayerType].getMonNum += roundData.winPoint;
		// The dictionary must hold entries for both MY and ENEMY, or the indexer throws
		// KeyNotFoundException. Only the winner's totals grow; the loser's stay unchanged.
		dicGameResultData[roundData.winPlayerType].koikoiNum += roundData.koikoiNum;

		// 敗者
		GameController.PlayerType otherType = (roundData.winPlayerType == GameController.PlayerType.MY) ? GameController.PlayerType.ENEMY : GameController.PlayerType.MY;

		// 獲得文の数で勝敗判定
		if (dicGameResultData[roundData.winPlayerType].getMonNum > dicGameResultData[otherType].getMonNum) {
			dicGameResultData[roundData.winPlayerType].gameResultType = Constants.GameResultType.WIN;
			dicGameResultData[otherType].gameResultType = Constants.GameResultType.LOSE;
		} else if(dicGameResultData[roundData.winPlayerType].getMonNum < dicGameResultData[otherType].getMonNum){
			dicGameResultData[roundData.winPlayerType].gameResultType = Constants.GameResultType.LOSE;
			dicGameResultData[otherType].gameResultType = Constants.GameResultType.WIN;
		} else {
			// Equal totals, for example 5 and 5, make both entries DRAW.
			dicGameResultData[roundData.winPlayerType].gameResultType = Constants.GameResultType.DRAW;
			dicGameResultData[otherType].gameResultType = Constants.GameResultType.DRAW;
		}
	}
}
