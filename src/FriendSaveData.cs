/*
 * Keeps two saved maps keyed by user id, a reserve map and a request map, each holding a bool
 * flag, and counts them into a title notification number. The single instance is created on first
 * access to instance, and its private constructor calls Load, so stored data is read before any
 * other member is used. OnWrite writes each map as a count followed by key and flag pairs, and
 * OnRead reads them back in that same order, so the two methods must change together. The add,
 * flag and delete methods call Save unless withSave is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class FriendSaveData : SaveBaseData {

    #region LABEL
    private const string SAVE_DATA_LABEL   = "FRIEND_SAVE_DATA";
    /// <summary>
    /// OnRead compares the stored version with this value, so changing it discards both saved maps
    /// the next time they are read.
    /// </summary>
    private const string SAVE_DATA_VERSION = "1";
    #endregion LABEL

    #region Singleton

    private static FriendSaveData _instance;

    public static FriendSaveData instance {
        get {
            if(_instance == null) {
                _instance = new FriendSaveData ();
            }
            return _instance;
        }
    }
    #endregion Singleton

    /// <summary>
    /// A reserve entry starts as false when added and becomes true through TargetUserReserve.
    /// </summary>
    private Dictionary<string, bool> dicReserve = new Dictionary<string, bool>();
    /// <summary>
    /// A request entry starts as false when added and becomes true through TargetUserFriend.
    /// </summary>
    private Dictionary<string, bool> dicRequest = new Dictionary<string, bool>();

    #region 基本処理
    private FriendSaveData() {
        Load();
    }

    protected override void OnInit () {
        label = SAVE_DATA_LABEL;
        version = SAVE_DATA_VERSION;
        OnSetDefault();
    }
    
    protected override void OnSetDefault() {
        dicReserve.Clear();
        dicRequest.Clear();
    }
    
    protected override void OnWrite(BinaryWriter w) {
        w.Write (dicReserve.Count);
        foreach (var pair in dicReserve) {
            w.Write (pair.Key);
            w.Write (pair.Value);
        }

        w.Write (dicRequest.Count);
        foreach (var pair in dicRequest) {
            w.Write (pair.Key);
            w.Write (pair.Value);
        }
    }
    
    protected override void OnRead (BinaryReader r, string readVersion) {
        // バージョンが前回保存時と違う場合、初期化
        if(!readVersion.Equals (version)) {
            OnSetDefault();
            return;
        }

        // 予約情報Dictionaryの復元
        dicReserve.Clear();
        var reserveSize = r.ReadInt32();
        for (var i = 0; i < reserveSize; ++i) {
            var key = r.ReadString();
            // フレンドステータスを取得
            var value = r.ReadBoolean();
            // Dictionary.Add throws on a duplicate key, but OnWrite writes each key only once
            // because it writes from a dictionary.
            dicReserve.Add(key,value);
        }

        // フレンド情報Dictionaryの復元
        dicRequest.Clear ();
        var requestSize = r.ReadInt32 ();
        for (var i = 0; i < requestSize; ++i) {
            var key = r.ReadString();
            var value = r.ReadBoolean ();
            dicRequest.Add (key, value);
        }
    }
    #endregion 基本処理
    /// <summary>
    /// フレンドタイトル通知数の取得
    /// </summary>
    /// <returns></returns>
    public int GetTitleNotificationNum(){
        // Ids on the block list are left out of both counts.
        List<string> blockList = FriendDataManager.instance.GetBlockUserIdList();
        int reserveCount = 0;
        int requestCount = 0;
       
        // Example: reserve {a:false, b:true, c:false}, request {d:true, e:false} and block list
        // {c} give 1 + 1 = 2.
        foreach (var item in dicReserve)
        {
            // The empty branch skips blocked ids, so they are never counted.
            if(blockList.Contains(item.Key))                    {}
            else if (item.Value == false)  reserveCount++;

        }
        foreach (var item in dicRequest)
        {            
            if (blockList.Contains(item.Key)) {}
            else if (item.Value == true) requestCount++;
        }
        if(Debug.isDebugBuild) Debug.Log("GetTitleNotificationNum reserveNum:"+reserveCount+" requestNum:"+requestCount);
        return reserveCount + requestCount;
    }
    #region 予約情報周り
    /// <summary>
    /// 予約ユーザー追加
    /// </summary>
    public void AddReserve(string userId, bool withSave = true) {
        // An id already present keeps its current flag, and nothing is saved when nothing changes.
        if (!dicReserve.ContainsKey(userId)) {            
            dicReserve.Add(userId, false);
            if (withSave) {
                Save();
            }
        }
    }


    /// <summary>
    /// 予約ユーザー消去
    /// </summary>
    public void DeleteReserve(string userId, bool withSave = true) {
        if (dicReserve.ContainsKey(userId)) {
            dicReserve.Remove(userId);
            if (withSave) {
                Save();
            }
        }
    }

    /// <summary>
    /// 予約ユーザーチェック
    /// </summary>
    public void TargetUserReserve(string userId, bool withSave = true)
    {

        // Unknown ids are ignored rather than added.
        if (dicReserve.ContainsKey(userId) == true)
        {
            dicReserve[userId] = true;
            if (withSave) Save();
        }
    }
    /// <summary>
    /// 予約確認
    /// </summary>
    public bool isReserveUser(string userId)
    {
        return dicReserve.ContainsKey(userId);      
    }

    public string GetSelectReserveUser()
    {
        // Returns the first reserve id whose flag is still false, in the dictionary's enumeration
        // order, or an empty string when there is no such id.
        string ret = string.Empty;
        foreach (var item in dicReserve)
        {
            if (item.Value == false)
            {
                return item.Key;
            }
        }        
        return ret;
    }
    #endregion 予約情報周り
    
    #region フレンド情報周り
    public void AddRequest(string userId, bool withSave = true) {
        if(!dicRequest.ContainsKey(userId)) {
            dicRequest.Add(userId, false);
            if(withSave) {
                Save();
            }
        }
    }

    public void DeleteRequest(string userId, bool withSave = true) {
        if(dicRequest.ContainsKey(userId)) {
            dicRequest.Remove(userId);
            if(withSave) {
                Save();
            }
        }
    }
    /// <summary>
    /// フレンド承認フラグがTRUEのものを消す
    /// </summary>
    /// <returns>削除した件数</returns>
    public int DeletrTrueRequest() {
        // Ids are collected first because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        List<string> removeIdList = new List<string> ();
        foreach (var pair in dicRequest) {
            if (pair.Value == true) {
                removeIdList.Add (pair.Key);
            }
        }

        foreach (var id in removeIdList) {
            dicRequest.Remove (id);
        }

        // Save runs even when no entry was removed, and this method has no option to skip it.
        Save();

        return removeIdList.Count;
    }

    public void TargetUserFriend(string userId, bool withSave = true) {
        if (dicRequest.ContainsKey(userId)==true)
        {
            dicRequest[userId] = true;
            if (withSave) Save();
        }
    }
    #endregion フレンド情報周り
    /// <summary>
    /// 不正なデータを削除する。
    /// </summary>
    public void RefreshSaveData() {
        // Drops entries from both maps when FriendDataManager.GetFrinedData returns null for their
        // id. No Save is called here, so the result stays in memory until something else saves.
        List<string> deleteList = new List<string> ();
        foreach (var key in dicReserve.Keys) {
            if (FriendDataManager.instance.GetFrinedData (key) == null) {
                deleteList.Add (key);
            }
        }
        foreach (var item in deleteList) {
            dicReserve.Remove (item);
        }

        // The same list is reused for the request map.
        deleteList.Clear ();
        foreach (var key in dicRequest.Keys) {
            if (FriendDataManager.instance.GetFrinedData (key) == null) {
                deleteList.Add (key);
            }
        }
        foreach (var item in deleteList) {
            dicRequest.Remove (item);
        }
    }
}
