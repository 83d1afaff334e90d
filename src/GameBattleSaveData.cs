/*
 * Saves the last game room and mode, the last battled user, and two capped recency lists of user
 * ids: users battled and users whose result screen was viewed. The instance is created on first
 * access, and its private constructor calls Load. OnWrite writes the room name, the mode as an
 * int, the last battle user, and then each list as a count followed by its strings. OnRead must
 * read the data back in that same order. Both add methods ignore empty ids, "-1", "-2" and the
 * player's own id, move a repeated id to the end, and drop the entry at index 0 when a new id
 * would go past the cap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Security.Policy;

public class GameBattleSaveData : SaveBaseData {
    #region LABEL
    private const string SAVE_DATA_LABEL   = "GAME_BATTLE_SAVE_DATA";
    /// <summary>
    /// OnRead compares the stored version with this value. If they differ, everything resets to the
    /// defaults.
    /// </summary>
    private const string SAVE_DATA_VERSION = "3";
    #endregion LABEL

    #region Singleton

    private static GameBattleSaveData _instance;
    public static GameBattleSaveData instance {
        get {
            if(_instance == null) {
                _instance = new GameBattleSaveData ();
            }
            return _instance;
        }
    }
    #endregion Singleton

    #region Public Define
    /// <summary>
    /// Cap for battleUserIdList.
    /// </summary>
    public const int BATTLE_LIST_MAX = 10;            // 対戦記録リスト格納数
    /// <summary>
    /// Cap for resultViewUserIdList.
    /// </summary>
    public const int RESULT_VIEW_LIST_MAX = 20;       // リザルト閲覧ユーザー格納数
    #endregion Public Define

    #region User Data
    public string      lastInRoomName { get; private set; }
    public Constants.GameMode lastGameMode { get; private set; }
    public string      lastBattleUserId { get; private set; }
    /// <summary>
    /// Ordered oldest first, with the most recent id at the end.
    /// </summary>
    private List<string> battleUserIdList = new List<string>();
    private List<string> resultViewUserIdList = new List<string>(); 
    #endregion User Data

    #region 基本処理
    private GameBattleSaveData() {
        Load();
    }

    protected override void OnInit () {
        label = SAVE_DATA_LABEL;
        version = SAVE_DATA_VERSION;
        OnSetDefault();
    }
    
    protected override void OnSetDefault() {
        lastInRoomName = string.Empty;
        lastGameMode = Constants.GameMode.ONLINE;
        lastBattleUserId = string.Empty;
        battleUserIdList.Clear();
        resultViewUserIdList.Clear();
    }
    
    protected override void OnWrite(BinaryWriter w) {
        w.Write (lastInRoomName);
        // The enum is stored by its int value, so renumbering GameMode changes what older saves
        // read back as.
        w.Write ((int) lastGameMode);
        w.Write (lastBattleUserId);

        w.Write (battleUserIdList.Count);
        foreach (var battleUserId in battleUserIdList) {
            w.Write (battleUserId);
        }

        w.Write (resultViewUserIdList.Count);
        foreach (var resultViewUserId in resultViewUserIdList) {
            w.Write (resultViewUserId);
        }
    }
    
    protected override void OnRead (BinaryReader r, string readVersion) {
        // バージョンが前回保存時と違う場合、初期化
        if(!readVersion.Equals(version)) {
            // On a version mismatch the defaults are applied and the stream is not read further.
            OnSetDefault();
            return ;
        }

        lastInRoomName = r.ReadString();
        lastGameMode = (Constants.GameMode)r.ReadInt32 ();
        lastBattleUserId = r.ReadString ();

        // Entries are appended in their stored order, which keeps the oldest at index 0.
        var size = r.ReadInt32 ();
        for (var i = 0; i < size; ++i) {
            var battleUserId = r.ReadString ();
            battleUserIdList.Add (battleUserId);
        }

        size = r.ReadInt32 ();
        for (var i = 0; i < size; ++i) {
            var resultViewUserId = r.ReadString ();
            resultViewUserIdList.Add (resultViewUserId);
        }
    }
    #endregion 基本処理

    /// <summary>
    /// 最後の対戦部屋名をセットする
    /// </summary>
    /// <param name="roomName">Room name.</param>
    public void SetLastGameData(string roomName, Constants.GameMode gameMode) {
        // lastBattleUserId is not touched here, and Save always runs.
        lastInRoomName = roomName;
        lastGameMode = gameMode;
        Save();
    }

    /// <summary>
    /// 対戦履歴をクリアする
    /// </summary>
    public void ClearLastGameData() {
        // Only the room and mode are reset. lastBattleUserId and both lists keep their values.
        lastInRoomName = string.Empty;
        lastGameMode = Constants.GameMode.ONLINE;
        Save();
    }

    /// <summary>
    /// 最後の対戦履歴が取れるかどうか
    /// </summary>
    /// <returns><c>true</c>, if last game data was enabled, <c>false</c> otherwise.</returns>
    public bool EnableLastGameData() {
        // Only the room name decides this, and lastGameMode is not checked.
        return !string.IsNullOrEmpty(lastInRoomName);
    }

    /// <summary>
    /// 対戦済みユーザー追加
    /// </summary>
    /// <param name="userId"></param>
    public void AddBattleUserId(string userId, bool saveFlg = true) {
        // COMのIDとシステムIDは除外
        if (string.IsNullOrEmpty(userId) ||
            userId.Equals("-1") ||
            userId.Equals("-2") ||
            UserData.instance.userInfo.userId.Equals(userId)) {
            return ;
        }

        // This is updated even when the id is already in the list.
        lastBattleUserId = userId;

        // すでにリストに含まれているなら一旦削除
        if (battleUserIdList.Contains(userId)) {
            // A repeated id is moved to the end, so the count does not change. For example, adding
            // u5 to [u0..u9] gives [u0..u4, u6..u9, u5].
            battleUserIdList.Remove(userId);
        }else{
            // リストが最大数ならば古いものを先頭から削除
            if(battleUserIdList.Count >= BATTLE_LIST_MAX) {
                // The cap is only checked for new ids. For example, with ten entries u0..u9,
                // adding u10 removes u0 and the count stays 10.
                battleUserIdList.RemoveAt(0);
            }
        }
        battleUserIdList.Add(userId);

        if (saveFlg) {
            Save();
        }
    }
    
    /// <summary>
    /// 対戦済みユーザー削除
    /// </summary>
    /// <param name="userId"></param>
    public void RemoveBattleUserId(string userId, bool saveFlg = true) {
        // Save runs when saveFlg is true, even if the id was not in the list.
        if (battleUserIdList.Contains(userId)) {
            battleUserIdList.Remove(userId);
        }
        if (saveFlg) {
            Save();
        }
    }

    /// <summary>
    /// リザルト画面閲覧ユーザー
    /// </summary>
    public void AddResultViewUserId(string userId, bool saveFlg = true) {
        // COMのIDとシステムIDは除外
        if (string.IsNullOrEmpty(userId) ||
            userId.Equals("-1") ||
            userId.Equals("-2") ||
            UserData.instance.userInfo.userId.Equals(userId)) {
            return ;
        }
        
        // すでにリストに含まれているなら一旦削除
        if (resultViewUserIdList.Contains(userId)) {
            resultViewUserIdList.Remove(userId);
        }else{
            // リストが最大数ならば古いものを先頭から削除
            if(resultViewUserIdList.Count >= RESULT_VIEW_LIST_MAX) {
                resultViewUserIdList.RemoveAt(0);
            }
        }
        resultViewUserIdList.Add(userId);
        
        if (saveFlg) {
            Save();
        }
    }

    /// <summary>
    /// 対戦済みユーザーリストの取得
    /// </summary>
    public List<string> GetBattleUserIdList() {
        // Returns the internal list itself, so any change a caller makes becomes saved state at
        // the next Save.
        return this.battleUserIdList;
    }

    /// <summary>
    /// リザルト画面閲覧ユーザーリストの取得
    /// </summary>
    public List<string> GetResultViewUserIdList() {
        return this.resultViewUserIdList;
    }

    /// <summary>
    /// リザルト画面閲覧ユーザーリストのクリア
    /// </summary>
    public void ClearResultViewUserIdList() {
        // Only the result-view list is cleared, and it is saved right away.
        resultViewUserIdList.Clear ();

        Save();
    }
}
