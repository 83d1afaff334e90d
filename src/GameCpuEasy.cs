/*
 * Easy CPU that mixes a coin flip with the base helpers: each card choice takes one of two simple
 * rules at random, and it always calls koi-koi.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCpuEasy : GameCpuBase {
	public GameCpuEasy() : base(){}

    /// <summary>
    /// 場から取る札をだす
    /// </summary>
    public override CardObject SelectTakeOutCard(
		  List<CardObject> handCards													// 手持ちの札
		, List<CardObject> fieldCards													// 場の札
		, Dictionary<CardObject.CardType, List<CardObject>> dicGetCards		// 取得した札
	){
		// 場に置くか取るかわからない場合ロジック
		CardObject card = null;

		// Random.Range(0, 2) yields 0 or 1, so half the time it tries a card that takes nothing,
		// falling back to the first hand card when every card matches.
		if(UnityEngine.Random.Range(0, 2) == 0){
			// 基本的に取る可能性のない弱いロジック
			card = SelectTakeOutNoneMatchCard(handCards, fieldCards);

			// なければとれるカードを出す
			if(card == null){
				card = SelectTakeOutOrderCard(handCards);
			}
		}else{
			// とれるカードを出す
			card = SelectTakeOutOrderCard(handCards);
		}

		return card;
	}

	/// <summary>
	/// 場から複数取れる場合にいずれかの札を選ぶ場合のロジック
	/// 札はすでに査定済み
	/// </summary>
	public override CardObject SelectMaltiMatchingFieldCard(
		List<CardObject> matchingCards
	){
		// Picks the lowest-ranked matching card or the first one, with equal odds.
		CardObject card = null;

		// どれをとるかわからない場合ロジック
		if(UnityEngine.Random.Range(0, 2) == 0){
			// 弱い札をとる
			card = SelectMaltiMatchingBadFieldCard(matchingCards);
		}else{
			// 単純に場に置いたものをとる
			card = SelectMaltiMatchingOrderFieldCard(matchingCards);
		}

		return card;
	}

	/// <summary>
	/// こいこいするかどうか
	/// </summary>
	public override bool CheckKoiKoi(List<CardObject> handCards, int totalPoint){
		// 常にこいこいする
		return CheckKoiKoiAlways();
	}
}
