/*
 * Holds a player's room status: game type, room state and last result. ReadResponceData reads
 * three one-byte fields in that order, each only while readSize is below size, adding the bytes
 * consumed to readSize. Init resets all three to their NONE values.
 */
using UnityEngine;
using System.Collections.Generic;

public class InRoomData {

	public enum State {
		NONE,
		IN_ROOM,
		IN_ROOM_BATTLE
	}

	/// <summary>
	/// Zero is the "no game type" value set by Init.
	/// </summary>
	public const int GAME_TYPE_NONE = 0;

	public int gameType { get; private set; }

	public State state { get; private set; }

	public Constants.GameResultType resultType { get; private set; }

	public InRoomData() {
		Init ();
	}

	public void Init() {
		this.gameType = GAME_TYPE_NONE;
		this.state = State.NONE;
		this.resultType = Constants.GameResultType.NONE;
	}

	public void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex) {
		int oldIndex = 0;
		System.Text.StringBuilder sb = null;

		if (Debug.isDebugBuild) {
			sb = new System.Text.StringBuilder();
			sb.AppendLine("=== InRoomData ReadResponceData ===");
		}

		// Stopping early leaves the later fields at their previous values.
		if (readSize < size) {
			oldIndex = readIndex;
			this.gameType = Util.ReadByteToByte (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);
		
			if (Debug.isDebugBuild) {
				sb.AppendLine("gameType:"+gameType+" readSize:"+(readIndex - oldIndex));
			}
		}
		
		if (readSize < size) {
			oldIndex = readIndex;
			// The raw byte is cast without a range check: 0 NONE, 1 IN_ROOM, 2 IN_ROOM_BATTLE.
			this.state = (State)Util.ReadByteToByte (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("state:"+state+" readSize:"+(readIndex - oldIndex));
			}
		}

		if (readSize < size) {
			oldIndex = readIndex;
			// Cast like state, so the byte must use the numbering of Constants.GameResultType.
			this.resultType = (Constants.GameResultType)Util.ReadByteToByte (responseData, ref readIndex);
			readSize += (readIndex - oldIndex);

			if (Debug.isDebugBuild) {
				sb.AppendLine("resultType:"+resultType+" readSize:"+(readIndex - oldIndex));
			}
		}
	}
}
