/*
 * Holds record counters for games GetDataClass maps to the PASSWORD or FRIEND modes; it sets type
 * to FRIEND_PLAY and parses exactly like the base class.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー戦績フレンドプレイデータ
/// </summary>
public class UserRecordFriendPlayData : UserRecordBaseData
{

    public UserRecordFriendPlayData()
    {
        this.type = UserRecordBaseData.Type.FRIEND_PLAY;
    }

    public override void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        base.ReadResponceData (responseData, size, ref readSize, ref readIndex);
    }
}
