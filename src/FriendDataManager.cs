/*
 * Keeps the current friend list as a lazily created singleton, keyed by user ID string and rebuilt
 * from each response. For every FriendData parsed, ReadResponce copies its friend state into
 * FriendSaveData's reserve and request lists and drops cancelled users not involved in a block. It
 * then refreshes and saves FriendSaveData once. The query methods filter the stored entries by
 * block state (OWN or EACH_OTHER counts as blocked) and, optionally, by friend state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// フレンドデータを管理するクラス
/// </summary>
public class FriendDataManager
{
	/// <summary>
	/// フレンドデータ辞書
	/// key: ユーザーID
	/// </summary>
	private Dictionary<string, FriendData> dicFriendData = new Dictionary<string, FriendData>();

	/// <summary>
	/// The private constructor limits creation to `instance`.
	/// </summary>
	private FriendDataManager()
	{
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
			sb.AppendLine("=== FriendDataManager ReadResponce ===");
		}
		int oldIndex = 0;
		
		// Tests size > 0 rather than readSize < size. An empty block skips the whole section,
		// leaving the dictionary and save data unchanged.
		if(size > 0)
		{
			oldIndex = readIndex;
			int num = Util.ReadByteToByte(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("num:" + num + " readSize:" + (readIndex - oldIndex));
			}

			// Cleared only after a count is read, so each non-empty response replaces the whole
			// list.
			dicFriendData.Clear();
			for(int i=0; i<num; ++i)
			{
				if(readSize < size)
				{
					// readNum starts at zero for each friend, so FriendData.ReadResponce measures
					// against friendSize alone; its total, including trailing skip, is then added
					// to the block count.
					int readNum = 0;
					oldIndex = readIndex;
					// Unlike the count, each friend's length prefix is read with ReadByteToShort.
					int friendSize = Util.ReadByteToShort(responseData, ref readIndex);
					readSize += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("friendSize:" + friendSize + " readSize:" + (readIndex - oldIndex));
					}
					FriendData friendData = new FriendData();
					friendData.ReadResponce(responseData, friendSize, ref readNum, ref readIndex);
					readSize += readNum;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("friendData:" + friendSize + " readSize:" + readNum);
					}
					
					// 申請、解除、解除完了、申請何れかサーバから返ってきた場合はそれぞれのデータを保存する
					if(friendData.friendState == Constants.FriendState.CANCEL || 
					   friendData.friendState == Constants.FriendState.CANCELLED)
					{
						// CANCEL and CANCELLED clear the user from both lists, REQUESTED moves
						// them to reserve, OK clears reserve and calls TargetUserFriend, and
						// REQUEST moves them to request. Other states change nothing.
						FriendSaveData.instance.DeleteReserve(friendData.userId, false);
						FriendSaveData.instance.DeleteRequest(friendData.userId, false);
					}
					else if(friendData.friendState == Constants.FriendState.REQUESTED)
					{
						FriendSaveData.instance.AddReserve(friendData.userId, false);
						FriendSaveData.instance.DeleteRequest(friendData.userId, false);
					}
					else if(friendData.friendState == Constants.FriendState.OK)
					{
						FriendSaveData.instance.DeleteReserve(friendData.userId, false);
						FriendSaveData.instance.TargetUserFriend(friendData.userId, false);
					}
					else if(friendData.friendState == Constants.FriendState.REQUEST)
					{
						FriendSaveData.instance.DeleteReserve(friendData.userId, false);
						FriendSaveData.instance.AddRequest(friendData.userId, false);
					}

					// 「ブロック解除されていない」或いは「何の状態でもない」場合
					if(friendData.blockState == Constants.BlockState.NONE ||
					   friendData.blockState == Constants.BlockState.OTHER)
					{
						// 自分を友人から解除する状態の人 ＃ミスアカウントを削除するため
						if(friendData.friendState == Constants.FriendState.CANCEL ||
						   friendData.friendState == Constants.FriendState.CANCELLED)
						{
							// A cancelled user with block state NONE or OTHER is removed and not
							// stored. A cancelled user with OWN or EACH_OTHER is kept, so they
							// still appear in block lists.
							if(dicFriendData.ContainsKey(friendData.userId))
							{
								// 一覧から削除
								dicFriendData.Remove(friendData.userId);
							}
							// Skips the store step below for the removed user.
							continue;
						}
					}
					// Managerクラスのリストに保存
					if(!dicFriendData.ContainsKey(friendData.userId))
					{
						// A user ID seen twice in one response keeps the later entry.
						dicFriendData.Add(friendData.userId, friendData);
					}
					else
					{
						dicFriendData[friendData.userId] = friendData;
					}
				}
			}
			// セーブデータの更新
			FriendSaveData.instance.RefreshSaveData();
			// Runs once after all entries, after RefreshSaveData, even when the count is 0.
			FriendSaveData.instance.Save();
		}
	}
	
	/// <summary>
	/// ユーザーデータを取得する
	/// </summary>
	/// <returns>The frined data.</returns>
	/// <param name="userId">User identifier.</param>
	public FriendData GetFrinedData(string userId)
	{
		// Returns null for an unknown user ID.
		return dicFriendData.ContainsKey(userId) ? dicFriendData[userId] : null;
	}

	/// <summary>
	/// 自分をフレンド登録している状態かユーザーを取得
	/// </summary>
	/// <returns>The friend list.</returns>
	/// <param name="stateList">ユーザーと自分の状態</param>
	/// <param name="withBlock">ブロック状態も全て含めるかどうか</param>
	public List<FriendData> GetFriendList(List<Constants.FriendState> stateList = null, bool withBlock = false)
	{
		// With withBlock false, OWN and EACH_OTHER entries are left out; a null stateList accepts
		// any friend state. Example: stateList [OK] with withBlock false returns only unblocked OK
		// friends.
		List<FriendData> friendList = new List<FriendData>();
		foreach(FriendData friendData in dicFriendData.Values)
		{
			// ブロック状態（withBlockがFALSEのときのみ除外する）
			if(!withBlock &&
			   (friendData.blockState == Constants.BlockState.OWN ||
		    	friendData.blockState == Constants.BlockState.EACH_OTHER))
			   continue;

			// フレンド状態
			if(stateList != null && !stateList.Contains(friendData.friendState))		continue;

			friendList.Add(friendData);
		}
		if(UnityEngine.Debug.isDebugBuild)
		{
			Debug.Log ("GetFriendList dicFriendData.Count:" + dicFriendData.Count + " friendList.Count:" + friendList.Count);
		}
		return friendList;
	}

	/// <summary>
	/// ブロックリスト取得
	/// </summary>
	/// <returns>The block list.</returns>
	public List<FriendData> GetBlockList()
	{
		// Uses the same block test GetFriendList applies, but returns only the blocked entries.
		List<FriendData> friendList = new List<FriendData>();
		foreach(FriendData friendData in dicFriendData.Values)
		{
			// ブロック状態
			if(friendData.blockState == Constants.BlockState.OWN ||
		    	friendData.blockState == Constants.BlockState.EACH_OTHER)
			{
				friendList.Add(friendData);
			}
		}
		return friendList;
	}
	
	/// <summary>
	/// 自分をブロック登録済みの人のユーザIDリストを取得
	/// </summary>
	/// <returns>The block list.</returns>
	public List<string> GetBlockUserIdList()
	{
		// Returns the IDs of the same entries GetBlockList would return.
		List<string> userIdList = new List<string>();
		foreach(FriendData friendData in dicFriendData.Values)
		{
			// ブロック状態
			if(friendData.blockState == Constants.BlockState.OWN ||
		    	friendData.blockState == Constants.BlockState.EACH_OTHER)
			{
				userIdList.Add(friendData.userId);
			}
		}
		return userIdList;
	}
	
	/// <summary>
	/// 指定したユーザがブロック状態かチェック
	/// </summary>
	/// <returns>ブロック状態の場合：True</returns>
	/// <param name="userId">ユーザID</param>
	public bool isBlockUser(string userId)
	{
		// An unknown user ID counts as not blocked.
		bool isBlock = false;
		if(dicFriendData.ContainsKey(userId))
		{
			isBlock = dicFriendData[userId].blockState == Constants.BlockState.OWN ||
					  dicFriendData[userId].blockState == Constants.BlockState.EACH_OTHER;
		}
		return isBlock;
	}

	/// <summary>
	/// シングルトン
	/// </summary>
	/// <value>The instance.</value>
	private static FriendDataManager _instance;
	public static FriendDataManager instance
	{
		get
		{
			if(_instance == null)
			{
				// Created on first access and kept for the life of the process.
				_instance = new FriendDataManager();
			}
			return _instance;
		}
	}
}
