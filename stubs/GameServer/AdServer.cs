// Stand-in for the ad server (AdConfig.AD_SERVER_URL): MessagePack maps with string keys.
// get_adnetwork names two banner networks, admob and nend, with their ids and draw weights
// (priority) and a reload_time, all as strings, so that AdManager draws one and its plug-in (the
// engine stand-in logs the native calls) creates and shows the banner; the house network is left
// out (its images need asset bundles). One movie network (unityads), whose SDK stand-in plays a
// blank movie and reports it watched, so that the ad-movie gift can run. Results are taken and counted.
using System;
using System.Collections.Generic;
using System.Threading;
using MessagePack;

namespace GameServer
{
	public static class AdServer
	{
		static int results;

		/// <summary>The reply body for get_adnetwork, exec_ad_result and exec_ad_result_movie, or null for another path.</summary>
		public static byte[] Handle(string endpoint, Request r)
		{
			var answer = new Dictionary<string, object>();
			switch (endpoint)
			{
			case "get_adnetwork":
				answer["adnetwork"] = new object[] {
					new Dictionary<string, object> { { "ad_code", "admob" }, { "priority", "6" }, { "banner_ad_unit_id", "banner-unit-1" } },
					new Dictionary<string, object> { { "ad_code", "nend" }, { "priority", "4" }, { "api_key", "nend-api-key-1" }, { "spot_id", "1" } } };
				answer["reload_time"] = "60";
				answer["movie"] = new object[] {
					new Dictionary<string, object> { { "movie_code", "unityads" }, { "priority", "1" }, { "game_id", "1" } } };
				answer["movie_cnt"] = "1";
				break;
			case "exec_ad_result":
			case "exec_ad_result_movie":
				// result: Base64 of a MessagePack array of {result_type, ad_code}
				var list = r.Has("result") ? MessagePackSerializer.Deserialize<object[]>(Convert.FromBase64String(r.Str("result"))) : new object[0];
				Interlocked.Add(ref results, list.Length);
				break;
			default:
				return null;
			}
			Console.WriteLine("ad " + endpoint + " -> 200 (results taken: " + results + ")");
			return MessagePackSerializer.Serialize(answer);
		}
	}
}
