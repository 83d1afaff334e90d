using UnityEngine;

/// <summary>
/// 時間経過チェック（Time.time 基準）
/// 0 以下の時間を設定すると停止し、時間切れにならない。
/// </summary>
public class TimeChecker
{
	// 停止中か
	private bool stopFlg = true;
	// 時間切れになる時刻
	private float endTime = 0f;

	// 生成して、time 秒のタイマーを開始する（0 なら停止状態）
	public static TimeChecker CreateChecker(float time = 0f)
	{
		TimeChecker checker = new TimeChecker();
		checker.Set(time);
		return checker;
	}

	// 今から time 秒後に時間切れにする（0 以下なら停止）
	public void Set(float time = 0f)
	{
		stopFlg = time <= 0f;
		endTime = Time.time + time;
	}

	// 今すぐ時間切れにする
	public void SetZero()
	{
		stopFlg = false;
		endTime = Time.time;
	}

	// 時間切れか. stopFlg が true なら、時間切れを返した時点で停止する（次の Set まで一度きり）
	public bool isTimeOver(bool stopFlg = false)
	{
		if (this.stopFlg || Time.time < endTime)
		{
			return false;
		}
		if (stopFlg)
		{
			this.stopFlg = true;
		}
		return true;
	}

	// 残り時間（停止中・時間切れなら 0）
	public float GetLeftTime()
	{
		if (stopFlg)
		{
			return 0f;
		}
		return Mathf.Max(0f, endTime - Time.time);
	}
}
