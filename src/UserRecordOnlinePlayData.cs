/*
 * Holds record counters for games GetDataClass maps to the ONLINE mode; it sets type to
 * ONLINE_PLAY and parses exactly like the base class.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー戦績オンラインプレイデータ
/// </summary>
public class UserRecordOnlinePlayData : UserRecordBaseData
{

    public UserRecordOnlinePlayData()
    {
        this.type = UserRecordBaseData.Type.ONLINE_PLAY;
    }

    public override void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        base.ReadResponceData (responseData, size, ref readSize, ref readIndex);
    }
}
