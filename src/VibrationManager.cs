using UnityEngine;

/// <summary>
/// 振動管理
/// </summary>
public class VibrationManager
{
	// オプションの振動が ON なら端末を振動させる
	public static void Vibration()
	{
		if ((bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIBRATION)) {
			Handheld.Vibrate();
		}
	}
}
