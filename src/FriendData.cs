/*
 * Holds one other user's profile and per-game-type win, loss and draw counts, parsed from a
 * response block. The fields come in a fixed order: numeric user ID, name, friend state, block
 * state, friend code, then a count of length-prefixed record blocks. Each record block is passed
 * to FriendRecordData.ReadResponce with its own length. Every field is read only while the
 * consumed count is below size, so a short block leaves the constructor defaults in place.
 * ConvertViewCode groups a nine-character friend code for display.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// フレンドデータクラス
/// </summary>
public class FriendData
{
	/// <summary>
	/// フレンド戦績データクラス
	/// </summary>
	public class FriendRecordData
	{
		/// <summary>
		/// ゲームタイプ
		/// </summary>
		/// <value>The type of the game.</value>
		public int gameType { get; protected set; }
		/// <summary>
		/// 勝ち
		/// </summary>
		/// <value>The win.</value>
		public int winNum { get; protected set; }
		/// <summary>
		/// 負け
		/// </summary>
		/// <value>The lose.</value>
		public int loseNum { get; protected set; }
		/// <summary>
		/// 引き分け
		/// </summary>
		/// <value>The draw.</value>
		public int drawNum { get; protected set; }

		/// <summary>
		/// レスポンスデータ読み込み
		/// </summary>
		public void ReadResponce(List<byte> responseData, int size, ref int readIndex)
		{
			StringBuilder sb = null;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb = new StringBuilder();
				sb.AppendLine("=== FriendRecordData ReadResponce ===");
			}
			int oldIndex = 0;
			
			// The caller passes only this record's length, so the count starts at zero here, while
			// readIndex is shared with the caller.
			int readSize = 0;
			if(readSize < size)
			{
				oldIndex = readIndex;
				// Fields are read in order game type, wins, losses, draws. Any not reached within
				// size stay 0, and a record of size 0 is keyed under game type 0.
				gameType = Util.ReadByteToByte(responseData, ref readIndex);
				readSize += readIndex - oldIndex;
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("gameType:" + gameType + " readSize:" + (readIndex - oldIndex));
				}
			}
			if(readSize < size)
			{
				oldIndex = readIndex;
				winNum = Util.ReadByteToShort(responseData, ref readIndex);
				readSize += readIndex - oldIndex;
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("winNum:" + winNum + " readSize:" + (readIndex - oldIndex));
				}
			}
			if(readSize < size)
			{
				oldIndex = readIndex;
				loseNum = Util.ReadByteToShort(responseData, ref readIndex);
				readSize += readIndex - oldIndex;
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("loseNum:" + loseNum + " readSize:" + (readIndex - oldIndex));
				}
			}
			if(readSize < size)
			{
				oldIndex = readIndex;
				drawNum = Util.ReadByteToShort(responseData, ref readIndex);
				readSize += readIndex - oldIndex;
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("drawNum:" + drawNum + " readSize:" + (readIndex - oldIndex));
				}
			}
			
			oldIndex = readIndex;
			// readSize is local, so the caller sees the result only through how far readIndex
			// moved.
			ConnectObject.ReadExtraSize(size, readSize, ref readIndex);
			readSize += readIndex - oldIndex;
		}
	}

	/// <summary>
	/// ユーザーID
	/// </summary>
	public string userId { get; private set; }
	/// <summary>
	/// ユーザーネーム
	/// </summary>
	public string userName { get; private set; }
	/// <summary>
	/// フレンド状態
	/// </summary>
	public Constants.FriendState friendState { get; private set; }
	/// <summary>
	/// フレンドのブロック状態
	/// </summary>
	public Constants.BlockState blockState { get; private set; }
	/// <summary>
	/// フレンドコード
	/// </summary>
	public string friendCode { get; private set; }
	/// <summary>
	/// フレンドの戦績のリスト
	/// </summary>
	public Dictionary<int, FriendRecordData> dicFriendRecordData { get; private set; }

	public FriendData()
	{
		// These defaults remain for any field the response block is too short to reach; "-1" marks
		// an unparsed user ID.
		userId = "-1";
		userName = Constants.DEFAULT_USER_NAME;
		friendState = Constants.FriendState.NONE;
		blockState = Constants.BlockState.NONE;
		friendCode = string.Empty;
		dicFriendRecordData = new Dictionary<int, FriendRecordData>();
	}

	/// <summary>
	/// レスポンスデータ読み込み
	/// </summary>
	public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
	{
		StringBuilder sb = null;
		if(UnityEngine.Debug.isDebugBuild)
		{
			sb = new StringBuilder();
			sb.AppendLine("=== FriendData ReadResponce ===");
		}
		int oldIndex = 0;
		
		if(readSize < size)
		{
			oldIndex = readIndex;
			// The numeric ID is turned into a string because FriendDataManager keys its dictionary
			// by that string.
			userId = Util.ReadByteToInt(responseData, ref readIndex).ToString();
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("userId:" + userId + " readSize:" + (readIndex - oldIndex));
			}
		}
		if(readSize < size)
		{
			oldIndex = readIndex;
			userName = Util.ReadByteToString(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("userName:" + userName + " readSize:" + (readIndex - oldIndex));
			}
		}
		if(readSize < size)
		{
			oldIndex = readIndex;
			friendState = (Constants.FriendState)Util.ReadByteToByte(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("friendState:" + friendState + " readSize:" + (readIndex - oldIndex));
			}
		}
		if(readSize < size)
		{
			oldIndex = readIndex;
			blockState = (Constants.BlockState)Util.ReadByteToByte(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("blockState:" + blockState + " readSize:" + (readIndex - oldIndex));
			}
		}
		if(readSize < size)
		{
			oldIndex = readIndex;
			friendCode = Util.ReadByteToString(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("friendCode:" + friendCode + " readSize:" + (readIndex - oldIndex));
			}
		}

		// The record section is optional. If the block ends before it, dicFriendRecordData keeps
		// its current contents.
		if(readSize < size)
		{
			oldIndex = readIndex;
			int recordNum = Util.ReadByteToByte(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("recordNum:" + recordNum + " readSize:" + (readIndex - oldIndex));
			}

			// Cleared only once a count is read, so a response with records replaces all earlier
			// ones.
			dicFriendRecordData.Clear();
			for(int i=0; i<recordNum; ++i)
			{
				int btSize = 0;
				// If the block is exhausted, btSize stays 0 and the record parser reads no fields,
				// giving a game-type-0 entry.
				if(readSize < size)
				{
					oldIndex = readIndex;
					btSize = Util.ReadByteToByte(responseData, ref readIndex);
					readSize += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("btSize:" + btSize + " readSize:" + (readIndex - oldIndex));
					}
				}
				FriendRecordData friendRecordData = new FriendRecordData();
				// ゲーム情報解析
				oldIndex = readIndex;
				friendRecordData.ReadResponce(responseData, btSize, ref readIndex);
				// Counts the record parser's full advance, including whatever its own
				// ReadExtraSize moved.
				readSize += readIndex - oldIndex;
				// Dictionary.Add throws if two records in one response share a game type.
				dicFriendRecordData.Add(friendRecordData.gameType, friendRecordData);
			}
		}

		if(UnityEngine.Debug.isDebugBuild)
		{
			sb.AppendLine ("size:" + size + " readSize:" + readSize);
			Debug.Log (sb.ToString ());
		}
		
		oldIndex = readIndex;
		// Passes size and total consumed to ReadExtraSize and counts its advance in the caller's
		// readSize.
		ConnectObject.ReadExtraSize(size, readSize, ref readIndex);
		readSize += readIndex - oldIndex;
	}
	
	/// <summary>
	/// フレンドコードの表示変換
	/// </summary>
	/// <returns>The view code.</returns>
	/// <param name="friendCode">Friend code.</param>
	public static string ConvertViewCode(string friendCode)
	{
		// 長さが規定の9文字でない場合は変換できない
		if(friendCode.Length != 9)
			return friendCode;
		// Example: "123456789" becomes "123.456.789"; codes of any other length are returned
		// unchanged, and a null code throws on Length.
		return friendCode.Substring(0, 3) + "." + friendCode.Substring(3, 3) + "." + friendCode.Substring(6, 3);
	}
}
