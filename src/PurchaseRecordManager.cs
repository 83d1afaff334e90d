/*
 * Keeps purchase records in memory, keyed by transaction ID, and persists them through the
 * SaveBaseData PlayerPrefs scheme. The single instance is created on first access. Its base
 * constructor runs OnInit, which sets the save label and version. This constructor then calls
 * Load, which either fills the dictionary through OnRead or writes a default save. ReadResponce
 * parses a transaction ID out of a server response and passes a record with an empty receipt and
 * parameter to Add. Nothing here calls Save after Add or Remove, so callers must save for changes
 * to reach storage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

// 購入レコード管理クラス
public class PurchaseRecordManager : SaveBaseData
{
	// 購入レコード
    public class PurchaseRecord
    {
		// コンストラクタ
		public PurchaseRecord()
		{
		}

		// コンストラクタ
		public PurchaseRecord(int articleId, string transactionId, string receipt, string param)
		{
			this.articleId = articleId;
			this.transactionId = transactionId;
			this.receipt = receipt;
			this.param = param;
		}
		
		// 書き込み
		public void OnWrite(BinaryWriter w)
		{
			// The body has no field tags, so this order must match OnRead exactly: an int, then
			// three length-prefixed strings as BinaryWriter writes them. The strings must not be
			// null, because BinaryWriter.Write(string) throws on null.
			w.Write(articleId);
			w.Write(transactionId);
			w.Write(receipt);
			w.Write(param);
		}

		// 読み込み
		public void OnRead(BinaryReader r)
		{
			articleId = r.ReadInt32();
			transactionId = r.ReadString();
			receipt = r.ReadString();
			param = r.ReadString();
		}

		// 商品ID
		public int articleId = 0;

		// 購入ID
		public string transactionId = string.Empty;

		// レシート
		public string receipt = string.Empty;

		// パラメータ
		public string param = string.Empty;
	}
	
    private static PurchaseRecordManager _instance;

	// セーブデータのラベル
	private const string SAVE_DATA_LABEL = "PURCHASE_RECORD_MANAGER";

	// セーブデータのバージョン
	private const string SAVE_DATA_VERSION = "1";

	// 最後に購入したトランザクションID
	public string lastTransactionId {
		get;
		private set;
	}

    // トランザクションIDと購入レコードの辞書型
    private Dictionary<string, PurchaseRecord> dicPurchaseRecords = new Dictionary<string, PurchaseRecord>();

    /// <summary>
    /// Private, so instances come only from the instance property. Load here relies on label and
    /// version already being set by OnInit, which the base constructor has run.
    /// </summary>
    private PurchaseRecordManager()
    {
        Load();
    }

    public static PurchaseRecordManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PurchaseRecordManager();
            }
            return _instance;
        }
    }
	
	// 初期化
	protected override void OnInit()
	{
		label = SAVE_DATA_LABEL;
		version = SAVE_DATA_VERSION;

		OnSetDefault();
	}
	
	// デフォルト化
	protected override void OnSetDefault()
	{
		lastTransactionId = string.Empty;
	}
	
	// 書き込み
	protected override void OnWrite(BinaryWriter w)
	{
		// The count goes first so OnRead knows how many key and record pairs follow, and each key
		// is written just before its record.
		w.Write(dicPurchaseRecords.Count);
		foreach(KeyValuePair<string,PurchaseRecord> pair in dicPurchaseRecords)
		{
			w.Write(pair.Key);

			pair.Value.OnWrite(w);
		}
	}
	
	// 読み込み
	protected override void OnRead(BinaryReader r, string readVersion)
	{
		// Clearing first makes the loaded records replace what is in memory rather than merge with
		// it.
		dicPurchaseRecords.Clear();
		int num = r.ReadInt32();
		for(int i = 0; i < num; i++)
		{
			string id = r.ReadString();

			PurchaseRecord record = new PurchaseRecord();
			record.OnRead(r);

			dicPurchaseRecords.Add(id, record);
		}
	}

	// 返答データの読み込み
	public void ReadResponce(int articleId, List<byte> responseData, int size, ref int readSize, ref int readIndex)
	{
		StringBuilder sb = null;
		if (Debug.isDebugBuild)
		{
			sb = new StringBuilder();
			sb.AppendLine("=== PurchaseRecordManager ReadResponce ===");
		}

		//=============================================================
		int startReadIndex = 0;

		// トランザクションID
		if (readSize < size)
		{
			// With size 0, or with readSize already at size, no ID is read and no record is added.
			startReadIndex = readIndex;
			
			string transactionId = Util.ReadByteToString(responseData, ref readIndex);

			// readSize grows by the bytes the string read consumed, which keeps the caller's
			// running total in step with readIndex.
			readSize += readIndex - startReadIndex;

			if (Debug.isDebugBuild)
			{
				sb.AppendLine("transactionId:" + transactionId + " readSize:" + (readIndex - startReadIndex));
			}

			//---------------------------------------------------------
			PurchaseRecord record = new PurchaseRecord(articleId, transactionId, string.Empty, string.Empty);
			// Add drops the record if articleId is zero or negative or if the ID came back empty,
			// so such a response leaves the records unchanged.
			Add(record);
		}

		if (Debug.isDebugBuild)
		{
			sb.AppendLine("size:" + size + " readSize:" + readSize);
			Debug.Log(sb.ToString());
		}

		startReadIndex = readIndex;
		
		// ReadExtraSize is given the declared size and the bytes consumed so far and may move
		// readIndex. Any movement it makes is added to readSize as well.
		ConnectObject.ReadExtraSize(size, readSize, ref readIndex);

		readSize += readIndex - startReadIndex;
	}

    // 購入レコードの追加
    public void Add(PurchaseRecord record)
    {
        if (record.articleId <= 0) return;
        if (string.IsNullOrEmpty(record.transactionId)) return;

        // A transaction ID that is already present is overwritten, so a repeated response replaces
        // its record instead of duplicating it.
        if (dicPurchaseRecords.ContainsKey(record.transactionId))
        {
            dicPurchaseRecords[record.transactionId] = record;
        }
        else
        {
            dicPurchaseRecords.Add(record.transactionId, record);
        }

        // lastTransactionId changes only for accepted records. OnWrite does not store it, so after
        // a reload it holds the empty value that OnSetDefault gave it.
        lastTransactionId = record.transactionId;
    }

	// 購入レコードの取得
	public PurchaseRecord Get(string transactionId)
	{
		if (dicPurchaseRecords.ContainsKey(transactionId))
		{
			return dicPurchaseRecords[transactionId];
		}
		return null;
	}

	// 購入レコードの削除
	public void Remove(string transactionId)
	{
		if (dicPurchaseRecords.ContainsKey(transactionId))
		{
			dicPurchaseRecords.Remove(transactionId);
		}
	}

    // あるアイテムのレシートが空の伝票を1つだけ返す
    public PurchaseRecord GetPrepareRecord(int articleId)
    {
        // If several records qualify, which one comes back follows the dictionary's enumeration
        // order. Records made by ReadResponce have an empty receipt and so qualify until they are
        // replaced by one carrying a receipt.
        foreach (PurchaseRecord record in dicPurchaseRecords.Values)
        {
            if (record.articleId == articleId)
            {
                if (string.IsNullOrEmpty(record.receipt))
                {
                    return record;
                }
            }
        }

        return null;
    }

    public List<PurchaseRecord> GetPurchaseRecordList()
    {
        // A new list is built on each call, so callers can add or remove entries without touching
        // the dictionary. The record objects themselves are shared.
        return new List<PurchaseRecord>(dicPurchaseRecords.Values);
    }
}
