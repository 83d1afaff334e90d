/*
 * Singleton that answers server-style requests locally as coroutines. Each request calls the
 * private Save or Load hook and then yields, so callers can wait on it the same way they wait on a
 * network request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ローカル通信Stub
/// </summary>
public class DebugServerStub
{
    #region Const
    //1チップあたりのMon価値
    public const int TICKET_EXCHANGE_MON_NUM = 200;
    public const int TICKET_EXCHANGE_MAX = 30;
    #endregion

    #region Instance
    private static DebugServerStub _instance;
    #endregion Instance

    #region Function
    /// <summary>
    /// コンストラクタ
    /// </summary>
    private DebugServerStub()
    {
    }

    /// <summary>
    /// 静的コンストラクタ
    /// </summary>
    static DebugServerStub()
    {
    }

    /// <summary>
    /// 外部オブジェクト取得
    /// </summary>
    public static DebugServerStub instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DebugServerStub();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 保存
    /// </summary>
    void Save()
    {
    }


    /// <summary>
    /// 読み込み
    /// </summary>
    void Load()
    {
    }

    /// <summary>
    /// ユーザデータ取得通信
    /// </summary>
    /// <returns></returns>
    public IEnumerator ConnectGetUserData()
    {
        Load();
        yield return null;
    }

    /// <summary>
    /// オフラインゲーム終了時通信
    /// </summary>
    /// <returns></returns>
    public IEnumerator ConnectOfflineGameEnd(List<GameRoundDataManager.RoundData> roundDataList)
    {
        // ROUNDを順に見ていき、Monを加算・減算していく
        int addMon = 0;
        // Adds up the points of all rounds. A round won by ENEMY subtracts its winPoint, and a
        // round won by anyone else adds it. For example, player wins of 5 and 3 and an enemy win
        // of 4 give +4.
        foreach (GameRoundDataManager.RoundData roundData in roundDataList)
        {
            // An empty list gives 0. The total is only logged, and only in debug builds.
            addMon += (roundData.winPlayerType == GameController.PlayerType.ENEMY ? -roundData.winPoint : roundData.winPoint);
        }

        // デバック時に、通信結果を表示する
        if (Debug.isDebugBuild)
            Debug.Log("ConnectGameEnd addMon:" + addMon);

        Save();
        yield return null;
    }

    /// <summary>
    /// ユーザ名設定
    /// </summary>
    /// <param name="userName">ユーザ名</param>
    /// <returns></returns>
    public IEnumerator SetUserName(string userName)
    {
        Save();
        // The coroutine ends only after a 0.5 second wait, so callers polling it see a delay.
        yield return new WaitForSeconds(0.5f);
    }
    #endregion
}
