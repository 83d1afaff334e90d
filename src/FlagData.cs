/*
 * Stores on/off states sent by the server, keyed by trigger ID, in a lazily created singleton.
 * ReadResponce fills the dictionary from a count-prefixed list of length-prefixed entries.
 * CheckServerFlg answers lookups, sending REVIEW through CheckServerFlgReview. That check reports
 * OFF once SetReservReview has been called, whatever the server sent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// サーバからのフラグ状態管理クラス
/// </summary>
public class FlagData
{	
	/// <summary>
	/// フラグ情報辞書
	/// </summary>
	private Dictionary<Constants.ServerFlgTrgID, Constants.FlagState> dicServerFlg
		= new Dictionary<Constants.ServerFlgTrgID, global::Constants.FlagState>();

	/// <summary>
	/// 今回レビューのフラグが立っていても立たないようにする用のフラグ
	/// </summary>
	public bool reservReviewFlg{ get; private set; }

	/// <summary>
	/// The private constructor means instances come only from `instance`.
	/// </summary>
	private FlagData()
	{
		reservReviewFlg = false;
	}
		
	/// <summary>
	/// レスポンスデータ読み込み
	/// </summary>
	public void ReadResponce(List<byte> responseData, int size, ref int readSize, ref int readIndex)
	{
		StringBuilder sb = null;
		if(UnityEngine.Debug.isDebugBuild)
		{
			sb = new StringBuilder();
			sb.AppendLine("=== FlagData ReadResponce ===");
		}
		int oldIndex = 0;
		// フラグファイルの個数数を取得する
		int flgNum = 0;
		if(readSize < size)
		{
			oldIndex = readIndex;
			// Reads the entry count; if the block has no bytes left, flgNum stays 0.
			flgNum = Util.ReadByteToByte(responseData, ref readIndex);
			readSize += readIndex - oldIndex;
			if(UnityEngine.Debug.isDebugBuild)
			{
				sb.AppendLine("num:" + flgNum + " readSize:" + (readIndex - oldIndex));
			}
		}

		// Only this single check gates the loop. Inside it the per-entry size prefix is read
		// without checking the block size again.
		if(readSize < size)
		{
			for(int i=0; i<flgNum; ++i)
			{
				int readFlgSize = 0;
				// 各フラグのサイズを取得する
				oldIndex = readIndex;
				// flgSize limits the entry's own fields through readFlgSize. With flgSize 0,
				// neither field is read, and NONE is stored as OFF.
				int flgSize = Util.ReadByteToByte(responseData, ref readIndex);
				readSize += readIndex - oldIndex;
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("flgSize:" + flgSize + " readSize:" + (readIndex - oldIndex));
				}
				Constants.ServerFlgTrgID trgId = Constants.ServerFlgTrgID.NONE;
				Constants.FlagState flg = Constants.FlagState.OFF;
				// トリガーID
				if(readFlgSize < flgSize)
				{
					oldIndex = readIndex;
					int tmpTrgId = Util.ReadByteToByte(responseData, ref readIndex);
					// The byte is cast without a range check, so an unlisted number is kept as an
					// enum value and stored under that key.
					trgId = (global::Constants.ServerFlgTrgID)tmpTrgId;
					readFlgSize += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("tmpTrgId:" + tmpTrgId + " trgId:" + trgId + " readSize:" + (readIndex - oldIndex));
					}
				}
				// フラグ
				if(readFlgSize < flgSize)
				{
					oldIndex = readIndex;
					flg = (global::Constants.FlagState)Util.ReadByteToByte(responseData, ref readIndex);
					readFlgSize += readIndex - oldIndex;
					if(UnityEngine.Debug.isDebugBuild)
					{
						sb.AppendLine("flg:" + flg + " readSize:" + (readIndex - oldIndex));
					}
				}
				
				// フラグ状態情報を保存する
				if(dicServerFlg.ContainsKey(trgId))
				{
					// A repeated ID in one response overwrites the earlier one. The dictionary is
					// never cleared, so IDs missing from a later response keep their last state.
					dicServerFlg[trgId] = flg;
				}
				else
				{
					dicServerFlg.Add(trgId, flg);
				}
				
				// サイズの分だけindexを進める
				oldIndex = readIndex;
				
				if(UnityEngine.Debug.isDebugBuild)
				{
					sb.AppendLine("flagData size:" + flgSize + " readSize:" + readFlgSize);
				}

				// Advances past bytes beyond the known fields; readSize adds readFlgSize
				// and these skipped bytes.
				ConnectObject.ReadExtraSize(flgSize, readFlgSize, ref readIndex);
				readSize += readFlgSize + (readIndex - oldIndex);
			}
		}

		if(UnityEngine.Debug.isDebugBuild)
		{
			sb.AppendLine("size:" + size + " readSize:" + readSize);
			Debug.Log(sb.ToString());
		}
	}
	
	/// <summary>
	/// フラグを調べる
	/// </summary>
	/// <returns>The server flg.</returns>
	/// <param name="trgId">Trigger id.</param>
	public Constants.FlagState CheckServerFlg(Constants.ServerFlgTrgID trgId)
	{
		// REVIEW is routed separately so the suppression flag applies to it.
		if(trgId == Constants.ServerFlgTrgID.REVIEW)
		{
			return CheckServerFlgReview();
		}
		// An ID the server never sent reads as OFF.
		return dicServerFlg.ContainsKey(trgId) ? dicServerFlg[trgId] : Constants.FlagState.OFF;
	}
	
	/// <summary>レビューを省いてフラグを調べる
	/// </summary>
	/// <returns>The server flg review.</returns>
	public Constants.FlagState CheckServerFlgReview()
	{
		// ON only if the server stored REVIEW as ON and suppression is not set. Example: stored ON
		// after SetReservReview gives OFF.
		return (dicServerFlg.ContainsKey(Constants.ServerFlgTrgID.REVIEW) &&
		        dicServerFlg[Constants.ServerFlgTrgID.REVIEW] == Constants.FlagState.ON &&
				!reservReviewFlg) ? Constants.FlagState.ON :  Constants.FlagState.OFF;
	}

	/// <summary>
	/// レビューを省くフラグを立てる
	/// </summary>
	public void SetReservReview()
	{
		// One-way: nothing in this class sets the flag back to false after construction.
		reservReviewFlg = true;
	}
			
    /// <summary>
	/// シングルトン取得
	/// </summary>
	/// <value>The instance.</value>
	private static FlagData _instance;
	public static FlagData instance
	{
		get
		{
			if(_instance == null)
			{
				// Created on first access and kept for the life of the process.
				_instance = new FlagData();
			}
			return _instance;
		}
	}
}
