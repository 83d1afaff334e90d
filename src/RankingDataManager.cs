/*
 * Caches ranking results from the server, keyed by category, ranking type and view type.
 * ReadResponce creates any missing nested entries for the requested key and empties that key's
 * list. It then parses the player's own block (a size byte followed by a MyRankingData) and a list
 * block (a total size, an entry count, and one size-prefixed RankingData per entry). Each block's
 * declared size and consumed bytes are passed to ConnectObject.ReadExtraSize, and any index
 * movement it makes is counted as read. The getters return null for keys never read or since
 * cleared.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using static Constants;

public class RankingDataManager
{
	//=============================================================================
	// 列挙
	//=============================================================================
	public enum RankingCategory
	{
		NONE = 0,
		MON,
	}
	
	public enum RankingType
	{
		TOTAL		= 1,
		NOW_MONTH	= 11,
		PREV_MONTH	= 12,
	}

	public enum RankingViewType
	{
		ALL			= 1,
		FRIEND_ONLY	= 2,
	}
	
	/// <summary>
	/// Holds the requesting player's own rank and score for one key. The manager reuses the same
	/// instance across reads, so a field that a later response does not reach keeps its earlier
	/// value.
	/// </summary>
	public class MyRankingData
	{
		public int rank {
			get;
			private set;
		}
		
		public int score {
			get;
			private set;
		}
		
		// 返答データの読み込み
		public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
		{
			StringBuilder sb = null;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb = new StringBuilder();
				sb.AppendLine("=== MyRankingData ReadResponce ===");
			}
			
			//=============================================================
			int startReadIndex = 0;
			
			// The size limit here is the size byte the manager read just before this block, and
			// the counter starts at 0 for this block alone.
			if (readSize < size)
			{
				startReadIndex = readIndex;
				
				rank = Util.ReadByteToInt(responseData, ref readIndex);
				
				readSize += readIndex - startReadIndex;
				if (UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("rank:" + rank + " readSize:" + (readIndex - startReadIndex));
				}
			}
			
			if (readSize < size)
			{
				startReadIndex = readIndex;
				
				score = Util.ReadByteToInt(responseData, ref readIndex);
				
				readSize += readIndex - startReadIndex;
				if (UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("score:" + score + " readSize:" + (readIndex - startReadIndex));
				}
			}
		}
	}
	
	//=============================================================================
	// メンバ変数
	//=============================================================================
	static RankingDataManager _instance;
	
	// ランキングカテゴリ
	Dictionary<RankingCategory, 
	// ランキング種別
	Dictionary<RankingType, 
	// ランキング表示種別
	Dictionary<RankingViewType, MyRankingData >>> myData = new Dictionary<RankingCategory, 
	Dictionary<RankingType, 
	Dictionary<RankingViewType, MyRankingData >>>();

	// ランキングカテゴリ
	Dictionary<RankingCategory, 
	// ランキング種別
	Dictionary<RankingType, 
	// ランキング表示種別
	Dictionary<RankingViewType, List<RankingData>>>> listData = new Dictionary<RankingCategory, 
	Dictionary<RankingType, 
	Dictionary<RankingViewType, List<RankingData>>>>();
	
	//=============================================================================
	// プロパティ
	//=============================================================================
	public static RankingDataManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RankingDataManager();
			}
			return _instance;
		}
	}
	
	//=============================================================================
	// コンストラクタ
	//=============================================================================
	private RankingDataManager()
	{
	}
	
	//=============================================================================
	// メソッド
	//=============================================================================
	// 返答データの読み込み
	public void ReadResponce(RankingCategory category, RankingType type, RankingViewType viewType, List<byte> responseData, int size, ref int readSize, ref int readIndex)
	{
		StringBuilder sb = null;
		if (UnityEngine.Debug.isDebugBuild)
		{
			sb = new StringBuilder();
			sb.AppendLine("=== RankingDataManager ReadResponce ===");
			sb.AppendLine("category:" + category + " type:" + type + " viewType:" + viewType);
		}

		// The three nested levels are created on demand, so the indexing further down never meets
		// a missing key. Entries that already exist are kept.
		if (!myData.ContainsKey(category))
		{
			myData.Add(category, new Dictionary<RankingType, 
			           Dictionary<RankingViewType, MyRankingData>>());
		}

		if (!myData[category].ContainsKey(type))
		{
			myData[category].Add(type, new Dictionary<RankingViewType, MyRankingData>());
		}

		if (!myData[category][type].ContainsKey(viewType))
		{
			myData[category][type].Add(viewType, new MyRankingData());
		}

		if (!listData.ContainsKey(category))
		{
			listData.Add(category, new Dictionary<RankingType, 
			                          Dictionary<RankingViewType, List<RankingData>>>());
		}

		if (!listData[category].ContainsKey(type))
		{
			listData[category].Add(type, new Dictionary<RankingViewType, List<RankingData>>());
		}

		if (!listData[category][type].ContainsKey(viewType))
		{
			listData[category][type].Add(viewType, new List<RankingData>());
		}

		// The list for this key is emptied before parsing, so its entries are replaced on each
		// call. The MyRankingData object, by contrast, is reused.
		listData[category][type][viewType].Clear();

		//=============================================================
		int startReadIndex = 0;
		
		// mySize and rankListSize are the declared byte lengths of the two blocks, and rankListNum
		// is the entry count. rankingDataSizeAll totals every byte consumed from the count onward.
		int mySize = 0;		
		int rankListSize = 0;
		int rankListNum = 0;
		int rankingDataSizeAll = 0;
		
		// myRankingDataサイズ
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			mySize = Util.ReadByteToByte(responseData, ref readIndex);

			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("mySize:" + mySize + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		// myRankingData読み込み
		if (readSize < size)
		{
			int myRankingDataReadSize = 0;
			// The nested read gets its own zeroed counter and mySize as its limit, so it stays
			// within its block whatever the outer totals are.
			myData[category][type][viewType].ReadResponce(responseData, mySize, ref myRankingDataReadSize, ref readIndex);

			readSize += myRankingDataReadSize;

			// startReadIndex is reset after the nested read so that the addition after
			// ReadExtraSize counts only the bytes it skips. The nested bytes were already added
			// from myRankingDataReadSize. For example, with mySize 10 and a nested read of 8, if
			// ReadExtraSize then moves readIndex by 2, readSize grows by 10 in all.
			startReadIndex = readIndex;

			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("myRankData size:" + mySize + " readSize:" + (myRankingDataReadSize));
			}

			ConnectObject.ReadExtraSize(mySize, myRankingDataReadSize, ref readIndex);
			
			readSize += readIndex - startReadIndex;
		}

		// rankListSize
		if (readSize < size)
		{
			startReadIndex = readIndex;

			rankListSize = Util.ReadByteToInt(responseData, ref readIndex);

			readSize += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("rankListSize:" + rankListSize + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		// rankListNum
		if (readSize < size)
		{
			startReadIndex = readIndex;
			
			rankListNum = Util.ReadByteToByte(responseData, ref readIndex);

			// The count's bytes go into rankingDataSizeAll rather than readSize, because the final
			// ReadExtraSize compares rankListSize with that total. The declared list size
			// therefore covers the count and all entries, but not the size field itself.
			rankingDataSizeAll += readIndex - startReadIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("rankListNum:" + rankListNum + " readSize:" + (readIndex - startReadIndex));
			}
		}
		
		// rankListData
		if (readSize + rankingDataSizeAll < size)
		{
			// Reached only when readSize plus the count's bytes is still below size. Otherwise
			// rankListNum is ignored, the list stays empty, and no per-entry or list-level
			// remainder is passed to ReadExtraSize.
			for (int i = 0; i < rankListNum; i++)
			{
				RankingData rankingData = new RankingData();
				
				startReadIndex = readIndex;
				// Each entry has its own size prefix. The prefix, the entry's bytes and any bytes
				// ReadExtraSize steps over are all added to rankingDataSizeAll, so it tracks the
				// whole list block.
				int rankingDataSize = Util.ReadByteToByte(responseData, ref readIndex);
				rankingDataSizeAll += readIndex - startReadIndex;
				
				int rankingDataReadSize = 0;
				// A fresh RankingData and a zeroed counter per entry keep each entry bounded by
				// its own size. Fields past the end of a short entry stay null or 0.
				rankingData.ReadResponce(responseData, rankingDataSize, ref rankingDataReadSize, ref readIndex);
				rankingDataSizeAll += rankingDataReadSize;
				
				listData[category][type][viewType].Add(rankingData);
				if (UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("rankingData readSize:" + (rankingDataReadSize));
				}
				
				startReadIndex = readIndex;
				
				ConnectObject.ReadExtraSize(rankingDataSize, rankingDataReadSize, ref readIndex);
				
				rankingDataSizeAll += readIndex - startReadIndex;
			}

			startReadIndex = readIndex;
			if (UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("rankingList size:" + rankListSize + " readSize:" + (rankingDataSizeAll));
			}

			// After all entries, the list's declared size is set against what was consumed. For
			// example, with rankListSize 50 and 46 consumed, ReadExtraSize receives 50 and 46.
			ConnectObject.ReadExtraSize(rankListSize, rankingDataSizeAll, ref readIndex);
			
			rankingDataSizeAll += readIndex - startReadIndex;
		}

		// Everything consumed from the count onward reaches the caller's readSize in this one
		// step.
		readSize += rankingDataSizeAll;
	}
	
	/// <summary>
	/// Returns the stored object itself, or null if any of the three keys is missing.
	/// </summary>
	public MyRankingData GetMyRankingData(RankingCategory catedory, RankingType type, RankingViewType viewType)
	{
		// カテゴリ
		if (myData.ContainsKey(catedory))
		{
			// 種別
			if (myData[catedory].ContainsKey(type))
			{
				// 表示種別
				if (myData[catedory][type].ContainsKey(viewType))
				{
					return myData[catedory][type][viewType];
				}
			}
		}
		return null;
	}

	public List<RankingData> GetRankingDataList(RankingCategory catedory, RankingType type, RankingViewType viewType)
	{
		// カテゴリ
		if (listData.ContainsKey(catedory))
		{
			// 種別
			if (listData[catedory].ContainsKey(type))
			{
				// 表示種別
				if (listData[catedory][type].ContainsKey(viewType))
				{
					// The live list is returned, not a copy. The next ReadResponce for the same
					// key empties and refills it in place.
					return listData[catedory][type][viewType];
				}
			}
		}
		return null;
	}

	public void ClearMyRankingData(RankingCategory catedory, RankingType type, RankingViewType viewType)
	{
		// カテゴリ
		if (myData.ContainsKey(catedory))
		{
			// 種別
			if (myData[catedory].ContainsKey(type))
			{
				// 表示種別
				if (myData[catedory][type].ContainsKey(viewType))
				{
					// The key is removed, so a Get after this
					// returns null, the same as for a missing key.
					myData[catedory][type].Remove(viewType);
				}
			}
		}
	}

	public void ClearRankingData(RankingCategory catedory, RankingType type, RankingViewType viewType)
	{
		// カテゴリ
		if (listData.ContainsKey(catedory))
		{
			// 種別
			if (listData[catedory].ContainsKey(type))
			{
				// 表示種別
				if (listData[catedory][type].ContainsKey(viewType))
				{
					// Only the view-type entry is removed; the category and type dictionaries
					// stay. A later ReadResponce for this key creates a new empty list.
					listData[catedory][type].Remove(viewType);
				}
			}
		}
	}
}
