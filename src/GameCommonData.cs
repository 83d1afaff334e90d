/*
 * Keeps one user's play statistics in two layers: a confirmed layer taken from the server
 * (dicCommonData) and a pending layer of local changes not yet confirmed (dicTmpCommonData). Only
 * the pending layer goes to local save through OnWrite and OnRead. The confirmed layer is replaced
 * by ReadData, MergeServerCommonData or SendSuccess. GetSendData, SendSuccess and GetViewData all
 * combine the two layers key by key through AddData, which adds integer stats and merges stamp
 * counts per stamp type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using ExitGames.Client.Photon;
public class GameCommonData : SaveBaseData
{
	/// <summary>
	/// The int values of these members are written into saves and server data, so renumbering one
	/// breaks data already stored; the two PUSH_STAMP members carry a StampRecordData and every
	/// other member except NONE carries a boxed int.
	/// </summary>
	public enum Type
	{
		//対戦モードステータス
		ONLINE_ROUND_WIN_NUM = 0,
		ONLINE_ROUND_LOSE_NUM = 1,
		ONLINE_ROUND_DRAW_NUM = 2,
		ONLINE_ROUND_KOIKOI_NUM = 3,
		ONLINE_PUSH_STAMP_NUM = 50,
		ONLINE_THINK_TIME = 70,
		ONLINE_THINK_NUM = 71,
		ONLINE_PLAY_ROUND_MODE_3 = 80,
		ONLINE_PLAY_ROUND_MODE_6 = 81,
		ONLINE_PLAY_ROUND_MODE_12 = 82,

		//フレンド対戦モードステータス
		FRIEND_ROUND_WIN_NUM = 1000,
		FRIEND_ROUND_LOSE_NUM = 1001,
		FRIEND_ROUND_DRAW_NUM = 1002,
		FRIEND_ROUND_KOIKOI_NUM = 1003,
		FRIEND_PUSH_STAMP_NUM = 1050,
		FRIEND_REQUEST_NUM = 1080,
		FRIEND_OK_NUM = 1081,
		FRIEND_BLOCK_NUM = 1082,

		NONE = 999999,
	}

	//部分処理
	public class StampRecordData
	{
		public StampRecordData()
		{
			dicStampNum = new Dictionary<StampData.StampType, int>();
		}
		//このスタンプが押された回数の記録
		public Dictionary<StampData.StampType, int> dicStampNum{ get; private set; }

		/// <summary>
		/// The layout is an int entry count followed by one pair of ints (stamp type, count) per
		/// entry, and OnRead parses exactly this layout.
		/// </summary>
		public void OnWrite(BinaryWriter w)
		{
			w.Write(dicStampNum.Count);
			foreach( KeyValuePair<StampData.StampType, int> data in dicStampNum )
			{
				w.Write((int)data.Key);
				w.Write(data.Value);
			}
		}

		public void OnRead(BinaryReader r)
		{
			int num = r.ReadInt32();
			dicStampNum.Clear();
			for (int i = 0; i < num; i++)
			{
				int key = r.ReadInt32();
				int value = r.ReadInt32();
				// An entry whose key is not a defined StampType is still consumed, so the stream
				// stays aligned; it is just not kept. For example, a count of 3 with one unknown
				// key leaves 2 entries.
				if ( Enum.IsDefined( typeof(StampData.StampType), (StampData.StampType)key ) )
				{
					// OnWrite never writes the same key twice; a stream that repeated a key would
					// make Add throw.
					dicStampNum.Add ((StampData.StampType)key, value);
				}
			}
		}

		public int GetPushNum(StampData.StampType type)
		{
			if (dicStampNum.ContainsKey (type)) {
				return dicStampNum [type];
			}
			return 0;
		}
		public void AddPushNum(StampData.StampType type)
		{
			if (dicStampNum.ContainsKey (type)) {
				dicStampNum [type] += 1;
			}
			else {
				dicStampNum.Add (type, 1);
			}
		}
		/// <summary>
		/// This merges rather than sets: each count in stampData is added to this record. For
		/// example, {A:2} merged with {A:1, B:3} becomes {A:3, B:3}. A null argument leaves the
		/// record unchanged.
		/// </summary>
		public void SetPushNum(StampRecordData stampData)
		{
			if (stampData == null) {
				return;
			}
			foreach (KeyValuePair<StampData.StampType, int> data in stampData.dicStampNum) {
				
				if (!dicStampNum.ContainsKey (data.Key))
				{
					dicStampNum.Add (data.Key, 0);
				}
				dicStampNum [data.Key] += stampData.dicStampNum[data.Key];
			}
		}
	}

	//データのタイトル的な物
	private const string SAVE_DATA_LABEL	= "GAME_COMMON_DATA";
	//データのバージョン
	private const string SAVE_DATA_VERSION	= "1";

	//表示用 通信済み貯蓄データ
	private Dictionary<Type, object> dicCommonData = new Dictionary<Type, object> ();
	//通信直前貯蓄データ
	private Dictionary<Type, object> dicTmpCommonData = new Dictionary<Type, object> ();

	/// <summary>
	/// The default "-1" is the id that GameCommonDataManager treats as "no user read".
	/// </summary>
	public GameCommonData(string userId = "-1")
	{
		this.userId = userId;
	}

	public string userId{ get; private set; }

	/// <summary>
	/// Produces the same layout as OnWrite, but for any dictionary, and ReadData parses it back.
	/// </summary>
	private string CreateData(Dictionary<Type, object> dicTmpSendData)
	{
		string data = Util.Serialize(w =>
			{
				w.Write(dicTmpSendData.Count);
				foreach (KeyValuePair<Type, object> dicData in dicTmpSendData)
				{
					w.Write((int)dicData.Key);
					switch (dicData.Key)
					{
					case Type.ONLINE_ROUND_WIN_NUM:
					case Type.ONLINE_ROUND_LOSE_NUM:
					case Type.ONLINE_ROUND_DRAW_NUM:
					case Type.ONLINE_ROUND_KOIKOI_NUM:
					case Type.FRIEND_ROUND_WIN_NUM:
					case Type.FRIEND_ROUND_LOSE_NUM:
					case Type.FRIEND_ROUND_DRAW_NUM:
					case Type.FRIEND_ROUND_KOIKOI_NUM:
					case Type.ONLINE_PLAY_ROUND_MODE_3:
					case Type.ONLINE_PLAY_ROUND_MODE_6:
					case Type.ONLINE_PLAY_ROUND_MODE_12:
					case Type.ONLINE_THINK_TIME:
					case Type.ONLINE_THINK_NUM:
					case Type.FRIEND_REQUEST_NUM:
					case Type.FRIEND_OK_NUM:
					case Type.FRIEND_BLOCK_NUM:
						// The unbox only succeeds when the value stored under these keys is a
						// boxed int.
						w.Write((int)dicData.Value);
						break;
					case Type.ONLINE_PUSH_STAMP_NUM:
					case Type.FRIEND_PUSH_STAMP_NUM:
						StampRecordData stampData = (StampRecordData)dicData.Value;
						stampData.OnWrite (w);
						break;
					default:
						continue;
					}
				}
			});
		return data;
	}

	/// <summary>
	/// Replaces the whole confirmed layer with the parsed content; the pending layer is not
	/// touched.
	/// </summary>
	private void ReadData(string data)
	{
		if (string.IsNullOrEmpty (data)) {
			return;
		}
		Util.Desirialize(data, r =>
			{
				dicCommonData.Clear();
				int num = r.ReadInt32();
				for (int i = 0; i < num; i++)
				{
					Type type = (Type)r.ReadInt32();
					object readData = null;
					switch (type)
					{
					case Type.ONLINE_ROUND_WIN_NUM:
					case Type.ONLINE_ROUND_LOSE_NUM:
					case Type.ONLINE_ROUND_DRAW_NUM:
					case Type.ONLINE_ROUND_KOIKOI_NUM:
					case Type.FRIEND_ROUND_WIN_NUM:
					case Type.FRIEND_ROUND_LOSE_NUM:
					case Type.FRIEND_ROUND_DRAW_NUM:
					case Type.FRIEND_ROUND_KOIKOI_NUM:
					case Type.ONLINE_PLAY_ROUND_MODE_3:
					case Type.ONLINE_PLAY_ROUND_MODE_6:
					case Type.ONLINE_PLAY_ROUND_MODE_12:
					case Type.ONLINE_THINK_TIME:
					case Type.ONLINE_THINK_NUM:
					case Type.FRIEND_REQUEST_NUM:
					case Type.FRIEND_OK_NUM:
					case Type.FRIEND_BLOCK_NUM:
						readData = r.ReadInt32();
						break;
					case Type.ONLINE_PUSH_STAMP_NUM:
					case Type.FRIEND_PUSH_STAMP_NUM:
						StampRecordData stampData = new StampRecordData ();
						stampData.OnRead (r);
						readData = stampData;
						break;
					default:
						break;
					}
					dicCommonData.Add(type, readData);
				}
			});
	}

	/// <summary>
	/// Merges every entry of add into src in place through AddData. When src starts empty, each
	/// stamp entry becomes a fresh StampRecordData, so later merges into src change only that copy
	/// and not the record held by add.
	/// </summary>
	private void AddDicData(Dictionary<Type, object> src,  Dictionary<Type, object> add)
	{
		foreach (KeyValuePair<Type, object> data in add) {
			object srcData = src.ContainsKey (data.Key) ? src [data.Key] : null;
			object addData = add [data.Key];
			object resultData = AddData (data.Key, srcData, addData);
			if (src.ContainsKey (data.Key)) {
				src [data.Key] = resultData;
			} else {
				src.Add (data.Key, resultData);
			}
		}
	}

	/// <summary>
	/// Integer stats treat null as 0: src 5 and add 2 give 7, and src null with add 3 gives 3. For
	/// stamp stats, a non-null src record is changed in place and returned, and a null src gets a
	/// new record. Types not listed return null.
	/// </summary>
	private object AddData (Type type, object src, object add)
	{
		object data = null;
		switch (type)
		{
		case Type.ONLINE_ROUND_WIN_NUM:
		case Type.ONLINE_ROUND_LOSE_NUM:
		case Type.ONLINE_ROUND_DRAW_NUM:
		case Type.ONLINE_ROUND_KOIKOI_NUM:
		case Type.FRIEND_ROUND_WIN_NUM:
		case Type.FRIEND_ROUND_LOSE_NUM:
		case Type.FRIEND_ROUND_DRAW_NUM:
		case Type.FRIEND_ROUND_KOIKOI_NUM:
		case Type.ONLINE_PLAY_ROUND_MODE_3:
		case Type.ONLINE_PLAY_ROUND_MODE_6:
		case Type.ONLINE_PLAY_ROUND_MODE_12:
		case Type.ONLINE_THINK_TIME:
		case Type.ONLINE_THINK_NUM:
		case Type.FRIEND_REQUEST_NUM:
		case Type.FRIEND_OK_NUM:
		case Type.FRIEND_BLOCK_NUM:
			int num = 0;
			if (src != null) {
				num = (int)src;
			}
			if (add != null) {
				num += (int)add;
			}
			data = num;
			break;
		case Type.ONLINE_PUSH_STAMP_NUM:
		case Type.FRIEND_PUSH_STAMP_NUM:
			StampRecordData stampData;
			if (src != null) {
				stampData = (StampRecordData)src;
			} else {
				stampData = new StampRecordData ();
			}
			StampRecordData addStampData = null;
			if (add != null) {
				addStampData = (StampRecordData)add;
			}
			stampData.SetPushNum (addStampData);
			data = stampData;
			break;
		default:
			break;
		}
		return data;
	}

	/// <summary>
	/// The version set here is what OnRead compares against the version stored with a save.
	/// </summary>
	protected override void OnInit ()
	{
		label = SAVE_DATA_LABEL;
		version = SAVE_DATA_VERSION;
		OnSetDefault ();
	}

	protected override void OnSetDefault ()
	{
		dicTmpCommonData.Clear ();
	}
			
	/// <summary>
	/// Only the pending layer is saved locally, so a save holds nothing that the server has already
	/// confirmed.
	/// </summary>
	protected override void OnWrite (BinaryWriter w)
	{
		w.Write(dicTmpCommonData.Count);
		foreach (KeyValuePair<Type, object> dicData in dicTmpCommonData)
		{
			w.Write((int)dicData.Key);
			switch (dicData.Key)
			{
			case Type.ONLINE_ROUND_WIN_NUM:
			case Type.ONLINE_ROUND_LOSE_NUM:
			case Type.ONLINE_ROUND_DRAW_NUM:
			case Type.ONLINE_ROUND_KOIKOI_NUM:
			case Type.FRIEND_ROUND_WIN_NUM:
			case Type.FRIEND_ROUND_LOSE_NUM:
			case Type.FRIEND_ROUND_DRAW_NUM:
			case Type.FRIEND_ROUND_KOIKOI_NUM:
			case Type.ONLINE_PLAY_ROUND_MODE_3:
			case Type.ONLINE_PLAY_ROUND_MODE_6:
			case Type.ONLINE_PLAY_ROUND_MODE_12:
			case Type.ONLINE_THINK_TIME:
			case Type.ONLINE_THINK_NUM:
			case Type.FRIEND_REQUEST_NUM:
			case Type.FRIEND_OK_NUM:
			case Type.FRIEND_BLOCK_NUM:
				w.Write((int)dicData.Value);
				break;
			case Type.ONLINE_PUSH_STAMP_NUM:
			case Type.FRIEND_PUSH_STAMP_NUM:
				StampRecordData stampData = (StampRecordData)dicTmpCommonData [dicData.Key];
				stampData.OnWrite (w);
				break;
			default:
				continue;
			}
		}
	}

	protected override void OnRead (BinaryReader r, string readVersion)
	{
		// A save stored with a different version string is dropped and the pending layer is
		// emptied, not converted.
		if (!readVersion.Equals (version)) {
			OnSetDefault ();
			return;
		}
		dicTmpCommonData.Clear();
		int num = r.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			Type type = (Type)r.ReadInt32();
			object readData = null;
			switch (type)
			{
			case Type.ONLINE_ROUND_WIN_NUM:
			case Type.ONLINE_ROUND_LOSE_NUM:
			case Type.ONLINE_ROUND_DRAW_NUM:
			case Type.ONLINE_ROUND_KOIKOI_NUM:

			case Type.FRIEND_ROUND_WIN_NUM:
			case Type.FRIEND_ROUND_LOSE_NUM:
			case Type.FRIEND_ROUND_DRAW_NUM:
			case Type.FRIEND_ROUND_KOIKOI_NUM:

			case Type.ONLINE_PLAY_ROUND_MODE_3:
			case Type.ONLINE_PLAY_ROUND_MODE_6:
			case Type.ONLINE_PLAY_ROUND_MODE_12:

			case Type.ONLINE_THINK_TIME:
			case Type.ONLINE_THINK_NUM:

			case Type.FRIEND_REQUEST_NUM:
			case Type.FRIEND_OK_NUM:
			case Type.FRIEND_BLOCK_NUM:
				readData = r.ReadInt32();
				break;
			case Type.ONLINE_PUSH_STAMP_NUM:
			case Type.FRIEND_PUSH_STAMP_NUM:
				StampRecordData stampData = new StampRecordData ();
				stampData.OnRead (r);
				readData = stampData;
				break;
			default:
				break;
			}
			// Unlike ReadData, entries of a type not listed in the switch are not stored here.
			if (readData != null) {
				dicTmpCommonData.Add (type, readData);
			}
		}
	}

	//-------------------------------------------
	//通信
	//-------------------------------------------

	public void ReadConnectResponce ( List<byte> responseData, int size, ref int readSize, ref int readIndex )
	{
		StringBuilder sb = null;
		if (Debug.isDebugBuild) {
			sb = new StringBuilder();
			sb.AppendLine("=== GameCommonData ReadResponce ===");
		}

		// The two fields are read in a fixed order, the user id (as an int) and then the data
		// string, and each is read only while readSize is below size. readSize grows by however
		// far readIndex moved. For example, if size only covers the id, data stays empty and
		// ReadData is skipped.
		int tmpReadIndex = 0;
		string data = string.Empty;

		if (readSize < size)
		{
			tmpReadIndex = readIndex;
			userId = Util.ReadByteToInt(responseData, ref readIndex).ToString();
			readSize += (readIndex - tmpReadIndex);
			if (Debug.isDebugBuild)
			{
				sb.AppendLine("userId:" + userId + " readSize:" + (readIndex - tmpReadIndex));
			}
		}

		if (readSize < size)
		{
			tmpReadIndex = readIndex;
			data = Util.ReadByteToString(responseData, ref readIndex);
			readSize += (readIndex - tmpReadIndex);
			if (Debug.isDebugBuild)
			{
				sb.AppendLine("data:" + data + " readSize:" + (readIndex - tmpReadIndex));
			}
		}

		if (!string.IsNullOrEmpty (data)) {
			ReadData (data);
		}

		if (Debug.isDebugBuild)
		{
			sb.AppendLine("size:" + size + " readSize:" + readSize);
			Debug.Log(sb.ToString());
		}
		// This is reached with the block's size and the readSize and readIndex reached after both
		// fields.
		ConnectObject.ReadExtraSize(size, readSize, ref readIndex);
	}

	public void MergeServerCommonData(GameCommonData serverData)
	{
		// This assigns by reference, so both objects share one confirmed dictionary afterwards;
		// the pending layer stays as it was.
		dicCommonData = serverData.dicCommonData;
	}

	/// <summary>
	/// What gets sent is the total of confirmed and pending values, not just the change. For
	/// example, confirmed WIN 10 plus pending WIN 2 sends 12. Nothing is stored until SendSuccess.
	/// </summary>
	public string GetSendData()
	{
		string sendData = null;
		Dictionary<Type, object> dicTmpSendData = new Dictionary<Type, object> ();
		//送信済みデータを取得
		AddDicData (dicTmpSendData, dicCommonData);
		//今回貯蓄データを取得
		AddDicData (dicTmpSendData, dicTmpCommonData);
		//保存用データと共に送信する形式に変換
		sendData = CreateData (dicTmpSendData);

		return sendData;
	}

	/// <summary>
	/// This recomputes the sum instead of reusing the GetSendData result, so pending changes made
	/// after GetSendData are also moved into the confirmed layer and cleared here.
	/// </summary>
	public void SendSuccess()
	{
		//送信データを取得
		Dictionary<Type, object> dicTmpSendData = new Dictionary<Type, object> ();
		AddDicData (dicTmpSendData, dicCommonData);
		AddDicData (dicTmpSendData, dicTmpCommonData);
		//送信完了データを送信完了リストに入れる
		dicCommonData = dicTmpSendData;
		//送信したデータは削除
		dicTmpCommonData.Clear ();
		//保存
		Save();
	}

	//最終的な表示データ
	public object GetViewData(Type type)
	{
		object viewData = null;
		object tmpData = dicTmpCommonData.ContainsKey (type) ? dicTmpCommonData [type] : null;
		object commonData = dicCommonData.ContainsKey (type) ? dicCommonData [type] : null;
		// The inner call copies the pending value into a fresh object, and the outer call adds the
		// confirmed value to it, so neither stored layer is changed. Integer types with no data in
		// either layer give 0, stamp types give an empty record, and NONE gives null.
		viewData = AddData (type, AddData (type, null, tmpData), commonData);
		return viewData;
	}
	//今回貯蓄データ取得(表示には使えない)
	public object GetTmpData(Type type)
	{
		if (dicTmpCommonData.ContainsKey (type)) {
			return dicTmpCommonData [type];
		}
		return null;
	}
	//今回貯蓄データ設定(表示には使えない)
	public void SetData(Type type, object val, bool withSaveFlg = true)
	{
		if (dicTmpCommonData.ContainsKey (type)) {
			dicTmpCommonData [type] = val;
		} else {
			dicTmpCommonData.Add (type, val);
		}
		if (withSaveFlg) {
			Save ();
		}
	}

	/// <summary>
	/// Adds one push of stampType to the pending online stamp record, creating the record the first
	/// time.
	/// </summary>
	public void AddOnlineSendStamp(StampData.StampType stampType, bool withSaveFlg = true)
	{
		StampRecordData stampData;
		if (dicTmpCommonData.ContainsKey (Type.ONLINE_PUSH_STAMP_NUM)) {
			stampData = (StampRecordData)dicTmpCommonData [Type.ONLINE_PUSH_STAMP_NUM];
		} else {
			stampData = new StampRecordData ();
			dicTmpCommonData.Add (Type.ONLINE_PUSH_STAMP_NUM, stampData);
		}
		stampData.AddPushNum (stampType);
		dicTmpCommonData [Type.ONLINE_PUSH_STAMP_NUM] = stampData;
		if (withSaveFlg) {
			Save ();
		}
	}

	/// <summary>
	/// Does the same as AddOnlineSendStamp but for the friend stamp record.
	/// </summary>
	public void AddFriendSendStamp(StampData.StampType stampType, bool withSaveFlg = true)
	{
		StampRecordData stampData;
		if (dicTmpCommonData.ContainsKey (Type.FRIEND_PUSH_STAMP_NUM)) {
			stampData = (StampRecordData)dicTmpCommonData [Type.FRIEND_PUSH_STAMP_NUM];
		} else {
			stampData = new StampRecordData ();
			dicTmpCommonData.Add (Type.FRIEND_PUSH_STAMP_NUM, stampData);
		}
		stampData.AddPushNum (stampType);
		dicTmpCommonData [Type.FRIEND_PUSH_STAMP_NUM] = stampData;
		if (withSaveFlg) {
			Save ();
		}
	}
}
