/*
 * Keeps the local player's profile and a small set of saved settings as a lazily created singleton
 * whose constructor calls Load. The OnInit, OnSetDefault, OnWrite and OnRead overrides plug into
 * the SaveBaseData save cycle: they set the label and version, reset to defaults, and write or
 * read a binary record of the user id, icon fields and each dicSaveParam entry.
 * ReadResponceUserData parses the user block of a server response into userInfo and hasMonNum, and
 * saves when the id or icon fields changed. Settings are read and written by SaveType through
 * GetSaveParam and SetSaveParam, and the stamp list is kept most recent first with at most four
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// ユーザーデータ.
/// </summary>
public class UserData : SaveBaseData
{
	private const string	SAVE_DATA_LABEL = "USER_DATA";
	/// <summary>
	/// Compared with the stored version in OnRead; a mismatch discards the stored record and falls
	/// back to defaults.
	/// </summary>
	private const string	SAVE_DATA_VERSION = "1";

    /// <summary>
    /// Sentinel user id; UserIconCache.OnWrite stores no icon while the current user id equals it.
    /// </summary>
    public const string NONE_SET_USER_ID = "-1";

    private static UserData _instance = null;
    /// <summary>
    /// The first access builds the instance, and its constructor runs Load before the instance is
    /// returned.
    /// </summary>
    public static UserData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserData();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The integer values are written to the save file as keys and cast back in OnRead, so
    /// renumbering an existing member would map older saves to the wrong setting.
    /// </summary>
    public enum SaveType{
        NG_VIEW_FLG = 0 ,
        STAMP_LIST = 1 ,
    }

    public string inheritCode = string.Empty;

    public UserInfoData userInfo { get; private set; }
    /// <summary>
    /// Filled only from the server response in ReadResponceUserData; it is not part of the saved
    /// record.
    /// </summary>
    public int hasMonNum{ get; private set; }

    /// <summary>
    /// Each value is boxed per key: a bool for NG_VIEW_FLG and a List&lt;StampData.StampType&gt;
    /// for STAMP_LIST. OnWrite casts by key, so a value of another type under a key makes the next
    /// save throw.
    /// </summary>
    public Dictionary<SaveType,object> dicSaveParam = new Dictionary<SaveType, object>();

    /// <summary>
    /// Created in OnInit and not written by OnWrite, so it starts empty on every launch.
    /// </summary>
    public UserTicketData userTicketData{ get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserData"/> class.
    /// </summary>
    private UserData()
    {
        Load();
    }

    /// <summary>
    /// Caps the stamp list.
    /// </summary>
    /// <returns>The stamp list.</returns>
    /// <param name="stampList">Stamp list.</param>
    private List<StampData.StampType> CapStampList(List<StampData.StampType> stampList)
    {
        // Keeps the first four entries; because SetStampList inserts new stamps at index 0, these
        // are the four most recent. GetRange returns a new list, which is why SetStampList stores
        // the result back into the dictionary.
        if (stampList.Count > 4) {
            stampList = stampList.GetRange(0, 4);
        }
        return stampList;
    }

    #region implemented abstract members of SaveBaseData

    /// <summary>
    /// Sets the save label and version, fills the defaults, then creates a ticket data object that
    /// is not part of the saved record.
    /// </summary>
    protected override void OnInit()
    {
        this.label = UserData.SAVE_DATA_LABEL;
        this.version = UserData.SAVE_DATA_VERSION;

        OnSetDefault ();

        this.userTicketData = new UserTicketData();

    }

    protected override void OnSetDefault()
    {
        // Resets to a new UserInfoData and exactly two settings: the NG view flag off, and a copy
        // of the default stamp set so later edits to the list leave Constants.DEFAULT_STAMP_SET
        // unchanged.
        this.userInfo = new UserInfoData();
        this.dicSaveParam.Clear();

        this.dicSaveParam.Add(SaveType.NG_VIEW_FLG,false);
        this.dicSaveParam.Add(SaveType.STAMP_LIST,new List<StampData.StampType>(Constants.DEFAULT_STAMP_SET));
    }

    protected override void OnWrite(BinaryWriter w)
    {
        // Record layout: user id string, icon state int, icon version int, entry count, then for
        // each entry its key as int followed by a bool for NG_VIEW_FLG or a count and that many
        // ints for STAMP_LIST. OnRead must consume the fields in exactly this order.
        w.Write (this.userInfo.userId);
        w.Write (this.userInfo.iconState);
        w.Write (this.userInfo.iconVer);

        // パラメーター保存数
        w.Write (this.dicSaveParam.Count);

        foreach (var pair in this.dicSaveParam) {
            w.Write ((int)pair.Key);
            switch (pair.Key) {
            case SaveType.NG_VIEW_FLG:
                w.Write ((bool)pair.Value);
                break;
            case SaveType.STAMP_LIST:
                List<StampData.StampType> stampList = (List<StampData.StampType>)pair.Value;
                w.Write (stampList.Count);
                foreach (var st in stampList) {
                    w.Write ((int)st);
                }
                break;
            }
        }
    }

    protected override void OnRead(BinaryReader r, string readVersion)
    {
        // A stored version other than SAVE_DATA_VERSION restores defaults and stops without
        // reading any further bytes.
        if (!readVersion.Equals (version)) {
            OnSetDefault ();
            return;
        }

        string userId = r.ReadString ();
        int iconState = r.ReadInt32 ();
        int iconVer = r.ReadInt32 ();
        this.userInfo = new UserInfoData (userId, iconState, iconVer);

        // パラメーター読込
        int prmCnt = r.ReadInt32 ();
        // Clearing first matters because Dictionary.Add throws on a duplicate key and the defaults
        // may already be present; a record listing the same key twice would still throw here.
        this.dicSaveParam.Clear ();
        for (int i = 0; i < prmCnt; i++) {
            SaveType saveType = (SaveType)r.ReadInt32 ();
            object val = null;
            switch (saveType) {
            case SaveType.NG_VIEW_FLG:
                val = r.ReadBoolean ();
                break;
            case SaveType.STAMP_LIST:
                    List<StampData.StampType> stampList = new List<StampData.StampType>();
                    int stampListCnt = r.ReadInt32();
                    for( int j = 0; j < stampListCnt; j++ )
                    {
                        stampList.Add ((StampData.StampType)r.ReadInt32());
                    }
                    val = stampList;
                break;
            // Keys outside the two known values are not added to the dictionary.
            default:
                continue;
            }
            this.dicSaveParam.Add (saveType, val);
        }
    }

    #endregion

    /// <summary>
    /// ユーザー情報読込.
    /// </summary>
    /// <param name="responseData"></param>
    /// <param name="size"></param>
    /// <param name="readSize"></param>
    /// <param name="readIndex"></param>
    public void ReadResponceUserData (List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        // Parses the user block: a size int, then, while the consumed bytes stay below that size,
        // the user id (read as an int and stored as its decimal string), name, friend code and
        // hasMonNum, followed by the icon part through UserInfoData.ReadResponceIcon. readIndex
        // moves through responseData and readSize accumulates the bytes consumed for the caller.
        System.Text.StringBuilder sb = null;
        if( Debug.isDebugBuild )
        {
            sb = new System.Text.StringBuilder();
            sb.AppendLine( "=== UserData ReadResponceUserData ===" );
        }

        int prevReadIndex = 0;
        string prevUserId = this.userInfo.userId;
        int prevIconState = this.userInfo.iconState;
        int prevIconVer = this.userInfo.iconVer;

        //基本情報部サイズ
        int baseSize = 0;
        int baseReadSize = 0;
        // baseReadSize is still zero here, so the block size is read only when the caller's size
        // is positive.
        if (baseReadSize < size) {
            prevReadIndex = readIndex;
            baseSize = Util.ReadByteToInt (responseData, ref readIndex);
            readSize += (readIndex - prevReadIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "baseSize:" + baseSize + " readSize:" + ( readIndex - prevReadIndex ) );
        }

        // The fields are parsed only when the declared block size is below the overall size;
        // otherwise only the trailing ReadExtraSize step runs.
        if (baseSize < size) {
            //ユーザID
            if (baseReadSize < baseSize) {
                prevReadIndex = readIndex;
                string userId = Util.ReadByteToInt (responseData, ref readIndex).ToString ();
                baseReadSize += (readIndex - prevReadIndex);

                if( Debug.isDebugBuild ) sb.AppendLine( "userId:" + userId + " readSize:" + ( readIndex - prevReadIndex ) );

                // A new object takes the new id but keeps the previous icon state and version; the
                // name and friend code below are set on this new object.
                this.userInfo = new UserInfoData (userId, prevIconState, prevIconVer);
            }
            //ユーザー名
            if (baseReadSize < baseSize) {
                prevReadIndex = readIndex;
                this.userInfo.userName = Util.ReadByteToString (responseData, ref readIndex);
                baseReadSize += (readIndex - prevReadIndex);

                if( Debug.isDebugBuild ) sb.AppendLine( "userName:" + this.userInfo.userName + " readSize:" + ( readIndex - prevReadIndex ) );
            }
            //フレンドコード
            if (baseReadSize < baseSize) {
                prevReadIndex = readIndex;
                this.userInfo.friendCode = Util.ReadByteToString (responseData, ref readIndex);
                baseReadSize += (readIndex - prevReadIndex);

                if( Debug.isDebugBuild ) sb.AppendLine( "friendCode:" + this.userInfo.friendCode + " readSize:" + ( readIndex - prevReadIndex ) );
            }
            //花札所持数
            if (baseReadSize < baseSize) {
                prevReadIndex = readIndex;
                this.hasMonNum = Util.ReadByteToInt (responseData, ref readIndex);
                baseReadSize += (readIndex - prevReadIndex);

                if( Debug.isDebugBuild ) sb.AppendLine( "hasMonNum:" + this.hasMonNum + " readSize:" + ( readIndex - prevReadIndex ) );
            } else {
                if( Debug.isDebugBuild ) sb.AppendLine( "hasMonNum none read" );
            }

            // Adds the bytes of the fields; the bytes of the size int were already counted above.
            readSize = readSize + baseReadSize;

            prevReadIndex = readIndex;
            // Receives the ref counters directly, so it updates readSize itself.
            this.userInfo.ReadResponceIcon (responseData, size, ref readSize, ref readIndex);

            if( Debug.isDebugBuild ) sb.AppendLine( "icon readSize:" + ( readIndex - prevReadIndex ) );
        } else {
            if( Debug.isDebugBuild ) sb.AppendLine( "baseSize error:" + baseSize + " size:" + size );
        }

        prevReadIndex = readIndex;
        if( Debug.isDebugBuild ) sb.AppendLine( "baseData size:" + baseSize + " readSize:" + baseReadSize );
        // Whatever ReadExtraSize advances readIndex by is also added to readSize, keeping both
        // counters in step.
        ConnectObject.ReadExtraSize (baseSize, baseReadSize, ref readIndex);
        readSize = readSize + (readIndex - prevReadIndex);

        // A change in id, icon state or icon version triggers a save; an unchanged profile leaves
        // the file untouched.
        if (!prevUserId.Equals (this.userInfo.userId)
           || prevIconState != this.userInfo.iconState
            || prevIconVer != this.userInfo.iconVer) {
            if( Debug.isDebugBuild ) DebugProgressInfo.instance.AppendLine( "[Change UserId] prevUserId:" + prevUserId
                + " newUserId:" + this.userInfo.userId
                + " prevIconState:" + prevIconState
                + " newIconState:" + this.userInfo.iconState
                + " prevIconVer:" + prevIconVer
                + " newIconVer:" + this.userInfo.iconVer
                , true
            );

            // NG画像設定状態なら強制的にNGビューのアドバイス画面通過扱いとする（ゲームを一度でもプレイすれば通過扱い）
            if( this.userInfo.iconState == Constants.USER_ICON_STATE_NG )
            {
                // Passes false so only the single Save below writes the file.
                SetSaveParam( UserData.SaveType.NG_VIEW_FLG , true , false );
            }

            // 保存
            Save();
        }
    }

    /// <summary>
    /// 保存用パラメーター取得
    /// </summary>
    /// <returns>The save param.</returns>
    public object GetSaveParam(SaveType type)
    {
        // Returns the boxed value or null when the key is absent; callers cast it according to the
        // key.
        if (this.dicSaveParam.ContainsKey (type)) {
            return this.dicSaveParam [type];
        }
        return null;
    }

    /// <summary>
    /// 保存用パラメーター設定
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="val">Value.</param>
    public void SetSaveParam(SaveType type,object val,bool widthSaveFlg = true)
    {
        // Adds or overwrites the entry; with widthSaveFlg true, the default, the whole record is
        // saved at once.
        if (this.dicSaveParam.ContainsKey (type)) {
            this.dicSaveParam [type] = val;
        } else {
            this.dicSaveParam.Add (type, val);
        }

        if( widthSaveFlg ) Save ();
    }

    /// <summary>
    /// スタンプ一覧取得
    /// </summary>
    /// <returns>The stamp list.</returns>
    public List<StampData.StampType> GetStampList()
    {
        List<StampData.StampType> result = null;

        // Restores the default stamp set when the key is missing, so the result is never null. The
        // stored list itself is returned, so edits made to it are written on the next Save.
        if (!this.dicSaveParam.ContainsKey (SaveType.STAMP_LIST)) {
            this.dicSaveParam.Add (SaveType.STAMP_LIST, new List<StampData.StampType>(Constants.DEFAULT_STAMP_SET));
        }
        result = (List<StampData.StampType>)this.dicSaveParam [SaveType.STAMP_LIST];

        return result;
    }

    /// <summary>
    /// スタンプ一覧設定.
    /// </summary>
    /// <param name="stampType">Stamp type.</param>
    public void SetStampList(StampData.StampType stampType,bool widthSaveFlg = true)
    {
        // A stamp already present keeps its position; a new one goes to the front and the list is
        // trimmed to four. Example: [A,B,C,D] with B stays [A,B,C,D]; with E it becomes
        // [E,A,B,C,D] and then [E,A,B,C].
        List<StampData.StampType> stampList = GetStampList ();

        if (!stampList.Contains (stampType)) {
            stampList.Insert (0, stampType);
        }
        stampList = CapStampList (stampList);

        this.dicSaveParam [SaveType.STAMP_LIST] = stampList;

        if( widthSaveFlg ) Save ();
    }
}
