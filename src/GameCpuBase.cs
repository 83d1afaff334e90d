/*
 * Base strategy for a CPU opponent in the koi-koi card game. The protected helpers each pick a
 * card from the hand or from several matching field cards by one rule, or decide whether to call
 * koi-koi, and the public virtual methods choose which helpers to use. Here the virtuals play the
 * first hand card, take the first matching field card and always call koi-koi; subclasses override
 * them. Init must run first to set the gender, index and a display name drawn from the static name
 * pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GameCpuBase {
	public enum GenderType{
		MAN	= 0
	  , WOMAN = 1
	}
	/// <summary>
	/// Name pool per gender, 17 male and 15 female entries; Init indexes it with the CPU's index.
	/// </summary>
	private static readonly Dictionary<GenderType, List<string>> CPU_NAME_LIST
		= new Dictionary<GenderType, List<string>>{
			{ GenderType.MAN, new List<string>{
				"アキラ", "ヒデ", "ツヨシ", "サトシ", "ユウスケ", "マサハル", "タカヒロ", "ヒカル"
			  , "ショウ", "モトオ", "マサヒロ", "アツシ", "ヒロアキ", "カズナリ", "ジュン", "ヒロ"
			  , "ケイスケ"
			}},
			{ GenderType.WOMAN, new List<string>{
				"ユキ", "カナコ", "マリ", "アヤカ", "リノ", "レイナ", "マリコ", "マユ"
			  , "ナツミ", "クミ", "ユウコ", "マキ", "アツコ", "ナミエ", "アユミ"
			}}
		};

	// Individual properties
	public	GenderType		genderType	{get; protected set;}	// 性別
	/// <summary>
	/// Position in the name pool for genderType; Init replaces an out-of-range value with a random
	/// one.
	/// </summary>
	public	int				index		{get; protected set;}	// インデックス
	public	string			name		{get; protected set;}	// 名前

	// =============================================
	// 選択系
	// =============================================
	/// <summary>
	/// 場から札を取る基本ロジック
	/// </summary>
	protected CardObject SelectTakeOutOrderCard(
    	List<CardObject> handCards	// 手札リスト
	){
		// Throws on an empty hand, since it reads element zero.
		return handCards[0];
	}

	/// <summary>
	/// 場から札を取らずに出すロジック
	/// </summary>
	protected CardObject SelectTakeOutNoneMatchCard(
    	List<CardObject> handCards		// 手札リスト
	  , List<CardObject> fieldCards		// 場の札リスト
	){
		// Stays null when every hand card shares a month with some field card, or when the hand is
		// empty.
		CardObject card = null;

		// Returns the first hand card, in list order, whose month matches no field card; for
		// example hand months 3 and 5 against field months 5 and 8 pick the month-3 card.
		foreach(CardObject handCard in handCards){
			// 場札に同じ月の札があるかどうか
			bool sameFlg = false;
			foreach(CardObject fieldCard in fieldCards){
				if(handCard.cardInfo.month != fieldCard.cardInfo.month){
					continue;
				}

				sameFlg = true;
				break;
			}
			if(sameFlg){
				continue;
			}

			card = handCard;
			break;
		}

		return card;
	}

	/// <summary>
	/// 場から取り易い札を取るロジック
	/// </summary>
	protected CardObject SelectTakeOutMatchCard(
    	List<CardObject> handCards		// 手札リスト
	  , List<CardObject> fieldCards		// 場の札リスト
	  , bool goodFlg = true				// 弱いカードを選択するロジック true or false
	){
		CardObject takeOutCard = null;
		CardObject posCard = null;

		// Walks every hand and field pair with equal months. With goodFlg false it returns the
		// first such hand card. Otherwise it keeps the hand card of highest cardType, a later
		// equal one replacing the earlier, and posCard records the field card it was paired with.
		foreach(CardObject handCard in handCards){
			foreach(CardObject fieldCard in fieldCards){
				if(handCard.cardInfo.month != fieldCard.cardInfo.month){
					continue;
				}

				// 弱いカードを選択するロジックならすぐ当てはまる場所に行く
				if(!goodFlg){
					return handCard;
				}

				// 取るカードをまだ一度も設定していないか場からとるカードと比較して
				// 同じか高いカードを選択
				if(takeOutCard == null || takeOutCard.cardInfo.cardType <= handCard.cardInfo.cardType){
					// もし基準の場に配るカードと取るカードが同じで
					// その取る場のカードが基準の場のカードより高い場合は扱えない
					if(posCard != null
					&& handCard.cardInfo.cardType == takeOutCard.cardInfo.cardType
					&& fieldCard.cardInfo.cardType > posCard.cardInfo.cardType){
						// On a tie in hand card type, a pair whose field card ranks above the
						// recorded posCard is skipped, so among equal hand cards a replacement
						// happens only when the new field card ranks no higher.
						continue;
					}
					takeOutCard	= handCard;
					posCard		= fieldCard;
				}
			}
		}

		// Null when no hand card shares a month with any field card.
		return takeOutCard;
	}
	/// <summary>
	/// 場から取れる札を取るロジック
	/// </summary>
	protected CardObject SelectTakeOutGoodWinningCard(
    	  List<CardObject> handCards										// 手札リスト
    	, List<CardObject> fieldCards										// 場の札リスト
    	, Dictionary<CardObject.CardType, List<CardObject>> dicGetCards		// 取得した札
	){
		CardObject takeOutCard = null;

		// Among month-matched pairs that WinningHandData.IsTakeOutCardWinning accepts given the
		// cards already taken, keeps the hand card with the highest cardType, ties going to the
		// later one; returns null if no pair qualifies.
		foreach(CardObject handCard in handCards){
			foreach(CardObject fieldCard in fieldCards){
				// 同じ月の場合
				if(handCard.cardInfo.month != fieldCard.cardInfo.month){
					continue;
				}

				// 役が確定しなければ取れないので役が確定する場合をとる
				if(WinningHandData.IsTakeOutCardWinning(handCard, fieldCard, dicGetCards, null)){
					if(takeOutCard == null || takeOutCard.cardInfo.cardType <= handCard.cardInfo.cardType){
						takeOutCard = handCard;
					}
				}
			}
		}

		return takeOutCard;
	}


	/// <summary>
	/// 場から複数の札を取るいずれかの順番のロジック
	/// </summary>
	protected CardObject SelectMaltiMatchingOrderFieldCard(
    	List<CardObject> matchingCards	// 場の札リスト
	){
		// Throws on an empty list.
		return matchingCards[0];
	}
	/// <summary>
	/// 場から複数の札を取る悪い方の札があるか
	/// </summary>
	protected CardObject SelectMaltiMatchingBadFieldCard(
    	List<CardObject> 	matchingCards	// 場の札リスト
	){
		CardObject fieldCard = null;

		// Strict greater-than keeps the first of several cards sharing the lowest cardType; an
		// empty list returns null.
		foreach(CardObject card in matchingCards){
			if(fieldCard == null || fieldCard.cardInfo.cardType > card.cardInfo.cardType){
				fieldCard = card;
			}
		}

		return fieldCard;
	}
	/// <summary>
	/// 場から複数の札を取るよい方の札があるか
	/// </summary>
	protected CardObject SelectMaltiMatchingGoodFieldCard(
    	List<CardObject> matchingCards	// 場の札リスト
	){
		CardObject fieldCard = null;

		// Using <= lets a later card of equal cardType replace the earlier, so the last of the
		// highest cards wins; an empty list returns null.
		foreach(CardObject card in matchingCards){
			if(fieldCard == null || fieldCard.cardInfo.cardType <= card.cardInfo.cardType){
				fieldCard = card;
			}
		}

		return fieldCard;
	}

	// =============================================
	// こいこいするかどうかの処理
	// =============================================
	/// <summary>
	/// 常にこいこいする
	/// </summary>
	protected bool CheckKoiKoiAlways(){
		return true;
	}
	/// <summary>
	/// 常にこいこいしない
	/// </summary>
	protected bool CheckKoiKoiNoneAlways(){
		return false;
	}
	/// <summary>
	/// 残りのカードの枚数
	/// </summary>
	protected bool CheckKoiKoiLeftCardNum(
		List<CardObject> handCards		// 手持ちの札
	  , int borderNum					// こいこいする残り枚数
	){
		// True only when strictly fewer cards remain than borderNum: with borderNum 4, three cards
		// give true and four give false.
		return (handCards.Count < borderNum);
	}
	/// <summary>
	/// 点数が決められた点数以下でこいこいする
	/// </summary>
	protected bool CheckKoikoiPointOver(
		int totalPoint,		// 合計点
		int borderPoint		// こいこいする(以下)の点数
	){
		// Strict comparison: with borderPoint 7 a total of 6 gives true and a total of 7 gives
		// false.
		return (totalPoint < borderPoint);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Init(GenderType genderType, int index){
		this.genderType	= genderType;
		this.index		= index;

		// もし与えられたindexの数が正しくなければランダム
		if(index < 0 || index >= CPU_NAME_LIST[genderType].Count){
			// Random.Range with int arguments excludes the maximum, so the result is always a
			// valid index; for example WOMAN with index 20 becomes a value from 0 to 14.
			this.index	= UnityEngine.Random.Range(0, CPU_NAME_LIST[genderType].Count);
		}

		// 名前
		this.name = CPU_NAME_LIST[genderType][this.index];
	}
	
	///==========================================
	/// <summary>
    /// 場から取る札をだす
    /// </summary>
    public virtual CardObject SelectTakeOutCard(
    	  List<CardObject> handCards
		, List<CardObject> fieldCards
		, Dictionary<CardObject.CardType, List<CardObject>> dicGetCards		// 取得した札
	){
		// Default play is the first hand card, which throws on an empty hand.
		return SelectTakeOutOrderCard(handCards);
	}

	/// <summary>
	/// 場から複数取れる場合にいずれかの札を選ぶ場合のロジック
	/// 札はすでに査定済み
	/// </summary>
	public virtual CardObject SelectMaltiMatchingFieldCard(
		List<CardObject> matchingCards
	){
		return SelectMaltiMatchingOrderFieldCard(matchingCards);
	}

	/// <summary>
	/// こいこいするかどうか
	/// </summary>
	public virtual bool CheckKoiKoi(List<CardObject> handCards, int totalPoint){
		// Default is to always continue.
		return CheckKoiKoiAlways();
	}
}
