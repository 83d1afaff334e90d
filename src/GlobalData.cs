/*
 * Lazily created singleton with a private constructor that carries state across screens. It holds
 * selected modes, ranking screen parameters, server constants and shop data, cached user info, a
 * list of NG user ids and the title background. The background sprite is reloaded whenever
 * titleBgMonth is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalData {

	public Constants.RoundType gameRoundType;
	private Sprite _titleBgSp;
	/// <summary>
	/// Starts at 11, so the first read of titleBgSp raises it to 12, which the setter wraps to 0
	/// and then loads sprite name index 0.
	/// </summary>
	private int _titleBgMonth = 11;
	public int titleSelectModeIndex;
	public int titleSelectFriendModeIndex;
	public RankingDataManager.RankingCategory rankingCategory;
	public RankingDataManager.RankingType rankingType = RankingDataManager.RankingType.NOW_MONTH;
	public RankingDataManager.RankingViewType rankingViewType = RankingDataManager.RankingViewType.ALL;
	public bool rankingAddViewFlg;
	public bool rankingBackConnectFlg;
	public string targetRecordUserid = "-1";
	public bool viewAdFlg = true;
	public string forceVerUpVersion = string.Empty;

	public ServerConstantsData serverConstantsData = new ServerConstantsData();
	public Dictionary<string,ServerShopData> dicServerShopData = new Dictionary<string, ServerShopData> ();

	public Constants.GameMode gameMode = Constants.GameMode.ONLINE;

	public InRoomData inRoomData = new InRoomData();

	private static GlobalData _instance = null;
	public static GlobalData instance {
		get {
			if(_instance == null) {
				_instance = new GlobalData();
			}
			return _instance;
		}
	}

	private Dictionary<string,UserInfoData> dicUserInfo = new Dictionary<string,UserInfoData>();

	private List<string> ngUserList = new List<string>();

	private GlobalData() {
	}

	/// <summary>
	/// Looks up by product code and returns null when the code is absent.
	/// </summary>
	public ServerShopData GetServerShopData (string productCode) {
		if (dicServerShopData.ContainsKey (productCode)) {
			return dicServerShopData [productCode];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Linear scan over all shop entries that returns the first whose articleId matches, or null.
	/// </summary>
	public ServerShopData GetServerShopData (int articleId) {
		foreach (ServerShopData sd in dicServerShopData.Values) {
			if (sd.articleId == articleId) {
				return sd;
			}
		}
		return null;
	}
		
	public UserInfoData GetUserInfo(string userId) {
		// The local user's own info takes precedence over the cache, and
		// UserData.instance.userInfo must not be null here.
		if (UserData.instance.userInfo.userId == userId) {
			return UserData.instance.userInfo;
		} else {
			if (dicUserInfo.ContainsKey (userId)) {
				return dicUserInfo [userId];
			} else {
				return null;
			}
		}
	}

	public List<UserInfoData> GetUserInfoList() {
		// Returns a new list, so callers can add or remove entries without touching the cache; the
		// UserInfoData objects themselves are shared.
		return new List<UserInfoData> (dicUserInfo.Values);
	}

	/// <summary>
	/// Replaces any entry with the same userId, so the cache holds one entry per user; userInfo
	/// must not be null.
	/// </summary>
	public void SetUserInfo(UserInfoData userInfo) {
		if (dicUserInfo.ContainsKey (userInfo.userId)) {
			dicUserInfo [userInfo.userId] = userInfo;
		} else {
			dicUserInfo.Add (userInfo.userId, userInfo);
		}
	}

	public void ClearUserInfo() {
		dicUserInfo.Clear ();
	}

	public void AddNgUser(string userId) {
		// The list is kept free of duplicates, so a single Remove fully unmarks a user.
		if (!ngUserList.Contains (userId)) {
			ngUserList.Add (userId);
		}
	}

	public void RemoveNgUser(string userId) {
		if (ngUserList.Contains (userId)) {
			ngUserList.Remove (userId);
		}
	}

	public bool isNgUser(string userId) {		
		return ngUserList.Contains (userId);
	}

	public void ClearNgUser() {
		ngUserList.Clear ();
	}

	public Sprite titleBgSp {
		get {
			// A getter with a side effect: each read while the sprite is still null moves to the
			// next month and reloads.
			if (_titleBgSp == null) {
				titleBgMonth++;
			}
			return _titleBgSp;
		}
	}

	public int titleBgMonth {
		get {
			return _titleBgMonth;
		}
		set {
			// Negative values clamp to 0, and values of 12 or more wrap, for example 12 to 0 and
			// 25 to 1. The sprite is reloaded on every set, even for the same month.
			if (value < 0) {
				_titleBgMonth = 0;
			} else if (value >= 12) {
				_titleBgMonth = value % 12;
			} else {
				_titleBgMonth = value;
			}
			_titleBgSp = Resources.Load<Sprite> ("Sprites/Common/" + Constants.BG_SPRITE_NAMES [_titleBgMonth]);
		}
	}

	/// <summary>
	/// rankingConnectFlg is stored in rankingBackConnectFlg; ClearBackRankingParam restores the
	/// same five fields to their initializer defaults, with category NONE.
	/// </summary>
	public void SetBackRankingParam(RankingDataManager.RankingCategory rankingCategory,
		RankingDataManager.RankingType rankingType, RankingDataManager.RankingViewType rankingViewType, bool rankingAddViewFlg, bool rankingConnectFlg) {
		this.rankingCategory = rankingCategory;
		this.rankingType = rankingType;
		this.rankingViewType = rankingViewType;
		this.rankingAddViewFlg = rankingAddViewFlg;
		this.rankingBackConnectFlg = rankingConnectFlg;
	}

	public void ClearBackRankingParam() {
		this.rankingCategory = RankingDataManager.RankingCategory.NONE;
		this.rankingType = RankingDataManager.RankingType.NOW_MONTH;
		this.rankingViewType = RankingDataManager.RankingViewType.ALL;
		this.rankingAddViewFlg = false;
		this.rankingBackConnectFlg = false;
	}
}
