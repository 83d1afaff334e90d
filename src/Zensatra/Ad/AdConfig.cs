/*
 * Holds ad settings shared by the ad code: the server base address, the debug test devices, and
 * the media ID and version set by Init. It also holds two code tables whose array positions are
 * the numeric values of the network and movie enums, so converting in either direction is a plain
 * index lookup.
 */
using System;
using System.Collections.Generic;

namespace Zensatra.Ad
{
public static class AdConfig {

	/// <summary>
	/// 広告サーバー。呼び出し側が "/index.php/..." を付ける。
	/// </summary>
	public const string AD_SERVER_URL = "http://ad.game-server.example";

	// AdMob のテスト端末(デバッグビルドのみ登録される)
	public static IEnumerable<string> adMobTestDevices = new string[0];

	// 広告サーバーに送るメディアIDとアプリのバージョン
	public static string mediaId { get; private set; } = string.Empty;
	public static string bundleVersion { get; private set; } = string.Empty;

	// 広告サーバーのコード。AdNetwork.Id / AdNetworkMovie.Id の並びと同じ。
	static readonly string[] AD_CODES = { "admob_mediation", "nend", "zensatra", "admob", "iad", "imobile" };
	static readonly string[] MOVIE_CODES = { "unityads", "adcolony" };

	public static void Init(string mediaId, string bundleVersion) {
		AdConfig.mediaId = mediaId;
		AdConfig.bundleVersion = bundleVersion;
	}

	/// <summary>
	/// Unknown codes give -1, which ConnectorGetAdNetwork rejects as not supported.
	/// </summary>
	public static AdNetwork.Id Code2Id(string code) {
		return (AdNetwork.Id)Array.IndexOf(AD_CODES, code);
	}

	public static AdNetworkMovie.Id Code2IdMovie(string code) {
		return (AdNetworkMovie.Id)Array.IndexOf(MOVIE_CODES, code);
	}

	public static string Id2Code(AdNetwork.Id id) {
		return AD_CODES[(int)id];
	}

	public static string Id2Code(AdNetworkMovie.Id id) {
		return MOVIE_CODES[(int)id];
	}
}
}
