using System;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

namespace Zensatra.Ad
{
/// <summary>
/// 広告サーバーとの通信。送信項目をフォームで POST し、MessagePack のマップを受け取る。
/// </summary>
public class Connector : MonoBehaviour {

	/// <summary>
	/// Strings and ints go as form fields, any other value as Base64 of its MessagePack form. A failed
	/// request or an undecodable reply is logged and onResponse is not called.
	/// </summary>
	protected IEnumerator _Connect(string url, Action<Dictionary<string,object>> setParams, Action<Dictionary<string,object>> onResponse = null) {
		var dic = new Dictionary<string,object>();
		dic["media_id"] = AdConfig.mediaId;
		dic["bundle_version"] = AdConfig.bundleVersion;
		setParams(dic);

		var form = new WWWForm();
		foreach(var pair in dic){
			if(pair.Value is string){
				form.AddField(pair.Key, (string)pair.Value);
			}else if(pair.Value is int){
				form.AddField(pair.Key, (int)pair.Value);
			}else{
				form.AddField(pair.Key, Convert.ToBase64String(MessagePackSerializer.Serialize<object>(pair.Value)));
			}
		}

		using(var www = new WWW(url, form)){
			yield return www;

			if(!string.IsNullOrEmpty(www.error)){
				Debug.Log(url + " : " + www.error);
				yield break;
			}

			Dictionary<string,object> response;
			try{
				response = (Dictionary<string,object>)ToObject(MessagePackSerializer.Deserialize<Dictionary<object,object>>(www.bytes));
			}catch(Exception e){
				Debug.Log(url + " : " + e.Message);
				yield break;
			}

			if(onResponse != null){
				onResponse(response);
			}
		}
	}

	// マップは Dictionary<string,object>、配列は List<object> にする
	static object ToObject(object value) {
		var map = value as IDictionary<object,object>;
		if(map != null){
			var dic = new Dictionary<string,object>();
			foreach(var pair in map){
				dic[pair.Key.ToString()] = ToObject(pair.Value);
			}
			return dic;
		}
		var array = value as object[];
		if(array != null){
			return new List<object>(Array.ConvertAll(array, ToObject));
		}
		return value;
	}
}
}
