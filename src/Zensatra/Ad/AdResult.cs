namespace Zensatra.Ad
{
public static class AdResult {

	/// <summary>
	/// バナー広告の結果。数値で広告サーバーに送る。
	/// </summary>
	public enum ResultType
	{
		CREATE = 1,		// バナー作成
		RELOAD,			// 広告読み込み(表示)
		RELOAD_FAIL,	// 広告読み込み失敗
		CLICK			// クリック
	}

	/// <summary>
	/// 動画広告の結果。数値で広告サーバーに送る。
	/// </summary>
	public enum ResultTypeMovie
	{
		FINISH = 1,		// 最後まで視聴
		SKIP			// 途中で終了
	}

	public class Result
	{
		public ResultType resultType;
		public AdNetwork.Id adNetworkId;
	}

	public class ResultMovie
	{
		public ResultTypeMovie resultType;
		public AdNetworkMovie.Id movieId;
	}
}
}
