namespace Zensatra.Ad
{
public static class AdNetworkMovie {

	/// <summary>
	/// 動画広告ネットワーク。AdConfig のコード表と同じ並び。
	/// </summary>
	public enum Id
	{
		UnityAds,
		AdColony
	}
}
}
