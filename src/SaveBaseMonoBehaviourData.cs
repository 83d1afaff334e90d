/*
 * Lets a MonoBehaviour persist its own binary data in PlayerPrefs under label plus the .version,
 * .body and .crc keys. A subclass sets label and version in OnInit and supplies OnSetDefault,
 * OnWrite and OnRead. Save stores the OnWrite bytes as Base64 together with their CRC32. Load
 * checks that CRC before passing the bytes and the stored version to OnRead. Missing or mismatched
 * data is replaced by defaults and saved at once, and data stored under another version is saved
 * again after reading.
 */
using UnityEngine;
using System;
using System.IO;

public class SaveBaseMonoBehaviourData : MonoBehaviour
{
	// セーブのキー
	private const string SAVE_KEY_VERSION = ".version";
	private const string SAVE_KEY_BODY    = ".body";
	private const string SAVE_KEY_CRC     = ".crc";

	// ラベル
	protected string label = string.Empty;

	// バージョン
	protected string version = string.Empty;

	// コンストラクタ
	protected SaveBaseMonoBehaviourData()
	{
		// OnInit is called from the constructor, so label and version are set before any Load.
		OnInit();
	}

	// 初期化処理
	protected virtual void OnInit()
	{
	}

	// デフォルトの設定
	protected virtual void OnSetDefault()
	{
	}

	// 書き込み処理
	protected virtual void OnWrite(BinaryWriter w)
	{
	}

	// 読み込み処理
	protected virtual void OnRead(BinaryReader r ,string readVersion)
	{
	}

	// ロード
	public void Load()
	{
		// ラベルとバージョンが空の場合エラー
		if (string.IsNullOrEmpty(label) || string.IsNullOrEmpty(version))
		{
			if (Debug.isDebugBuild)
			{
				DebugProgressInfo.instance.AppendLine("[Load] error label:" + label + " version:" + version, true);
			}
			// Returning here leaves the subclass fields as they were; nothing is read or
			// defaulted.
			return;
		}

		string loadVersion = PlayerPrefs.GetString(label + SAVE_KEY_VERSION);
		string loadBody = PlayerPrefs.GetString(label + SAVE_KEY_BODY);
		string loadCRC = PlayerPrefs.GetString(label + SAVE_KEY_CRC);

		//-------------------------------------------------
		// 保存データがない場合は初期設定
		if (string.IsNullOrEmpty(loadVersion) && string.IsNullOrEmpty(loadBody) && string.IsNullOrEmpty(loadCRC))
		{
			// Missing data is defaulted and saved without a debug log, so the next Load reads a
			// stored body.
			OnSetDefault();
			Save();
			return;
		}

		//-------------------------------------------------
		// バイナリ化
		byte[] loadBodyBinary = Convert.FromBase64String(loadBody);

		// CRCチェック
		if (CRC32.getCRC(loadBodyBinary) != long.Parse(loadCRC))
		{
			if (Debug.isDebugBuild)
			{
				DebugProgressInfo.instance.AppendLine("[Load] crc error label:" + label + " version:" + version, true);
			}
			// On a CRC mismatch the stored body is overwritten by the defaults.
			OnSetDefault();
			Save();
			return;
		}

		//-------------------------------------------------
		// 読み込み
		using (MemoryStream ms = new MemoryStream(loadBodyBinary))
		{
			using (BinaryReader r = new BinaryReader(ms))
			{
				// The stream holds only the body bytes, so OnRead must consume them in the order
				// OnWrite wrote them.
				OnRead(r, loadVersion);
			}
		}

		//-------------------------------------------------
		// バージョン違いは新しいバージョンでSAVE
		if (this.version != loadVersion)
		{
			// Re-saving writes the current version string, so this branch runs once per version
			// change.
			Save();
		}
	}

	// セーブ
	public void Save()
	{
		if (string.IsNullOrEmpty(label) || string.IsNullOrEmpty(label))
		{
			if (Debug.isDebugBuild)
			{
				DebugProgressInfo.instance.AppendLine("[Save] error label:" + label + " version:" + version, true);
			}
			return;
		}

		using (MemoryStream ms = new MemoryStream())
		{
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				OnWrite(w);

				// バイナリ化
				byte[] saveBodyBinary = ms.ToArray();
				string body = Convert.ToBase64String(saveBodyBinary);

				PlayerPrefs.SetString(label + SAVE_KEY_VERSION, version);
				PlayerPrefs.SetString(label + SAVE_KEY_BODY, body);
				// Version, body and CRC are set together and flushed by PlayerPrefs.Save, so the
				// three keys describe the same data.
				PlayerPrefs.SetString(label + SAVE_KEY_CRC, CRC32.getCRC(saveBodyBinary).ToString());
				PlayerPrefs.Save();
			}
		}
	}
}
