/*
 * Caches user icon textures in memory as a persistent singleton created from a prefab in
 * Resources. GetUserIcon chooses, from the user's icon state, whether they are the local player
 * and their friend status, between a cached icon, a block or NPC icon, or null; a cache miss in
 * GetIcon queues the id in reqIconList. Update starts StartConnectGetIcon whenever the connector
 * is idle and ids are queued; it sends one request for the first id and marks the id in
 * ngReqIconList when the request fails or no icon is cached for it afterwards. Textures enter
 * through SetCache, ReflashCache drops entries unused for an hour, and only the local player's
 * icon is saved to disk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class UserIconCache : SaveBaseMonoBehaviourData
{
	private const string	SAVE_DATA_LABEL = "USER_ICON_CACHE";
	private const string	SAVE_DATA_VERSION = "1";

	/// <summary>
	/// Interval in seconds between ReflashCache runs; the age cutoff inside ReflashCache is a
	/// separate fixed one hour.
	/// </summary>
	private const float 	REFLASH_RATE = 3600;	// ひとまず1時間にしてみる

    private static UserIconCache _instance;
    /// <summary>
    /// Set on quit so the instance getter returns null instead of creating a new object during
    /// shutdown.
    /// </summary>
    private static bool isQuitting = false;

    /// <summary>
    /// These textures come from the prefab's inspector; GetIconSub and the public getters return
    /// them, and isDefaultIcon and isNpcIcon compare by reference against them.
    /// </summary>
    [SerializeField]
    private Texture2D ICON_DEFAULT = null;

    [SerializeField]
    private Texture2D ICON_BLOCK = null;

    [SerializeField]
    private Texture2D ICON_EMPTY = null;

    [SerializeField]
    private Texture2D ICON_NPC_MALE = null;

    [SerializeField]
    private Texture2D ICON_NPC_FEMALE = null;

    /// <summary>
    /// timeStamp is set when an entry is stored and again on each cache hit in GetIcon;
    /// ReflashCache keeps only entries whose timeStamp falls within the last hour.
    /// </summary>
    private class IconData
    {
        public string userId;
        public Texture2D icon;
        public int iconVer;
        public System.DateTime timeStamp;
    }
    /// <summary>
    /// Created in OnInit before Load, so OnRead can store entries into it through SetCache.
    /// </summary>
    private Dictionary<string , IconData> dicIconData;

    private ConnectObject connector = null;
    /// <summary>
    /// Ids waiting for a fetch, requested front first, one at a time.
    /// </summary>
    private List<string> reqIconList = new List<string>();
    /// <summary>
    /// Ids whose fetch failed or produced no icon; GetIcon does not queue them again until
    /// ReflashCache clears this list.
    /// </summary>
    private List<string> ngReqIconList = new List<string>();

    public static UserIconCache instance
    {
        get
        {
            // Instantiates the prefab and keeps it across scene loads; returns null once the
            // application is quitting.
            if (_instance == null && !isQuitting)
            {
                var prefabs = (GameObject)Resources.Load("Prefabs/Common/UserIconCache");

                var obj = Instantiate(prefabs) as GameObject;
                DontDestroyOnLoad( obj );
                _instance = obj.GetComponent<UserIconCache>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Schedules ReflashCache every REFLASH_RATE seconds, with the first run one interval after
        // Awake.
        this.InvokeRepeating( "ReflashCache" ,  REFLASH_RATE , REFLASH_RATE );

        // The connector is parented to this object so it persists across scenes along with the
        // cache.
        this.connector = ConnectObject.CreateObject();
        this.connector.transform.SetParent(this.transform);
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    private void Update()
    {
        // Checked every frame; a coroutine starts whenever the connector reports done and ids are
        // waiting.
        if (this.connector != null && this.connector.isDone && this.reqIconList.Count > 0)
        {
            StartCoroutine( StartConnectGetIcon() );
        }
    }

    private void ReflashCache()
    {
        // Entries last used more than an hour ago are dropped; copying the kept entries into a new
        // dictionary avoids modifying dicIconData while iterating it.
        System.DateTime reflashDate = System.DateTime.Now.AddHours( -1 );

        Dictionary<string , IconData> newDic = new Dictionary<string , IconData>();

        foreach( var pair in this.dicIconData )
        {
            if (pair.Value.timeStamp < reflashDate)
            {
                continue;
            }
            newDic [pair.Key] = this.dicIconData [pair.Key];
        }

        this.dicIconData = newDic;
        // Clearing the failure list lets those ids be requested again after their next cache miss.
        this.ngReqIconList.Clear ();
    }

    /// <summary>
    /// コネクトアイコン取得
    /// </summary>
    /// <returns>The connect get icon.</returns>
    private IEnumerator StartConnectGetIcon()
    {
        // Repeats Update's check, then requests the first queued id with the local user id and
        // icon version 0, and yields each frame until the connector reports done.
        if (this.connector != null && this.connector.isDone && this.reqIconList.Count > 0) {
            string userId = this.reqIconList [0];
            this.connector.Init (ConnectObject.ConnectType.GET_USER_INFO);
            this.connector.SetTypeFormData ("userid", UserData.instance.userInfo.userId);
            this.connector.SetTypeFormData ("iconver", 0);
            this.connector.SetTypeFormData ("targetid", userId);
            this.connector.Connect (3);

            while (!this.connector.isDone) {
                yield return null;
            }

            // The id is removed only after the request ends, so GetIcon's Contains check keeps it
            // from being queued twice while the request runs.
            this.reqIconList.Remove (userId);

            // 失敗はNGリストに乗せて２度と補足しない
            if (this.connector.errorFlg) {
                if( !this.ngReqIconList.Contains (userId)) this.ngReqIconList.Add (userId);
            } else {
                // A request that finishes without error but leaves no cached icon for the id is
                // treated like a failure.
                if( !this.dicIconData.ContainsKey (userId) && !this.ngReqIconList.Contains (userId)) this.ngReqIconList.Add (userId);
            }
        }
    }

	private Texture2D GetIcon(string userId)
	{
        // A hit refreshes timeStamp so ReflashCache keeps the entry. A miss queues the id unless
        // it is already queued or marked failed, then returns GetIconSub's fallback, which may be
        // null.
        if( this.dicIconData.ContainsKey( userId ) )
		{
            this.dicIconData[userId].timeStamp = System.DateTime.Now;
            return this.dicIconData[userId].icon;
		}
        else
        {
            if( !this.ngReqIconList.Contains( userId ) && !this.reqIconList.Contains(userId) ) this.reqIconList.Add( userId );
        }

        return GetIconSub (userId);
	}

    /// <summary>
    /// Files the not found alt icon.
    /// </summary>
    /// <returns>The not found alt icon.</returns>
    /// <param name="userId">User identifier.</param>
    private Texture2D GetIconSub(string userId)
    {
        // The id -2 gets an NPC icon chosen by the current CPU's gender; other ids get the block
        // icon only when their friend record shows a block in either direction, and null
        // otherwise.
        if ("-2".Equals(userId))
        {
            if (GameCpuManager.instance.GetCpu().genderType == GameCpuBase.GenderType.MAN)
            {
                return ICON_NPC_MALE;
            }
            else
            {
                return ICON_NPC_FEMALE;
            }
        }
        else
        {
            FriendData fdata = FriendDataManager.instance.GetFrinedData(userId);
            // フレンドでブロックならすぐに表示
            if (fdata != null && (fdata.blockState == Constants.BlockState.OWN || fdata.blockState == Constants.BlockState.OTHER))
            {
                return this.ICON_BLOCK;
            }
        }

        return null;
    }

    #region implemented abstract members of SaveBaseMonoBehaviourData

    protected override void OnInit()
    {
        this.label = UserIconCache.SAVE_DATA_LABEL;
        this.version = UserIconCache.SAVE_DATA_VERSION;

        // The dictionary must exist before Load so that reading can store into it.
        this.dicIconData = new Dictionary<string, IconData> ();
        Load();
    }

    protected override void OnSetDefault ()
    {
    }

    protected override void OnWrite(BinaryWriter w)
    {
        string userId = UserData.instance.userInfo.userId;
        // Only the local player's cached icon is written: a count of 1, then id, icon version, PNG
        // length and PNG bytes; the count is 0 when the user id is unset or not cached.
        if (!UserData.NONE_SET_USER_ID.Equals (userId) && this.dicIconData.ContainsKey (userId)) {

            int iconDataNum = 1;
            w.Write (iconDataNum);

            IconData data = this.dicIconData [userId];
            byte[] pngBytes = data.icon.EncodeToPNG ();

            w.Write (userId);
            w.Write (data.iconVer);
            w.Write (pngBytes.Length);
            w.Write (pngBytes);
        } else {
            int iconDataNum = 0;
            w.Write (iconDataNum);
        }
    }

    protected override void OnRead(BinaryReader r, string readVersion)
    {
        // Reads entries in OnWrite's order and decodes each PNG through SetCache, which stores
        // nothing when decoding fails. The stored version string is not checked.
        int iconDataNum = r.ReadInt32 ();
        for (int i = 0; i < iconDataNum; i++) {
            string userId = r.ReadString ();
            int iconVer = r.ReadInt32 ();
            int imgLength = r.ReadInt32 ();

            byte[] imgBytes = r.ReadBytes (imgLength);

            SetCache (userId, iconVer, imgBytes);
        }
    }

    #endregion

    public Texture2D GetDefaultIcon()
    {
        return this.ICON_DEFAULT;
    }

    public Texture2D GetBlockIcon()
    {
        return this.ICON_BLOCK;
    }

    /// <summary>
    /// Sets the cache.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="iconVer">Icon ver.</param>
    /// <param name="iconBytes">Icon bytes.</param>
    public void SetCache(string userId, int iconVer, byte[] iconBytes)
    {
        // Decodes first; a null texture from a failed decode makes the other overload store
        // nothing.
        SetCache (userId, iconVer, CreateTexture (iconBytes));
    }

    /// <summary>
    /// Sets the cache.
    /// </summary>
    /// <param name="userId">User identifier.</param>
    /// <param name="iconVer">Icon ver.</param>
    /// <param name="icon">Icon.</param>
    public void SetCache(string userId, int iconVer, Texture2D icon)
    {
        // Null icons are ignored, so a failed decode never replaces an icon already cached.
        if( icon != null )
        {
            IconData data = new IconData ();
            data.userId = userId;
            data.icon = icon;
            data.iconVer = iconVer;
            data.timeStamp = System.DateTime.Now;

            // Replacing the entry also resets its timeStamp to now.
            if( this.dicIconData.ContainsKey( userId ) )
            {
                this.dicIconData[userId] = data;
            }
            else
            {
                this.dicIconData.Add( userId , data );
            }

            // Only the local player's icon triggers a save; other users' icons stay in memory.
            if (userId == UserData.instance.userInfo.userId) {
                Save ();
            }
        }
    }

    /// <summary>
    /// ユーザーアイコン取得
    /// </summary>
    /// <returns>The user icon.</returns>
    /// <param name="userId">User identifier.</param>
    public Texture2D GetUserIcon(string userId)
    {
        Texture2D result = null;
        // Null or empty ids return null without queueing a fetch.
        if (string.IsNullOrEmpty (userId)) {
            if( Debug.isDebugBuild ) Debug.Log ("GetUserIcon userId null or empty");
            return result;
        }
        // The global user info selects the rule: local player, friend or pending request, or other
        // user. Without any info the icon is looked up directly.
        UserInfoData userInfo = GlobalData.instance.GetUserInfo (userId);
        // -2 goes through GetIcon, which returns a cached texture if present and otherwise queues
        // -2 and falls back to the NPC icon.
        if ("-2".Equals(userId))
        {
            result = instance.GetIcon(userId);
        }
        else if( userInfo != null )
        {
            if( Debug.isDebugBuild ) Debug.Log ("GetUserIcon iconState:" + userInfo.iconState);
            FriendData friendData = FriendDataManager.instance.GetFrinedData (userId);
            // The local player sees their own fetched icon in every checked state except NG, which
            // shows the block icon; unknown states use GetIconSub.
            if( UserData.instance.userInfo.userId.Equals( userId ) )
            {
                switch( userInfo.iconState )
                {
                case Constants.USER_ICON_STATE_OK:
                    result = instance.GetIcon(userId);
                    break;
                case Constants.USER_ICON_STATE_NG:
                    result = instance.GetBlockIcon();
                    break;
                case Constants.USER_ICON_STATE_SOME_NG:
                case Constants.USER_ICON_STATE_NONE_CHECK:
                    result = instance.GetIcon(userId);
                    break;
                default:
                    result = instance.GetIconSub(userId);
                    break;
                }
            }
            else if (friendData != null) {
                // Friends and pending requests in either direction may see icons in the OK, SOME_NG
                // and NONE_CHECK states.
                if (friendData.friendState == Constants.FriendState.OK || friendData.friendState == Constants.FriendState.REQUEST|| friendData.friendState == Constants.FriendState.REQUESTED) {
                    switch (userInfo.iconState) {
                    case Constants.USER_ICON_STATE_OK:
                    case Constants.USER_ICON_STATE_SOME_NG:
                    case Constants.USER_ICON_STATE_NONE_CHECK:
                        result = instance.GetIcon(userId);
                        break;
                    default:
                        result = instance.GetIconSub(userId);
                        break;
                    }
                } else {
                    // Other users show a fetched icon only in the OK state.
                    switch (userInfo.iconState) {
                        case Constants.USER_ICON_STATE_OK:
                        result = instance.GetIcon (userId);
                        break;
                    case Constants.USER_ICON_STATE_NG:
                    case Constants.USER_ICON_STATE_SOME_NG:
                        result = instance.GetIconSub (userId);
                        break;
                    default:
                        result = instance.GetIconSub (userId);
                        break;
                    }
                }
            } else {
                // Users without a friend record follow the same rule as non-friends: only the OK
                // state uses a fetched icon.
                switch( userInfo.iconState )
                {
                case Constants.USER_ICON_STATE_OK:
                    result = instance.GetIcon(userId);
                    break;
                case Constants.USER_ICON_STATE_NG:
                case Constants.USER_ICON_STATE_SOME_NG:
                    result = instance.GetIconSub(userId);
                    break;
                default:
                    result = instance.GetIconSub(userId);
                    break;
                }
            }
        } else {
            // Without user info the icon is looked up whatever its state.
            result = instance.GetIcon( userId );
        }

        return result;
    }

    /// <summary>
    /// iconがDefaultIconかどうか
    /// </summary>
    /// <returns><c>true</c> if this instance is default icon the specified tex; otherwise, <c>false</c>.</returns>
    /// <param name="tex">Tex.</param>
    public bool isDefaultIcon(Texture2D tex)
    {
        return ICON_DEFAULT == tex;
    }

    /// <summary>
    /// iconがNPCIconかどうか
    /// </summary>
    /// <returns><c>true</c>, if npc icon was ised, <c>false</c> otherwise.</returns>
    /// <param name="tex">Tex.</param>
    public bool isNpcIcon(Texture2D tex)
    {
        return ICON_NPC_MALE == tex || ICON_NPC_FEMALE == tex;
    }

    /// <summary>
    /// Creates a texture.
    /// </summary>
    /// <returns>The texture.</returns>
    /// <param name="iconBytes">Icon bytes.</param>
    public static Texture2D CreateTexture(byte[] iconBytes)
    {
        // 128x128 is only a starting size; LoadImage resizes the texture to the decoded image, and
        // a false return yields null.
        Texture2D result = new Texture2D( 128 , 128 , TextureFormat.ARGB32 , false );
        if (result.LoadImage (iconBytes)) {
            return result;
        }

        return null;
    }

}
