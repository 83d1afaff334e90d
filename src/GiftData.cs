/*
 * Holds one gift record (id, date, message) decoded from a server byte response. ReadResponce
 * reads each field in a fixed order only while readSize is below size, advancing readIndex and
 * adding the bytes consumed to readSize. It then passes size and readSize to
 * ConnectObject.ReadExtraSize, and any further advance of readIndex is added to readSize as well.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftData {

	public int id { get; private set; }

	public string date { get; private set; }

	public string message { get; private set; }

	/// <summary>
	/// The default arguments give an empty record with id -1.
	/// </summary>
	public GiftData(int id = -1, string date = "", string message = "") {
		this.id = id;
		this.date = date;
		this.message = message;
	}

	public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex) {
		int oldIndex = 0;
		System.Text.StringBuilder sb = null;

		if (Debug.isDebugBuild) {
			sb = new System.Text.StringBuilder();
			sb.AppendLine("=== GiftData ReadResponce ===");
		}

		// When size is already used up, a field is not read and keeps its previous value.
		if (readSize < size) {
			oldIndex = readIndex;
			id = Util.ReadByteToInt(responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("id:"+id+" readSize:"+(readIndex - oldIndex));
			}
		}
			
		if (readSize < size) {
			oldIndex = readIndex;
			date = Util.ReadByteToString(responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("date:"+date+" readSize:"+(readIndex - oldIndex));
			}
		}

		if (readSize < size) {
			oldIndex = readIndex;
			message = Util.ReadByteToString(responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("message:"+message+" readSize:"+(readIndex - oldIndex));
			}

		}

		oldIndex = readIndex;
		ConnectObject.ReadExtraSize (size, readSize, ref readIndex);
		readSize += (readIndex - oldIndex);
	}
}
