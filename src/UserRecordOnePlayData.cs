/*
 * Holds record counters for games GetDataClass maps to the OFFLINE mode; it sets type to ONE_PLAY
 * and parses exactly like the base class.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー戦績一人用プレイデータ
/// </summary>
public class UserRecordOnePlayData : UserRecordBaseData
{

    public UserRecordOnePlayData()
    {
        this.type = UserRecordBaseData.Type.ONE_PLAY;
    }

    public override void ReadResponceData(List<byte> responseData, int size, ref int readSize, ref int readIndex)
    {
        base.ReadResponceData (responseData, size, ref readSize, ref readIndex);
    }
}
