namespace Zensatra.Ad
{
public static class AdNetwork {

	/// <summary>
	/// バナー広告ネットワーク。AdConfig のコード表と同じ並び。
	/// </summary>
	public enum Id
	{
		AdMobMediation,
		Nend,
		Zensatra,
		AdMob,
		iAd,
		iMobile
	}
}
}
