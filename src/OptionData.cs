/*
 * Persistent user settings singleton built on SaveBaseData. Each setting is a boxed value (bool,
 * int, enum or string) in a dictionary keyed by OptionType. OnWrite and OnRead store an entry
 * count followed by key and value pairs. A version mismatch on read restores the defaults, and
 * SetOptionParam saves after every change.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class OptionData : SaveBaseData {

	public enum OptionType {
		NONE,
		SOUND,
		BGM,
		BGM_VOLUME,
		SE,
		SE_VOLUME,
		VIBRATION,
		CARD_OPEN_FLG,
		VIEW_STAMP_FLG,
		ONLINE_LOBBY_TAB,
		FRIEND_LOBBY_TAB,
		PASSWORD,
		SELECT_ROUND_IN_ROOM_FLG
	}

	/// <summary>
	/// Saved data whose version string differs from this one is discarded in favour of the
	/// defaults.
	/// </summary>
	private const string SAVE_DATA_LABEL = "OPTION_DATA";
	private const string SAVE_DATA_VERSION = "1";

	/// <summary>
	/// Default volumes are Count-1, that is index 4, the last entry "5". Keys absent from a loaded
	/// file keep these values.
	/// </summary>
	private Dictionary<OptionType, object> dicOptionParam = new Dictionary<OptionType, object>() {
		{OptionType.SOUND,true},
		{OptionType.BGM,true},
		{OptionType.BGM_VOLUME,SOUND_VOLUME_SELECT_LIST.Count-1},
		{OptionType.SE,true},
		{OptionType.SE_VOLUME,SOUND_VOLUME_SELECT_LIST.Count-1},
		{OptionType.VIBRATION,true},
		{OptionType.CARD_OPEN_FLG,true},
		{OptionType.VIEW_STAMP_FLG,true},
		{OptionType.ONLINE_LOBBY_TAB,LobbyTabViewer.TabType.ALL},
		{OptionType.FRIEND_LOBBY_TAB,FriendLobbyTabViewer.TabType.ALL},
		{OptionType.PASSWORD,string.Empty},
		{OptionType.SELECT_ROUND_IN_ROOM_FLG,true}
	};


	/// <summary>
	/// Volumes are stored as indexes 0 to 4 into this list, not as the strings themselves.
	/// </summary>
	public static readonly List<string> SOUND_VOLUME_SELECT_LIST = 
		new List<string>() { "1","2","3","4","5"};

	private static OptionData _instance = null;

	public static OptionData instance {
		get {
			if (_instance == null) {
				_instance = new OptionData ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Field initializers run before the base constructor, so dicOptionParam is already filled
	/// whenever an override is invoked. Load follows the base constructor.
	/// </summary>
	private OptionData():base() {
		Load ();
	}

	protected override void OnInit () {
		this.label = SAVE_DATA_LABEL;
		version = SAVE_DATA_VERSION;
		OnSetDefault ();
	}

	/// <summary>
	/// Repeats the field initializer values, so the two lists must be kept in sync when a setting
	/// is added or changed.
	/// </summary>
	protected override void OnSetDefault () {
		dicOptionParam [OptionType.SOUND] = true;
		dicOptionParam [OptionType.BGM] = true;
		dicOptionParam [OptionType.BGM_VOLUME] = SOUND_VOLUME_SELECT_LIST.Count-1;
		dicOptionParam [OptionType.SE] = true;
		dicOptionParam [OptionType.SE_VOLUME] = SOUND_VOLUME_SELECT_LIST.Count-1;
		dicOptionParam [OptionType.VIBRATION] = true;
		dicOptionParam [OptionType.CARD_OPEN_FLG] = true;
		dicOptionParam [OptionType.VIEW_STAMP_FLG] = true;
		dicOptionParam [OptionType.ONLINE_LOBBY_TAB] = LobbyTabViewer.TabType.ALL;
		dicOptionParam [OptionType.FRIEND_LOBBY_TAB] = FriendLobbyTabViewer.TabType.ALL;
		dicOptionParam [OptionType.PASSWORD] = string.Empty;
		dicOptionParam [OptionType.SELECT_ROUND_IN_ROOM_FLG] = true;
	}

	/// <summary>
	/// Format: an Int32 entry count, then for each entry an Int32 key and a value whose type
	/// depends on the key. Flags are one-byte bools, volumes and tabs are Int32, and the password
	/// is a length-prefixed string.
	/// </summary>
	protected override void OnWrite (BinaryWriter w) {
		w.Write (dicOptionParam.Count);
		foreach (KeyValuePair<OptionType, object> pair in dicOptionParam) {
			w.Write ((int)pair.Key);
			switch (pair.Key) {
				case OptionType.SOUND:
				case OptionType.BGM:
				case OptionType.SE:
				case OptionType.VIBRATION:
				case OptionType.CARD_OPEN_FLG:
				case OptionType.VIEW_STAMP_FLG:
				case OptionType.SELECT_ROUND_IN_ROOM_FLG:
					w.Write ((bool)pair.Value);
				break;
				case OptionType.BGM_VOLUME:
				case OptionType.SE_VOLUME:
				case OptionType.ONLINE_LOBBY_TAB:
				case OptionType.FRIEND_LOBBY_TAB:
					w.Write ((int)pair.Value);
				break;
				case OptionType.PASSWORD:
					w.Write ((string)pair.Value);
				break;
			}
		}
	}

	protected override void OnRead (BinaryReader r, string readVersion) {
		// The rest of the stream is left unread on mismatch, because its layout is not known.
		if (!readVersion.Equals (version)) {
			OnSetDefault ();
			return;
		}

		int roop = r.ReadInt32 ();
		// Each value type must match the switch in OnWrite; a key read with the wrong type would
		// misalign every later entry.
		for (int i = 0; i < roop; i++) {
			OptionType type = (OptionType)r.ReadInt32 ();
			object obj = null;
			switch (type) {
				case OptionType.SOUND:
				case OptionType.BGM:
				case OptionType.SE:
				case OptionType.VIBRATION:
				case OptionType.CARD_OPEN_FLG:
				case OptionType.VIEW_STAMP_FLG:
				case OptionType.SELECT_ROUND_IN_ROOM_FLG:
					obj = r.ReadBoolean();
					dicOptionParam[type] = obj;
					break;
				case OptionType.BGM_VOLUME:
				case OptionType.SE_VOLUME:
				case OptionType.ONLINE_LOBBY_TAB:
				case OptionType.FRIEND_LOBBY_TAB:
					obj = r.ReadInt32 ();
					dicOptionParam[type] = obj;
					break;
				case OptionType.PASSWORD:
					obj = r.ReadString();
					dicOptionParam[type] = obj;
					break;
			}
		}
	}

	/// <summary>
	/// Callers must cast the boxed result themselves; null is returned only for keys never set,
	/// such as NONE.
	/// </summary>
	public object GetOptionParam(OptionType type) {
		if (dicOptionParam.ContainsKey (type)) {
			return dicOptionParam[type];
		} else {
			return null;
		}
	}

	/// <summary>
	/// val must have the type OnWrite expects for that key (bool, int or string). Every call writes
	/// the whole settings file through Save.
	/// </summary>
	public void SetOptionParam(OptionType type, object val) {
		if (dicOptionParam.ContainsKey (type)) {
			dicOptionParam[type] = val;
		} else {
			dicOptionParam.Add (type,val);
		}
		Save ();
	}
}
