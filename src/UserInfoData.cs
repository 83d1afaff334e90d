/*
 * Holds one user's profile, icon state and win records, and fills them from a binary server
 * response. Each ReadResponce method reads a field only while readSize is below size. It advances
 * readIndex through the shared byte list and adds the consumed byte count to readSize, so missing
 * trailing fields leave earlier values untouched. ReadResponce reads the profile and passes the
 * icon block to ReadResponceIcon and each chain-win record to ReadResponceChainWinRecordData.
 * GetUserInfo resolves an id to the local user, a new CPU entry or GlobalData's entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

// 
// ユーザー情報
// 
public class UserInfoData {
    // 画像を取得し直す対象の画像状態 (Constants.USER_ICON_STATE_*)
    public enum IconState {
        /// <summary>
        /// Members take their values from the Constants icon-state codes, so they compare directly
        /// with the int iconState.
        /// </summary>
        REQUIRED_DATA_READJUEST  = Constants.USER_ICON_STATE_OK,          // 誰でも表示できる
        REQUIRED_NEWDATA_LOADING = Constants.USER_ICON_STATE_NONE_CHECK,  // 未チェック(フレンドのみ)
        REQUIRED_FRIEND          = Constants.USER_ICON_STATE_SOME_NG,     // 一部NG(フレンドのみ)
    }

    // 画像場合の初期バージョン
    public const int ICON_VER_INIT = 0;

    public UserInfoData() {
        Init();
    }

    /// <summary>
    /// Init runs first so every other field gets its default before the id and icon values are set.
    /// </summary>
    public UserInfoData(string userId, int iconState=Constants.USER_ICON_STATE_NONE_CHECK, int iconVer=ICON_VER_INIT) {
        Init();

        this.userId = userId;
        this.iconState = iconState;
        this.iconVer = iconVer;
    }

    // ユーザID
    public string userId { get; private set; }
    // ユーザ名称
    public string userName { get; set; }
    // フレンド状態
    public int friendState { get; private set; }
    // ブロック状態
    public int blockState { get; private set; }
    // フレンドコード
    public string friendCode { get; set; }
    // 画像フラグ
    public bool iconFlg { get; set; }
    // 画像状態
    public int iconState { get; set; }
    // 画像バージョン
    public int iconVer { get; set; }
    // ユーザーの成績
    public Dictionary<int, UserRecordBaseData> dicUserRecordData { get; private set; }
    // ユーザーの成績取得したかフラグ
    public bool getRecordDataFlg { get; private set; }
    // 連勝数
    public Dictionary<int, UserRecordChainWinData> dicUserRecordChainWinData { get; private set; }

    // 初期化
    public void Init() {
        // The id "-1" marks an unidentified user; ReadResponceIcon will not cache an icon or
        // change iconVer while userId still holds it.
        userId                   = "-1";
        userName                 = Constants.DEFAULT_USER_NAME;
        friendState              = 0;
        blockState               = 0;
        friendCode               = string.Empty;
        iconFlg                  = false;
        iconState                = Constants.USER_ICON_STATE_NONE_CHECK;
        iconVer                  = ICON_VER_INIT;
        dicUserRecordData        = new Dictionary<int, UserRecordBaseData>();
        getRecordDataFlg         = false;
        dicUserRecordChainWinData = new Dictionary<int, UserRecordChainWinData>();
    }

    // ユーザー情報取得
    public static UserInfoData GetUserInfo( string userId ) {
        // The local user's own object is returned by reference, so changes made through the result
        // affect UserData.instance.userInfo.
        if ( UserData.instance.userInfo.userId.Equals( userId ) ) {
            return UserData.instance.userInfo;
        }else{
            // CPUの場合:
            if ( "-2".Equals( userId ) ) {
                // The CPU id "-2" gets a new object on every call, named after the current CPU and
                // with default icon values.
                GameCpuBase gameCpu = GameCpuManager.instance.GetCpu();

                UserInfoData connectUserInfo = new UserInfoData( "-2", Constants.USER_ICON_STATE_NONE_CHECK, UserInfoData.ICON_VER_INIT );
                connectUserInfo.userName = gameCpu.name;

                return connectUserInfo;
            }
            return GlobalData.instance.GetUserInfo( userId );
        }
    }

    // 勝連数取得
    public int GetChainWinNum( Constants.GameMode gameMode, Constants.RoundType roundType ) {
        int chainWinNum = 0;
        // The mode and round type map to the key under which ReadResponceChainWinRecordData stored
        // the record; when there is no entry for that key the result is 0.
        int gameType = Constants.CONNECT_SEND_ROUND_TYPE[gameMode][roundType];

        if ( dicUserRecordChainWinData.ContainsKey( gameType ) ) {
            chainWinNum = dicUserRecordChainWinData[gameType].chainWinNum;
        }

        return chainWinNum;
    }

    //
    // 通信処理
    //
    // 受信処理
    public void ReadResponce( List<byte> responseData, int size, ref int readSize, ref int readIndex ) {
        // The StringBuilder exists only in debug builds, and every append is guarded by the same
        // check.
        StringBuilder _sb = null;
        if ( Debug.isDebugBuild ) {
            _sb = new StringBuilder();
            _sb.AppendLine("=== UserInfoData ReadResponce ===");
        }

        // Fields come in a fixed order: userId as an int, a name string, a friend state byte, a
        // block state byte, a friend code string, the icon block, a record count byte, then the
        // records. Each step runs only while readSize < size.
        int tmpReadIndex = 0;

        // ユーザId
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            // The numeric id is stored as its decimal string.
            userId = Util.ReadByteToInt(responseData, ref readIndex ).ToString();
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("userId:" + userId + " readSize:" + (readIndex - tmpReadIndex));
            }

            // Copies icon state and version from the entry already known for this id, so they are
            // kept when the response's icon flag is zero.
            UserInfoData userInfo = UserInfoData.GetUserInfo( userId );
            if ( userInfo != null ) {
                iconState = userInfo.iconState;
                iconVer = userInfo.iconVer;
            }
        }

        // ユーザ名称
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            userName = Util.ReadByteToString(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("userName:" + userName + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // フレンド状態
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            // Friend and block states are single bytes widened to int.
            friendState = Util.ReadByteToByte(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("friendState:" + friendState + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // 非表示設定
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            blockState = Util.ReadByteToByte(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("blockState:" + blockState + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // フレンドコード
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            friendCode = Util.ReadByteToString(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("friendCode:" + friendCode + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // アイコン
        ReadResponceIcon(responseData, size, ref readSize, ref readIndex);

        // 成績数
        int recordNum = 0;
        // recordNum stays 0 if the data ends here, which leaves the record loop with nothing to
        // do.
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            recordNum = Util.ReadByteToByte(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("chainWinNum:" + recordNum + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // 成績
        if ( readSize < size ) {
            int tmpSize = 0;
            int tmpRecordSize = 0;
            // Each record is a size byte followed by chain-win data. The record parser is bounded
            // by tmpSize and reports the bytes it consumed in tmpRecordSize, which is then added
            // to readSize.
            for ( int i = 0; i < recordNum; i ++ ) {
                // サイズ
                tmpSize = 0;
                tmpRecordSize = 0;
                if ( readSize < size ) {
                    tmpReadIndex = readIndex;
                    tmpSize = Util.ReadByteToByte(responseData, ref readIndex );
                    readSize += (readIndex - tmpReadIndex);
                    if ( Debug.isDebugBuild ) {
                        _sb.AppendLine("chainSize:" + tmpSize + " readSize:" + (readIndex - tmpReadIndex));
                    }
                }
                // 各データ
                if ( readSize < size ) {
                    ReadResponceChainWinRecordData(responseData, tmpSize, ref tmpRecordSize, ref readIndex );
                    if ( Debug.isDebugBuild ) {
                        _sb.AppendLine("RecordChainWin readSize:" + tmpRecordSize);
                    }
                }

                if ( Debug.isDebugBuild ) {
                    _sb.AppendLine("Parse RecordChainWin size:" + tmpSize + " readSize:" + tmpRecordSize);
                }
                // ReadExtraSize receives the declared and consumed sizes and may move readIndex.
                // For a declared size of 10 with 8 bytes consumed, readSize still grows by the 8
                // held in tmpRecordSize.
                ConnectObject.ReadExtraSize( tmpSize, tmpRecordSize, ref readIndex );
                readSize += tmpRecordSize;
            }
        }
    }

    public void ReadResponceIcon( List<byte> responseData, int size, ref int readSize, ref int readIndex ) {
        StringBuilder _sb = null;
        if ( Debug.isDebugBuild ) {
            _sb = new StringBuilder();
            _sb.AppendLine("=== UserInfoData ReadResponceIcon ===");
        }

        // The icon block is a flag byte and, when that byte is non-zero, an icon state byte, a
        // version byte, an int length and that many image bytes.
        int tmpReadIndex = 0;
        // 画像フラグ
        bool tmpIconFlg = false;
        if ( readSize < size ) {
            int tmpIconSize = 0;
            int tmpIconVer = -1;
            byte[] iconData = null;

            tmpReadIndex = readIndex;
            // Any non-zero byte counts as true.
            tmpIconFlg = Util.ReadByteToByte(responseData, ref readIndex ) > 0 ? true : false;
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("tmpIconFlg:" + tmpIconFlg + " readSize:" + (readIndex - tmpReadIndex));
            }

            // A missing part clears tmpIconFlg, but an iconState that was already read stays
            // written.
            if ( tmpIconFlg ) {
                // 画像状態
                if ( readSize < size ) {
                    tmpReadIndex = readIndex;
                    iconState = Util.ReadByteToByte(responseData, ref readIndex );
                    readSize += (readIndex - tmpReadIndex);
                    if ( Debug.isDebugBuild ) {
                        _sb.AppendLine("iconState:" + iconState + " readSize:" + (readIndex - tmpReadIndex));
                    }
                }else{
                    tmpIconFlg = false;
                }
                // 画像バージョン
                if ( readSize < size ) {
                    tmpReadIndex = readIndex;
                    tmpIconVer = Util.ReadByteToByte(responseData, ref readIndex );
                    readSize += (readIndex - tmpReadIndex);
                    if ( Debug.isDebugBuild ) {
                        _sb.AppendLine("tmpIconVer:" + tmpIconVer + " readSize:" + (readIndex - tmpReadIndex));
                    }
                }else{
                    tmpIconFlg = false;
                }

                // 画像データ
                if ( readSize < size ) {
                    tmpReadIndex = readIndex;
                    // The image length is read as an int, unlike the single-byte state and
                    // version.
                    tmpIconSize = Util.ReadByteToInt(responseData, ref readIndex);
                    readSize += (readIndex - tmpReadIndex);
                    if ( Debug.isDebugBuild ) {
                        _sb.AppendLine("tmpIconSize:" + tmpIconSize + " readSize:" + (readIndex - tmpReadIndex));
                    }
                }else{
                    tmpIconFlg = false;
                }

                // 画像
                if ( readSize < size && tmpIconSize > 0 ) {
                    tmpReadIndex = readIndex;
                    iconData = Util.ReadByteToBytes( responseData, tmpIconSize, ref readIndex );
                    int iconDataReadSize = readIndex - tmpReadIndex;
                    readSize += iconDataReadSize;
                    if ( Debug.isDebugBuild ) {
                        _sb.AppendLine("iconData: readSize:" + iconDataReadSize);
                    }

                    tmpReadIndex = readIndex;
                    // The bytes that ReadExtraSize moves readIndex over are added to readSize too.
                    ConnectObject.ReadExtraSize( tmpIconSize, iconDataReadSize, ref readIndex );
                    readSize += (readIndex - tmpReadIndex);
                }else{
                    // Also reached when the length is zero, so an icon with no image bytes never
                    // sets iconFlg or updates the cache.
                    tmpIconFlg = false;
                }

                // Version and cache change only when every part arrived. For example, flag 1,
                // version 3 and length 200 with all 200 bytes read caches those bytes under
                // version 3 for this userId.
                if ( tmpIconFlg && tmpIconSize > 0 && tmpIconVer > -1 && iconData != null ) {
                    if ( userId != "-1" ) {
                        iconVer = tmpIconVer;
                        UserIconCache.instance.SetCache( userId, iconVer, iconData );
                    }
                }
            }

            // iconFlg is only ever set to true here and never cleared, so a later response without
            // an icon leaves an earlier true in place.
            if ( tmpIconFlg ) {
                iconFlg = true;
            }
        }

        if ( Debug.isDebugBuild ) {
            _sb.AppendLine( "size:" + size + " readSize:" + readSize );
            Debug.Log( _sb.ToString() );
        }
    }

    /// <summary>
    /// getRecordDataFlg is set before any reading, so it is true even when no record bytes remain.
    /// </summary>
    public void ReadResponceRecordData( List<byte> responseData, int size, ref int readSize, ref int readIndex ) {
        StringBuilder _sb = null;
        if ( Debug.isDebugBuild ) {
            _sb = new StringBuilder();
            _sb.AppendLine("=== UserInfoData ReadResponceRecordData ===");
        }

        // 成績を見たらtrue
        getRecordDataFlg = true;

        int tmpReadIndex = 0;

        int type = 0;
        if ( readSize < size ) {
            tmpReadIndex = readIndex;
            type = Util.ReadByteToByte(responseData, ref readIndex );
            readSize += (readIndex - tmpReadIndex);
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("type:" + type + " readSize:" + (readIndex - tmpReadIndex));
            }
        }

        // 各データ
        if ( readSize < size ) {
            // GetDataClass picks the record object for this type, and that object reads with the
            // same size limit and the shared readSize and readIndex.
            UserRecordBaseData recordData = UserRecordBaseData.GetDataClass( type );
            tmpReadIndex = readIndex;
            recordData.ReadResponceData(responseData, size, ref readSize, ref readIndex );
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("recordData readSize:" + (readIndex - tmpReadIndex));
            }

            // A record for a type that is already present replaces the old one.
            if ( dicUserRecordData.ContainsKey( type ) ) {
                dicUserRecordData[type] = recordData;
            }else{
                dicUserRecordData.Add( type, recordData );
            }
        }
    }

    public void ReadResponceChainWinRecordData( List<byte> responseData, int size, ref int readSize, ref int readIndex ) {
        StringBuilder _sb = null;
        if ( Debug.isDebugBuild ) {
            _sb = new StringBuilder();
            _sb.AppendLine("=== UserInfoData ReadResponceChainWinRecordData ===");
        }

        int tmpReadIndex = 0;

        // 各データ
        if ( readSize < size ) {
            UserRecordChainWinData recordData = new UserRecordChainWinData();
            tmpReadIndex = readIndex;
            recordData.ReadResponceData(responseData, size, ref readSize, ref readIndex );
            // readSize is replaced, not added to, with the bytes this record consumed, so
            // ReadResponce passes 0 and gets back the record's length in tmpRecordSize.
            readSize = readIndex - tmpReadIndex;
            if ( Debug.isDebugBuild ) {
                _sb.AppendLine("chainWinData readSize:" + (readIndex - tmpReadIndex));
            }

            // Records are keyed by their own gameType, the key that GetChainWinNum looks up, and a
            // duplicate replaces the earlier record.
            if ( dicUserRecordChainWinData.ContainsKey( recordData.gameType ) ) {
                dicUserRecordChainWinData[recordData.gameType] = recordData;
            }else{
                dicUserRecordChainWinData.Add( recordData.gameType, recordData );
            }
        }
    }
}
