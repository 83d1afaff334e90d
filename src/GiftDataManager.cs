/*
 * Lazily created singleton that keeps gifts keyed by id, rebuilt from a server response.
 * ReadResponce reads a one-byte count. For each gift it then reads an int size prefix and has
 * GiftData read that many bytes, and every byte consumed, prefix included, is added to the outer
 * readSize. Other code reads and prunes the same dictionary through the getters and
 * RemoveGiftData.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftDataManager {

	private static GiftDataManager _instance = null;
	public static GiftDataManager instance {
		get {
			if(_instance == null) {
				_instance = new GiftDataManager();
			}
			return _instance;
		}
	}

	private Dictionary<int,GiftData> dicGift = new Dictionary<int,GiftData>();

	public GiftDataManager() {
	}

	public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex) {
		int oldIndex = 0;
		int roop = 0;
		System.Text.StringBuilder sb = null;

		if (Debug.isDebugBuild) {
			sb = new System.Text.StringBuilder();
			sb.AppendLine("=== GiftDataManager ReadResponce ===");
		}
	
		if (readSize < size) {
			oldIndex = readIndex;
			roop = (int)Util.ReadByteToByte (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("num:"+roop+" readSize:"+(readIndex - oldIndex));
			}

			// The old gifts are cleared only once a count has been read; if size was already used
			// up, the previous set is kept.
			dicGift.Clear();
			for (int i = 0; i < roop; i++) {
				oldIndex = readIndex;
				int extraSize = Util.ReadByteToInt(responseData, ref readIndex);
				readSize += (readIndex - oldIndex);
				// Each gift counts its own progress from 0 against its own extraSize, separately
				// from the outer readSize.
				int innerReadSize = 0;
				GiftData giftData = new GiftData();
				oldIndex = readIndex;
				giftData.ReadResponce (responseData, extraSize, ref innerReadSize, ref readIndex);
				readSize += (readIndex - oldIndex);
				// Dictionary.Add throws ArgumentException if two gifts in one response share an
				// id.
				dicGift.Add (giftData.id, giftData);
			}
		}

		oldIndex = readIndex;
		ConnectObject.ReadExtraSize (size, readSize, ref readIndex);
		readSize += (readIndex - oldIndex);
	}

	public Dictionary<int,GiftData> GetGiftData() {
		return dicGift;
	}

	/// <summary>
	/// Returns the gift under the first key in the dictionary's enumeration order, or null when
	/// there are no gifts.
	/// </summary>
	public GiftData GetHeadGiftData() {
		if (dicGift.Count > 0) {
			List<int> keyList = new List<int> (dicGift.Keys);
			return dicGift [keyList [0]];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Removing an id that is not present does nothing.
	/// </summary>
	public void RemoveGiftData(int id) {
		if (dicGift.ContainsKey(id)) {
			dicGift.Remove(id);
		}
	}
}
