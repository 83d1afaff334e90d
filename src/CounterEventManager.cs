using System;
using System.Collections.Generic;

/// <summary>
/// アニメーション完了待ちのカウンターイベント管理（シングルトン）
/// AddCounter で待ちを増やし、SubCounter で減らす。待ちが 0 に戻ったとき、
/// または SetCan されたとき、待ちが残っていなければ CanEvent が true になる。
/// 処理側は CanEvent を見て ClearCounter してから処理を行う。
/// </summary>
public class CounterEventManager
{
	public enum CounterEventType
	{
		GAME_START_DEAL,			// 配り終わり
		GAME_END_OPEN_DECK,			// 山札を開き終わり
		GAME_START_OPEN_DECK,		// 山札を開く
		GAME_GET_FIELD_GET_CARD,	// 場札の獲得
		GAME_CHECK_WINNING_HAND,	// 役判定
	}

	private static CounterEventManager _instance;
	public static CounterEventManager instance {
		get {
			if (_instance == null) {
				_instance = new CounterEventManager();
			}
			return _instance;
		}
	}

	// 完了待ちの数
	private Dictionary<CounterEventType, int> dicCounter = new Dictionary<CounterEventType, int>();
	// イベント実行可能フラグ
	private Dictionary<CounterEventType, bool> dicCan = new Dictionary<CounterEventType, bool>();

	private CounterEventManager()
	{
		Init();
	}

	// 全てのカウンターを初期化
	public void Init()
	{
		foreach (CounterEventType type in Enum.GetValues(typeof(CounterEventType))) {
			ClearCounter(type);
		}
	}

	// 待ちを増やす
	public void AddCounter(CounterEventType type)
	{
		dicCounter[type]++;
	}

	// 待ちを減らす. 0 に戻ったらイベント実行可能（既に 0 なら何もしない）
	public void SubCounter(CounterEventType type)
	{
		if (dicCounter[type] > 0) {
			dicCounter[type]--;
			if (dicCounter[type] == 0) {
				dicCan[type] = true;
			}
		}
	}

	// イベント実行可能にする（待ちが残っていれば 0 になるまで待つ）
	public void SetCan(CounterEventType type)
	{
		dicCan[type] = true;
	}

	// カウンターとフラグを消す
	public void ClearCounter(CounterEventType type)
	{
		dicCounter[type] = 0;
		dicCan[type] = false;
	}

	// イベントを実行できるか
	public bool CanEvent(CounterEventType type)
	{
		return dicCan[type] && dicCounter[type] == 0;
	}
}
