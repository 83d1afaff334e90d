/*
 * Caches one GameCommonData per user id behind a lazily created singleton. ReadResponce parses a
 * server block into a new object and then either hands its confirmed layer to the cached object
 * for that user or caches the new object. Only the current user's object is filled from local
 * save, both when it is cached by ReadResponce and when it is created by GetMyGameCommonData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
public class GameCommonDataManager
{
	//ユーザーIDがキー
	private Dictionary<string, GameCommonData> dicUserCommonData = new Dictionary<string, GameCommonData> ();

	private static GameCommonDataManager _instance;
	private GameCommonDataManager ()
	{
	}
	public static GameCommonDataManager instance
	{
		get {
			if (_instance == null)
			{
				_instance = new GameCommonDataManager();
			}
			return _instance;
		}
	}

	//---------------------------------------------
	//通信
	//---------------------------------------------

	//base64なデータ
	public void ReadResponce ( List<byte> responseData, int size, ref int readSize, ref int readIndex )
	{
		GameCommonData commonData = new GameCommonData("-1");
		// The caller's readSize and readIndex move past this block even if the id turns out to be
		// invalid.
		commonData.ReadConnectResponce(responseData, size, ref readSize, ref readIndex);

		//正常に送られて
		if (!"-1".Equals (commonData.userId) && !string.IsNullOrEmpty (commonData.userId)) {
			//共通データ登録済み
			if (dicUserCommonData.ContainsKey (commonData.userId)) {
				// The cached object keeps its own pending layer; only its confirmed layer is
				// replaced.
				dicUserCommonData [commonData.userId].MergeServerCommonData (commonData);
			}
			//共通データ未登録
			else {
				//自分のユーザーだったら保存データを読み込む
				if (UserData.instance.userInfo.userId.Equals (commonData.userId)) {
					// Load runs before caching, so the current user's unsent pending stats sit
					// beside the server's confirmed stats.
					commonData.Load ();
				}
				dicUserCommonData.Add (commonData.userId, commonData);
			}
		}
		//正常に送られていない
		else if (Debug.isDebugBuild)
		{
			Debug.Log("GameCommonDataManager ReadResponce");
		}
	}

	public GameCommonData GetMyGameCommonData()
	{
		string myUserId = UserData.instance.userInfo.userId;
		if (dicUserCommonData.ContainsKey (myUserId)) {
			return dicUserCommonData [myUserId];
		}
		GameCommonData commonData = new GameCommonData (myUserId);
		commonData.Load ();
		dicUserCommonData.Add (myUserId, commonData);
		return commonData;
	}

	public GameCommonData GetGameCommonData( string userId )
	{
		if (UserData.instance.userInfo.userId.Equals (userId)) {
			return GetMyGameCommonData ();
		}
		if (dicUserCommonData.ContainsKey (userId)) {
			return dicUserCommonData [userId];
		}
		// Other users' objects are cached without Load, so they stay empty until a server response
		// fills them.
		GameCommonData commonData = new GameCommonData (userId);
		dicUserCommonData.Add (userId, commonData);
		return commonData;
	}
}
