/*
 * Keeps the list of files the server reports, parsed from a response block by ReadResponce, and
 * starts a download pass over it. Download runs only when that list is non-empty and
 * downloadEndFlg is true. It releases every held bundle, sets the counters to the list size and
 * starts the StartDownload coroutine. StartDownload waits for Unity's cache system, resolves the
 * save directory with GetAssetResourceSavePath and walks serverDataList. The component lives on a
 * GameObject that `instance` creates on first access and keeps across scene loads.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// アセットバンドル管理クラス
/// </summary>
public class AssetBundleManager : MonoBehaviour
{	
	/// <summary>
	/// サーバデータ
	/// </summary>
	private class ServerData
	{
		// ファイル名
		public string fileName = string.Empty;
		// ファイルサイズ
		public int fileSize = 0;
		// 最終更新日時
		public int fileTime = 0;
	}

	/// <summary>
	/// ローカルに保存されているバージョンファイルのデータ
	/// </summary>
	private class ResVersionData
	{
		// ファイル名
		public string fileName;
		// 最終更新日時
		public long fileTime = 0;
		// バージョン
		public int version = 1;
	}

	/// <summary>
	/// サーババージョンデータリスト
	/// </summary>
	private List<ServerData> serverDataList = new List<ServerData>();
	/// <summary>
	/// ローカル保存バージョンデータ辞書
	/// </summary>
	private Dictionary<string, ResVersionData> dicResVersion = new Dictionary<string, ResVersionData>();
	/// <summary>
	/// Bundles辞書
	/// </summary>
	private Dictionary<string, AssetBundle> dicBundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// 終了フラグ
	/// </summary>
	/// <value><c>true</c> if download end flg; otherwise, <c>false</c>.</value>
	public bool downloadEndFlg { get; private set; }
	/// <summary>
	///ダウンロードしたファイル数
	/// </summary>
	/// <value>The num of download.</value>
	public int downloadNum { get; private set; }
	/// <summary>
	///ダウンロードするファイルの最大数
	/// </summary>
	/// <value>The num of download.</value>
	public int downloadMaxNum { get; private set; }
	/// <summary>
	/// アセットバンドルのファイルの最大数
	/// </summary>
	/// <value>The assetbundle max number.</value>
	public int assetbundleMaxNum { get; private set; }

	/// <summary>
	/// 新しくダウンロードする時にBundleを解放する
	/// </summary>
	private void UnloadBundles()
	{
		// Returns at once when no bundles are held, so a first Download call with an empty
		// dictionary does no work here.
		if((dicBundles == null) || dicBundles.Count == 0)	return;
		AssetBundle ab;
		foreach(var value in dicBundles.Values)
		{
			ab = value;
			// Unload(true) also destroys objects already loaded from each bundle, not just the
			// bundle data; null entries are passed over.
			if(ab != null) ab.Unload(true);
		}
		// Clearing after the loop stops dicBundles from keeping references to bundles that were
		// just unloaded.
		dicBundles.Clear();
	}

	/// <summary>
	/// ダウンロードを開始する
	/// </summary>
	/// <returns>The download.</returns>
	private IEnumerator StartDownload()
	{
		// Waits one frame at a time until Unity's Caching system reports ready, before any path or
		// file handling.
		while(!Caching.ready)
		{
			yield return null;
		}
		string savePath = GetAssetResourceSavePath();
		foreach(ServerData serverData in serverDataList)
		{
			bool dlFlg = false;
		}
	}

	private void ResetLocalSaveResVersion()
	{
	}

	/// <summary>
	/// リスポンスを解析する
	/// </summary>
	/// <param name="responseData">Response data.</param>
	/// <param name="size">Size.</param>
	/// <param name="readIndex">Read index.</param>
	public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
	{
		StringBuilder sb = null;
		if(UnityEngine.Debug.isDebugBuild)
		{
			sb = new StringBuilder();
			sb.AppendLine("=== AssetBundleManager ReadResponce ===");
		}
		int oldIndex = 0;
		int num = 0;

		// サーバファイルの個数数を取得
		if(readSize < size)
		{
			oldIndex = readIndex;
			// The block opens with the entry count; readSize grows by however far the reader moved
			// readIndex. If readSize already equals or exceeds size, num stays 0 and no entries
			// are read.
			num = Util.ReadByteToByte(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine ("num:" + num + " readSize:" + (readIndex - oldIndex));
			}
		}
		// The list is cleared even when no count was read, so an empty block drops any earlier
		// server data.
		serverDataList.Clear();
		for(int i=0; i<num; ++i)
		{
			if(readSize < size)
			{
				oldIndex = readIndex;
				// Each entry has its own length resSize, and readSize2 counts the bytes used
				// inside it. Each field is read only while readSize2 < resSize, so a short entry
				// keeps the ServerData defaults (empty name, zero size and time).
				int resSize = Util.ReadByteToInt(responseData, ref readIndex);
				readSize += readIndex - oldIndex;
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("resSize:" + resSize + " readSize:" + (readIndex - oldIndex));
				}
				int readSize2 = 0;
				ServerData serverData = new ServerData();

				if(readSize2 < resSize)
				{
					oldIndex = readIndex;
					serverData.fileName = Util.ReadByteToString(responseData, ref readIndex);
					readSize2 += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("fileName:" + serverData.fileName + " readSize:" + (readIndex - oldIndex));
					}
				}
				if(readSize2 < resSize)
				{
					oldIndex = readIndex;
					serverData.fileSize = Util.ReadByteToInt(responseData, ref readIndex);
					readSize2 += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("fileSize:" + serverData.fileSize + " readSize:" + (readIndex - oldIndex));
					}
				}
				if(readSize2 < resSize)
				{
					oldIndex = readIndex;
					serverData.fileTime = Util.ReadByteToInt(responseData, ref readIndex);
					readSize2 += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("fileTime:" + serverData.fileTime + " readSize:" + (readIndex - oldIndex));
					}
				}
				serverDataList.Add(serverData);

				oldIndex = readIndex;
				// ReadExtraSize gets the entry length and the bytes used so far, and any move it
				// makes to readIndex is counted. Example: resSize 20, fields use 14 bytes, the
				// call moves 6, so readSize2 is 20 and readSize grows by 20.
				ConnectObject.ReadExtraSize(resSize, readSize2, ref readIndex);
				readSize2 += readIndex - oldIndex;
				readSize += readSize2;
			}
		}
		if(UnityEngine.Debug.isDebugBuild)
		{
			sb.AppendLine("Parse AssetBundleManager size:" + size + " readSize:" + readSize);
			Debug.Log(sb.ToString());
		}
		oldIndex = readIndex;
		// The same check is done at block level: size and total consumed go to ReadExtraSize, and
		// its advance is added to readSize before the caller goes on from readIndex.
		ConnectObject.ReadExtraSize(size, readSize, ref readIndex);
		readSize += readIndex - oldIndex;
	}

	/// <summary>
	/// ダウンロード開始
	/// </summary>
	public void Download()
	{
		// Needs a parsed list and downloadEndFlg true. The flag is set to false at once, so
		// further calls return early until it is true again.
		if(this.serverDataList.Count == 0)	return;
		if(!downloadEndFlg)	return;
		downloadEndFlg = false;

		// アセットバンドルのdestroy
		UnloadBundles();
		// Runs after the bundles are unloaded so that assets they held, now unreferenced, can be
		// freed.
		Resources.UnloadUnusedAssets();
		// ダウンロードカウント初期化
		downloadNum = 0;
		// Both maximums are taken from the same list size at the start of each pass.
		downloadMaxNum = this.serverDataList.Count;
		assetbundleMaxNum = this.serverDataList.Count;
		// ダウンロード開始
		StartCoroutine(StartDownload());
	}

	/// <summary>ダウンロードキャッシュをクリアする
	/// </summary>
	public void ClearCacheFile()
	{
		// Clears Unity's own asset bundle cache; it does not touch the directory from
		// GetAssetResourceSavePath.
		Caching.CleanCache();
	}

	/// <summary>
	/// アセット保存場所取得
	/// </summary>
	/// <returns>保存場所</returns>
	public static string GetAssetResourceSavePath()
	{
		// The directory under persistentDataPath is created if missing, and the path is returned
		// with a trailing slash so callers can append file names directly.
		string savePath = Application.persistentDataPath + "/hanafuda_vs/assets";
		if(!Directory.Exists(savePath))
        {
			if(UnityEngine.Debug.isDebugBuild)
			{
				UnityEngine.Debug.Log("Create Assets Directory path:" + savePath);
			}
            Directory.CreateDirectory(savePath);
        }
		return savePath + "/";
	}

	/// <summary>
	/// シングルトン
	/// </summary>
	private static AssetBundleManager _instance;
	public static AssetBundleManager instance
	{
		get
		{
			// Creates the GameObject and component on first use; DontDestroyOnLoad on the
			// component keeps its GameObject alive across scene loads.
			if(_instance == null)
			{
				GameObject o = new GameObject("AssetBundleManager");
				_instance = o.AddComponent<AssetBundleManager>();
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}
	}
}
