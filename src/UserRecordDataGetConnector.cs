/*
 * Fetches users' record data one request at a time as a persistent singleton. GetRecordData
 * returns a user's dicUserRecordData once their getRecordDataFlg is set, and otherwise queues the
 * id and returns null, so callers call again later. Update sends GET_USER_RECORD for the front
 * queued id whenever the connector is free.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー戦績データ取得コネクター
/// </summary>
public class UserRecordDataGetConnector : MonoBehaviour
{
    private static UserRecordDataGetConnector _instance;
    private static bool isQuitting = false;

    private ConnectObject connector = null;
    /// <summary>
    /// Id of the most recently sent request; GetRecordData will not queue it again until another id
    /// is sent.
    /// </summary>
    private string getUserId = string.Empty;
    private List<string> getList = new List<string>();

    public static UserRecordDataGetConnector instance
    {
        get
        {
            if (_instance == null && !isQuitting)
            {
                var obj = new GameObject("UserRecordDataGetConnector");
                GameObject.DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<UserRecordDataGetConnector>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        this.getList.Clear();
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    private void Update()
    {
        // The connector is created on first need and reused; a new request starts only after the
        // previous one reports done.
        if (this.connector == null || this.connector.isDone)
        {
            if (this.getList.Count > 0)
            {
                if (this.connector == null)
                {
                    this.connector = ConnectObject.CreateObject();
                }
                this.getUserId = this.getList[0];
                if( Debug.isDebugBuild ) Debug.Log( "UserRecordDataGetConnector connect userId:" + this.getUserId );
                this.connector.Init(ConnectObject.ConnectType.GET_USER_RECORD);
                this.connector.SetTypeFormData("targetid", this.getUserId);
                this.connector.Connect(3);

                // Removed right after sending, while getUserId keeps it from being queued again.
                this.getList.Remove(this.getUserId);
            }
        }
    }

    /// <summary>
    /// ユーザー戦績データ取得
    /// </summary>
    /// <returns>The record data.</returns>
    /// <param name="userId">User identifier.</param>
    public Dictionary<int,UserRecordBaseData> GetRecordData(string userId)
    {
        UserInfoData userInfo = UserInfoData.GetUserInfo(userId);
        return GetRecordData(userInfo);
    }

    /// <summary>
    /// ユーザー戦績データ取得
    /// </summary>
    /// <returns>The record data.</returns>
    /// <param name="userInfo">User info.</param>
    public Dictionary<int,UserRecordBaseData> GetRecordData(UserInfoData userInfo)
    {
        // Null user info returns null without queueing anything.
        if( userInfo == null )
        {
            return null;
        }
        if( userInfo.getRecordDataFlg )
        {
            return userInfo.dicUserRecordData;
        }

        if( !this.getUserId.Equals(userInfo.userId) && !this.getList.Contains(userInfo.userId) ) this.getList.Add(userInfo.userId);

        return null;
    }
}
