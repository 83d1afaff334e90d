/*
 * Fetches the ad network configuration from the ad server and turns the reply into lists that the
 * ad plugins consume. Connect resets all results, then runs _Connect as a coroutine, passing a
 * callback that adds device and screen fields to the request, along with ParseResponse. Each
 * entry's parameter list is filled in the order that the matching plugin's SetParameter reads it
 * by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zensatra;
using Zensatra.Ad;

namespace Zensatra.Ad
{
public class ConnectorGetAdNetwork : Connector
{
	public class AdInfo
	{
		public AdNetwork.Id id;
		public int priority;
		public List<object> parameter = new List<object>();
	}
	public List<AdInfo> adInfos { get; private set;}

	public int reloadTime { get; private set;}

	public IEnumerator Connect(string adType = "")
	{
		// Results are reset before each request, so a reply missing a key leaves reloadTime at 0,
		// movieCount at 1 and the lists empty instead of keeping old values.
		adInfos = new List<AdInfo>();
		reloadTime = 0;

		movieInfos = new List<MovieInfo>();
		movieCount = 1;

		var url = AdConfig.AD_SERVER_URL + "/index.php/get_adnetwork";

		yield return StartCoroutine(_Connect(url, 
			(Dictionary<string,object> dic)=>{
				dic["os_detail"] = SystemInfo.operatingSystem;
				dic["device_model"] = SystemInfo.deviceModel;
				dic["ad_type"] = adType;
				dic["screen_width"] = Screen.width;
				dic["screen_height"] = Screen.height;
			}, ParseResponse));
	}

	private void ParseResponse(Dictionary<string,object> msgpackData)
	{
		// adnetwork
		if( msgpackData.ContainsKey("adnetwork")){
			var adInfoList = (List<object>)msgpackData["adnetwork"];
			foreach(var adInfoObj in adInfoList){
				var dic =(Dictionary<string,object>) adInfoObj;
				var adInfo = GetAdInfo(dic);
				adInfos.Add(adInfo);
			}
		}
		// 広告再取得時間
		int _reloadTime;
		// reload_time is cast to string, so a non-string value throws, while unparseable text
		// keeps the default.
		if( msgpackData.ContainsKey("reload_time") && int.TryParse((string)msgpackData["reload_time"], out _reloadTime)){
			this.reloadTime = _reloadTime;
		}

		// movie
		if( msgpackData.ContainsKey("movie")){
			var movieInfoList = (List<object>)msgpackData["movie"];
			foreach(var movieInfoObj in movieInfoList){
				var dic =(Dictionary<string,object>) movieInfoObj;
				var movieInfo = GetMovieInfo(dic);
				movieInfos.Add(movieInfo);
			}
		}
		// ムービー広告回数
		int _movieCount;
		if( msgpackData.ContainsKey("movie_cnt") && int.TryParse((string)msgpackData["movie_cnt"], out _movieCount)){
			this.movieCount = _movieCount;
		}

	}

	private AdInfo GetAdInfo(Dictionary<string,object> dic)
	{
		var adInfo = new AdInfo();
		// Numeric fields arrive as strings and go through int.Parse, so a missing key or
		// non-numeric text throws and aborts the whole parse.
		adInfo.priority = int.Parse((string)dic["priority"]);
		adInfo.id = AdConfig.Code2Id((string)dic["ad_code"]);

		switch(adInfo.id)
		{
		case AdNetwork.Id.AdMobMediation:
				adInfo.parameter.Add(dic["mediation_id"]);
				break;
		case AdNetwork.Id.Nend:
				adInfo.parameter.Add(dic["api_key"]);
				// spot_id is stored as a boxed int because AdPluginNend casts parameter[1] to int.
				adInfo.parameter.Add(int.Parse((string)dic["spot_id"]));
				break;
		case AdNetwork.Id.Zensatra:
				// Each nested ad becomes an AdPluginZensatra.AdInfo, which
				// AdPluginZensatra.SetParameter casts back out of this list.
				foreach(var zensatraAdObj in (List<object>) dic["zensatra_ads"]){
					adInfo.parameter.Add(GetZensatraAdInfo((Dictionary<string,object>) zensatraAdObj));
				}
				break;
		case AdNetwork.Id.AdMob:
				adInfo.parameter.Add(dic["banner_ad_unit_id"]);
				break;
		case AdNetwork.Id.iAd:
				// do nothing
				break;
		case AdNetwork.Id.iMobile:
				adInfo.parameter.Add(dic["publisher_id"]);
				adInfo.parameter.Add(dic["media_id"]);
				adInfo.parameter.Add(dic["sopt_id"]);
				break;
		default:
				// Any other id throws, so a single unsupported network entry fails the whole
				// reply.
				throw new System.Exception("not supported adInfo.id=" + adInfo.id);
		}

		return adInfo;
	}

	/// <summary>
	/// priority here is the weight for the weighted random draw in AdPluginZensatra.
	/// </summary>
	private AdPluginZensatra.AdInfo GetZensatraAdInfo(Dictionary<string,object> dic)
	{
		var adInfo = new AdPluginZensatra.AdInfo();
		adInfo.bannerUrl = (string)dic["image_url"];
		adInfo.clickUrl = (string)dic["click_url"];
		adInfo.urlScheme = (string)dic["url_scheme"];
		adInfo.priority = int.Parse((string)dic["priority"]);
		return adInfo;
	}

	// ムービー広告接続情報
	public List<MovieInfo> movieInfos { get; private set;}
	public class MovieInfo
	{
		public AdNetworkMovie.Id id;
		public int priority;
		public List<object> parameter = new List<object>();
	}
	public int movieCount { get; private set;}

	private MovieInfo GetMovieInfo(Dictionary<string,object> dic)
	{
		var movieInfo = new MovieInfo();
		// Movie entries follow the same shape: a priority as text, an id from movie_code, and
		// per-network parameters in a fixed order.
		movieInfo.priority = int.Parse((string)dic["priority"]);
		movieInfo.id = AdConfig.Code2IdMovie((string)dic["movie_code"]);

		switch(movieInfo.id)
		{
		case AdNetworkMovie.Id.UnityAds:	// Unity Ads
			movieInfo.parameter.Add(dic["game_id"]);
			break;
		case AdNetworkMovie.Id.AdColony:	// AdColony
			movieInfo.parameter.Add(dic["app_id"]);
			movieInfo.parameter.Add(dic["zone_id"]);
			break;
		default:
			// As with banners, an unlisted movie id throws and stops the parse.
			throw new System.Exception("not supported movieInfo.id=" + movieInfo.id);
		}

		return movieInfo;
	}
}
}
