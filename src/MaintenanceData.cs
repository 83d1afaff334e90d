/*
 * Lazily created singleton describing server maintenance: its type and start and end dates as
 * strings. DEFAULT_MAINTENANCE_MSG supplies a fixed message for each type. ReadResponceData reads
 * the type as one byte and then the two dates, each only while readSize is below size. In debug
 * builds it logs the values read and the final size and readSize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MaintenanceData {

	/// <summary>
	/// Every Type value has an entry, so indexing with any defined type succeeds.
	/// </summary>
	public static readonly Dictionary<Type,string> DEFAULT_MAINTENANCE_MSG = new Dictionary<Type, string>() {
		{Type.NONE,"メンテナンス中です。\n大変申し訳ありませんが、\nメンテンナス終了まで\nお待ちください。"},
		{Type.ROUTINE,"定期メンテナンス中です。\n大変申し訳ありませんが、\nメンテンナス終了まで\nお待ちください。"},
		{Type.EMERGENCY,"緊急メンテナンス中です。\n大変申し訳ありませんが、\nメンテンナス終了まで\nお待ちください。"}};

	/// <summary>
	/// Read from the response as a raw byte: 0 NONE, 1 ROUTINE, 2 EMERGENCY.
	/// </summary>
	public enum Type {
		NONE,
		ROUTINE,
		EMERGENCY
	};

	private static MaintenanceData _instance = null;

	public static MaintenanceData instance {
		get {
			if (_instance == null) {
				_instance = new MaintenanceData ();
			}
			return _instance;
		}
	}

	public Type type { get; private set; }
	public string startDate { get; private set; }
	public string endDate { get; private set; }

	private MaintenanceData() {
		Init ();
	}

	private void Init() {
		this.type = Type.NONE;
		this.startDate = string.Empty;
		this.endDate = string.Empty;
	}

	public void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex) {
		int oldIndex = 0;
		System.Text.StringBuilder sb = null;

		if (Debug.isDebugBuild) {
			sb = new System.Text.StringBuilder();
			sb.AppendLine("=== MaintenanceData ReadResponceUserData ===");
		}

		if (readSize < size) {
			oldIndex = readIndex;
			this.type = (Type)Util.ReadByteToByte (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("type:"+type+" readSize:"+(readIndex - oldIndex));
			}
		}else {
			// When there is no room even for the type, the same guard also skips both dates, so
			// the object ends with type NONE and empty dates.
			Init ();
		}

		if (readSize < size) {
			oldIndex = readIndex;
			// Dates stay as the strings sent; nothing here parses them.
			this.startDate = Util.ReadByteToString (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("startDate:"+startDate+" readSize:"+(readIndex - oldIndex));
			}
		}

		if (readSize < size) {
			oldIndex = readIndex;
			this.endDate = Util.ReadByteToString (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("endDate:"+endDate+" readSize:"+(readIndex - oldIndex));
			}
		}

		// Shows size next to readSize so a mismatch in the consumed length is visible in debug
		// logs.
		if (Debug.isDebugBuild) {
			sb.AppendLine("size:" + size + " readSize:" + readSize);
			Debug.Log (sb.ToString ());
		}
	}
}
