/*
 * Represents one card on screen: a sprite whose face is chosen from a month and an index within
 * that month, with state, face-down and dim flags, collider control, sorting layer changes and
 * move or scale tweens. Init or InitEmpty must run after Awake has cached the renderer and before
 * other calls, because they set the card data that SetSprite reads. Face sprites come from one
 * lazily built static cache. Initialized cards are registered in a static map keyed by
 * CalcCardIndex, so other code can look them up or destroy them all at once. Pointer events from
 * MyEventListener go to an optional listener, and static helpers pick specific cards out of lists
 * by month and index.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardObject : MonoBehaviour
{
	/// <summary>
	/// Receives a card's pointer events, each call passing the card whose object got the event; a
	/// card forwards nothing until a listener is given to Init or InitEmpty.
	/// </summary>
	public interface InputEventListner
	{
		void OnDownCard( CardObject cardObj );
		void OnUpCard( CardObject cardObj );
		void OnDragCard( CardObject cardObj, Vector2 delta );
	}

	const string CARD_SP_NAME_PATH = "Sprites/GameCard/";
	const string CARD_SP_NAME_ALL = "GameCards";
	const string CARD_SP_NAME_BASE = "card";
	const string CARD_SP_NAME_REVERSE = "card_back";
	const string CARD_SP_NAME_EFFECT = "card_cosle";
	public CardEffect	cardEffect;

	/// <summary>
	/// Twelve months in order, plus _empty for placeholder slots; the numeric value is used as a
	/// row of CARD_TYPE_DATA and in CalcCardIndex.
	/// </summary>
	public enum Month{
		_1 = 0,
		_2,
		_3,
		_4,
		_5,
		_6,
		_7,
		_8,
		_9,
		_10,
		_11,
		_12,
		_empty,
	}
	/// <summary>
	/// Position of a card within its month, used as a column of CARD_TYPE_DATA; the IsKou, IsMaku
	/// and similar checks treat _1 as a month's first card.
	/// </summary>
	public enum MonthIndex{
		_1 = 0,
		_2,
		_3,
		_4,
	}
	public enum CardType{
		CARD_TYPE_KOU = 0,
		CARD_TYPE_TANE,
		CARD_TYPE_TAN,
		CARD_TYPE_KASU,
	}

	public enum CardState{
		CARD_STATE_NONE			= 0,
		CARD_STATE_DECK			,
		CARD_STATE_DECK_OPEN	,
		CARD_STATE_FIELD		,
		CARD_STATE_FIELD_GET	,
		CARD_STATE_FIELD_EMPTY_ON,
		CARD_STATE_FIELD_EMPTY_OFF,
		CARD_STATE_HAND_SELECT	,
		CARD_STATE_SELF_HAND	,
		CARD_STATE_ENEMY_HAND	,
		CARD_STATE_SELF_GET		,
		CARD_STATE_ENEMY_GET
	}
	
	public enum CardScaleType
	{
		SCALE_LLL		= 0,
		SCALE_LL		,
		SCALE_L			,
		SCALE_M			,
		SCALE_S			,
		SCALE_SS		,
		SCALE_SSS		,
	}
	
	/// <summary>
	/// cardType is never passed in but always looked up from CARD_TYPE_DATA, so it stays consistent
	/// with month and monthIndex.
	/// </summary>
	public class CardInfo
	{
		public Month month;
		public MonthIndex monthIndex;
		public CardType cardType;
		
		public CardInfo( Month month, MonthIndex monthIndex )
		{
			this.month = month;
			this.monthIndex = monthIndex;
			this.cardType = CARD_TYPE_DATA[(int)month,(int)monthIndex];
		}
		/// <summary>
		/// The copy is rebuilt through the constructor, so its cardType is read from the table
		/// again rather than copied from this instance.
		/// </summary>
		public CardInfo Copy()
		{
			return new CardInfo( month, monthIndex );
		}
	}
	/// <summary>
	/// Tint that ChangeDark applies to dimmed face-up cards; face-down cards always get white.
	/// </summary>
	public static readonly Color CARD_DARK_COLOR = new Color( 0.3f, 0.3f, 0.3f );

	/// <summary>
	/// Indexed as [month, monthIndex]: one row per Month value including _empty, and four columns
	/// for MonthIndex; the _empty row is all KASU, so placeholder cards also get a type.
	/// </summary>
	public static readonly CardType[ , ] CARD_TYPE_DATA = new CardType[ , ]{
		{ CardType.CARD_TYPE_KOU,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//1月
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//2月
		{ CardType.CARD_TYPE_KOU,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//3月	
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//4月
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//5月
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//6月
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//7月
		{ CardType.CARD_TYPE_KOU,	CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//8月
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//9月
		{ CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,		CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//10月	
		{ CardType.CARD_TYPE_KOU,	CardType.CARD_TYPE_TANE,	CardType.CARD_TYPE_TAN,  CardType.CARD_TYPE_KASU },	//11月
		{ CardType.CARD_TYPE_KOU,	CardType.CARD_TYPE_KASU,	CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//12月
		{ CardType.CARD_TYPE_KASU,	CardType.CARD_TYPE_KASU,	CardType.CARD_TYPE_KASU, CardType.CARD_TYPE_KASU },	//empty
	};

    public CardState	cardState { get; private set; }		// カードの状態
    public CardInfo 	cardInfo { get; private set; }		// カードの情報
    public bool 		reverseFlg { get; private set; }	// 伏せ状態
    public bool 		darkFlg { get; private set; }		// dark状態
    public int			cardIndex { get; private set; }
	/// <summary>
	/// Despite its name, true means the collider is forced off for now; see SetTmpHitDisable.
	/// </summary>
	public bool			tmpHitEnabledFlg { get; private set; }
	/// <summary>
	/// Collider state last requested through SetHitEnable, restored when the temporary disable is
	/// lifted.
	/// </summary>
	public bool			hitEnabled { get; private set; }

	/// <summary>
	/// Uniform scale factors; NormalScale uses SCALE_M (1.1) and SelectScale uses SCALE_L (1.25).
	/// </summary>
	public static readonly Dictionary<CardScaleType,float> CARD_SCALES = new Dictionary<CardScaleType, float>(){
		{ CardScaleType.SCALE_LLL,	2.0f	},
		{ CardScaleType.SCALE_LL,	1.4f	},
		{ CardScaleType.SCALE_L,	1.25f	},
		{ CardScaleType.SCALE_M,	1.1f	},
		{ CardScaleType.SCALE_S,	0.75f	},
		{ CardScaleType.SCALE_SS,	0.6f	},
		{ CardScaleType.SCALE_SSS,	0.25f	},
	};

	private SpriteRenderer		spRenderer;
	private InputEventListner	listner;
	/// <summary>
	/// Face sprite for the current month and index, kept even while face down so GetOpenSpName can
	/// report it; null for empty field states or when no sprite matches.
	/// </summary>
	private Sprite				openSp;			// Open時のsp

	private static Dictionary< string , Sprite >						_dicCardSp = null;
	/// <summary>
	/// Built on first access from every sprite in the atlas, keyed by sprite name, and shared by
	/// all cards.
	/// </summary>
	private static Dictionary< string , Sprite > 						dicCardSp
	{
		get {
			if ( _dicCardSp == null )
			{
				Sprite[] arSp = Resources.LoadAll< Sprite >( CARD_SP_NAME_PATH + CARD_SP_NAME_ALL ); 
				// The atlas is only accepted when exactly 50 sprites come back; otherwise nothing
				// is cached and null is returned, so the next access tries the load again.
				if ( arSp == null || arSp.Length != 50 )
				{
					if ( Debug.isDebugBuild ) Debug.Log( "GameCards Load Error" );
					return null;
				}
				
				_dicCardSp = new Dictionary< string , Sprite >();
				
				foreach ( Sprite s in arSp )
				{
					// Dictionary.Add throws on a repeated key, so sprite names in the atlas must
					// be unique.
					_dicCardSp.Add( s.name, s );
				}
			}
			return _dicCardSp;
		}
	}
	
	private static Sprite			_reverseSp = null;
	/// <summary>
	/// Back-of-card sprite, fetched from dicCardSp once and then reused.
	/// </summary>
	private static Sprite 			reverseSp
	{
		get {
			if ( _reverseSp == null )
			{
				 _reverseSp = dicCardSp[CARD_SP_NAME_REVERSE];
			}
			return _reverseSp;
		}
	}
	
	/// <summary>
	/// Registry of initialized cards keyed by CalcCardIndex; a later card with the same key
	/// replaces the earlier one, and cards set up with indexUseFlg false are never added.
	/// </summary>
	private static Dictionary<int,CardObject>	dicCardData = new Dictionary<int, CardObject>();

	/// <summary>
	/// Caches the renderer, wires the pointer callbacks and sets the effect sprite; cardEffect must
	/// already be assigned, because its renderer is read here.
	/// </summary>
	private void Awake()
	{
		// 変数初期化
		cardInfo = null;
		reverseFlg = false;
		darkFlg = false;
		spRenderer = this.gameObject.GetComponent<SpriteRenderer>();
		
		// イベント用プログラムクリック
		MyEventListener listner = MyEventListener.Get( this.gameObject );
		listner.onClick = OnDown;
		listner.onUp = OnUp;
		listner.onDrag = OnDrag;
		
		hitEnabled = true;
		
		// エフェクト
		cardEffect.spRenderer.sprite = dicCardSp[CARD_SP_NAME_EFFECT];
	}

	/// <summary>
	/// Sets up a real card. Sorting, position and face-down state are assigned before SetSprite,
	/// which reads reverseFlg and cardInfo. The collider starts disabled, so callers must call
	/// SetHitEnable(true) to make the card clickable. With indexUseFlg true, the card is stored
	/// under its CalcCardIndex key, replacing any earlier card with that key; Month._3 with
	/// MonthIndex._2 gives 402. With indexUseFlg false, cardIndex is -1 and the card is not
	/// registered.
	/// </summary>
	public void Init( Month month, MonthIndex monthIndex, CardState cardState, string sortingLayerName, int depth, bool reverseFlg, Vector3 pos, InputEventListner listner = null, bool indexUseFlg = true )
	{
		cardInfo = new CardInfo( month, monthIndex );
		this.cardState = cardState;
		spRenderer.sortingLayerName = sortingLayerName;
		spRenderer.sortingOrder = depth;
		this.reverseFlg = reverseFlg;
		
		this.gameObject.transform.localPosition = pos;
		SetHitEnable( false );
		this.listner = listner;
		
		// スプライト設定
		SetSprite();
		
		// カードGlobalID設定
		if ( indexUseFlg )
		{
			cardIndex = CalcCardIndex( month, monthIndex );

			// 重複チェック
			if ( !dicCardData.ContainsKey( cardIndex ) )
			{
				dicCardData.Add( cardIndex, this );
			}
			else
			{
				dicCardData[cardIndex] = this;
			}
		}
		else
		{
			cardIndex = -1;
		}
	}
	/// <summary>
	/// Sets up a placeholder slot as Month._empty. Its key is 1300 plus emptyIndex, so emptyIndex 2
	/// gives 1302. Slots need distinct emptyIndex values, or a later slot replaces an earlier one
	/// in the registry.
	/// </summary>
	public void InitEmpty( CardState cardState, string sortingLayerName, int depth, bool reverseFlg, Vector3 pos, int emptyIndex, InputEventListner listner = null )
	{
		cardInfo = new CardInfo( Month._empty, MonthIndex._1 );
		this.cardState = cardState;
		
		spRenderer.sortingLayerName = sortingLayerName;
		spRenderer.sortingOrder = depth;
		this.reverseFlg = reverseFlg;
		
		this.gameObject.transform.localPosition = pos;
		SetHitEnable( false );
		this.listner = listner;
		
		// スプライト設定
		SetSprite();
		
		// カードGlobalID設定
		cardIndex = CalcCardIndex( Month._empty, MonthIndex._1 ) + emptyIndex;

		// 重複チェック
		if ( !dicCardData.ContainsKey( cardIndex ) )
		{
			dicCardData.Add( cardIndex, this );
		}
		else
		{
			dicCardData[cardIndex] = this;
		}
	}
	
	// カードの状態を変更する
	public void ChangeState( CardState nextState )
	{
		// The sprite is rebuilt because the empty field states show no face sprite while the other
		// states do.
		cardState = nextState;
		
		SetSprite();
	}
	
	// カードの伏せ状態を変更する
	public void ChangeReverse( bool reverseFlg )
	{
		// Returns early when nothing changes, so no sprite reset or color tween is started.
		if ( this.reverseFlg == reverseFlg )
		{
			return;
		}
		
		this.reverseFlg = reverseFlg;
		
		SetSprite();
		
		// 伏せ状態が変わった場合はdarkも変更する
		ChangeDark();
	}
	
	// 暗くするかどうか
	public void ChangeDark( bool darkFlg )
	{
		if ( this.darkFlg == darkFlg )
		{
			return;
		}
		
		this.darkFlg = darkFlg;
		
		ChangeDark();
	}
	
	/// <summary>
	/// Tweens to white when the card is face down or not dimmed, otherwise to CARD_DARK_COLOR, over
	/// 0.3 seconds; face-down cards are never dimmed, which is why ChangeReverse reapplies this.
	/// </summary>
	private void ChangeDark()
	{
		Color tgt = ( reverseFlg || !darkFlg ) ? Color.white : CARD_DARK_COLOR;
		TweenColor.Begin( spRenderer.gameObject, 0.3f, tgt );
	}

	// レイヤーを変更する
	public void ChangeSpLayer( int depth )
	{
		spRenderer.sortingOrder = depth;
		// The effect sprite sits one order above the card so it draws on top.
		cardEffect.spRenderer.sortingOrder = depth + 1;
	}
	
	public void ChangeSpLayer( string sortingLayerName )
	{
		spRenderer.sortingLayerName = sortingLayerName;
		cardEffect.spRenderer.sortingLayerName = sortingLayerName;
		
		// On the SelectCards sorting layer, the card and its effect also move to the OnNGUIMain
		// object layer; any other sorting layer sends both back to Default, and the assignment is
		// skipped when they are already there.
		if ( sortingLayerName == "SelectCards" )
		{
			gameObject.layer = LayerMask.NameToLayer("OnNGUIMain");
			cardEffect.gameObject.layer = LayerMask.NameToLayer("OnNGUIMain");
		}
		else
		{
			if ( gameObject.layer != LayerMask.NameToLayer("Default") )
			{
				gameObject.layer = LayerMask.NameToLayer("Default");
				cardEffect.gameObject.layer = LayerMask.NameToLayer("Default");
			}
		}
	}

	public void ChangeSpLayer( string sortingLayerName, int depth )
	{
		// The layer name is set first and the depth second.
		ChangeSpLayer( sortingLayerName );
		ChangeSpLayer( depth );
	}

	// 当たり判定を無効にする
	public void SetHitEnable( bool enabled )
	{
		// The request is always stored in hitEnabled, but while a temporary disable is active the
		// collider stays off and takes this value when SetTmpHitDisable(false) runs.
		hitEnabled = enabled;
		
		Collider2D col = this.gameObject.GetComponent<Collider2D>();
		if ( !tmpHitEnabledFlg && col != null )
		{
			col.enabled = enabled;
		}
	}
	
	public void SetTmpHitDisable( bool setFlg = true )
	{
		// Passing true forces the collider off without losing hitEnabled, and passing false
		// restores it to hitEnabled; repeating the current setting does nothing.
		if ( setFlg == tmpHitEnabledFlg )
		{
			return;
		}
		tmpHitEnabledFlg = setFlg;
		
		Collider2D col = this.gameObject.GetComponent<Collider2D>();
		if ( col != null )
		{
			if ( setFlg )
			{
				col.enabled = false;
			}
			else
			{
				col.enabled = hitEnabled;
			}
		}
	}

	// カードを動かす
	public MyTween MoveAndRoll( Vector3 targetPos, float targetAngle, float duration = 0.4f , float delay = 0.0f, bool adjustAngle = true )
	{
		float adjustedAngle	= targetAngle;			// 補正した角度
		float baseAngle		= transform.localEulerAngles.z;
		
		if ( adjustAngle )
		{
			// DeltaAngle gives the signed shortest difference, which keeps the target within 180
			// degrees of the current angle: turning from 350 toward 10 yields 370, a 20 degree
			// turn instead of -340.
			adjustedAngle = baseAngle + Mathf.DeltaAngle( baseAngle, adjustedAngle );
		}
		
		// The rotation is added to the same tween as the move, so both share duration and delay;
		// the tween is returned so callers can chain or wait on it.
		MyTween myTween	= MyTween.Move( gameObject, targetPos, duration, delay );
				myTween.Rotate(	adjustedAngle );
		return myTween;
	}
	
	// 通常サイズに戻す
	public MyTween NormalScale( bool tweenFlg = true, float duration = 0.4f, float delay = 0.0f )
	{
		MyTween tween = null;
		
		// With tweenFlg false no tween is created, so the overload below sets the scale at once
		// and this returns null.
		if ( tweenFlg )
		{
			tween	= MyTween.Add( gameObject, duration, delay );
		}
		
		NormalScale( tween );

		return tween;
	}

	public MyTween NormalScale( MyTween tween )
	{
		// Uses SCALE_M, so localScale becomes (1.1, 1.1, 1.1). A given tween receives the scale
		// step, and a null tween means an immediate change. Unlike SelectScale, the sorting layer
		// is left as it is.
		Vector3 scale = Vector3.one * CARD_SCALES[ CardScaleType.SCALE_M ];
		
		if ( tween != null )
		{
			tween.Scale( scale );
		}
		else
		{
			transform.localScale = scale;
		}

		return tween;
	}


	// 選択時のサイズになる
	public MyTween SelectScale( bool tweenFlg = true, float duration = 0.4f, float delay = 0.0f )
	{
		MyTween tween = null;
		// Scales to SCALE_L (1.25) and moves the card onto the SelectCards sorting layer, which
		// also switches its object layer; returns null when tweenFlg is false.
		Vector3 scale = Vector3.one * CARD_SCALES[ CardScaleType.SCALE_L ];
		
		if ( tweenFlg )
		{
			tween	= MyTween.Add( gameObject, duration, delay );
			tween.Scale( scale );
		}
		else
		{
			transform.localScale = scale;
		}

		ChangeSpLayer( "SelectCards" );

		return tween;
	}
	
	// 月のチェック
	public bool EqualMonth( CardObject cardObj )
	{
		// Compares months only; both cards must have been initialized, because cardInfo is null
		// before Init.
		return cardInfo.month == cardObj.cardInfo.month;
	}

	// openスプライト名を返す
	public string GetOpenSpName()
	{
		// Returns an empty string when no face sprite is set, as in the empty field states.
		string spName = string.Empty;
		if ( openSp != null )
		{
			spName = openSp.name;
		}
		return spName;
	}

	// レイヤー番号を返す
	public int GetSortingDepth()
	{
		return spRenderer.sortingOrder;
	}
	
	// スプライトを設定する
	void SetSprite()
	{
		// オープンした時に設定するスプライトを設定
		if ( cardState == CardState.CARD_STATE_FIELD_EMPTY_ON || cardState == CardState.CARD_STATE_FIELD_EMPTY_OFF )
		{
			openSp = null;
		}
		else
		{
			// The key is the base name plus the enum names, so Month._11 with MonthIndex._1 gives
			// card_11_1. After this, a face-down card shows the back sprite and a face-up one
			// shows openSp, which for empty states is null, so nothing is drawn.
			string keyName = CARD_SP_NAME_BASE + cardInfo.month.ToString() + cardInfo.monthIndex.ToString();
			openSp = !dicCardSp.ContainsKey( keyName ) ? null : dicCardSp[keyName];
			if ( Debug.isDebugBuild && openSp == null ) Debug.Log( "SetSprite null key:" + keyName );
		}
		
		// 伏せ先の設定
		spRenderer.sprite = !reverseFlg ? openSp : reverseSp;
	}
	
	// イベント
	void OnDown( GameObject go )
	{
		// The component is looked up on the object that got the event, and nothing is forwarded
		// without a listener; OnUp and OnDrag follow the same pattern.
		CardObject cardObj = go.GetComponent<CardObject>();
		if ( listner != null && cardObj != null ) listner.OnDownCard( cardObj );
	}

	void OnUp( GameObject go )
	{
		CardObject cardObj = go.GetComponent<CardObject>();
		if ( listner != null && cardObj != null ) listner.OnUpCard( cardObj );
	}
	
	void OnDrag( GameObject go , Vector2 delta )
	{
		CardObject cardObj = go.GetComponent<CardObject>();
		if ( listner != null && cardObj != null ) listner.OnDragCard( cardObj , delta );
	}

	/*
		static 
	*/
	public static CardObject CreateObject( GameObject parentObj )
	{
		string RESOURCE_PATH = "Prefabs/Game/CardObject";
		// The prefab is created at the world origin with the parent's local rotation, and
		// SetParent keeps that world placement rather than the prefab's local values.
		GameObject obj = (GameObject)Instantiate( Resources.Load( RESOURCE_PATH ), Vector3.zero, parentObj.transform.localRotation );
		obj.transform.SetParent( parentObj.transform );
		return obj.GetComponent<CardObject>();
	}

	public static void ClearCardObjectInstance()
	{
		// Destroys every registered card and empties the registry; cards created with indexUseFlg
		// false are not in it and survive.
		foreach (CardObject e in dicCardData.Values)
		{
			Destroy(e.gameObject);
		}

		dicCardData.Clear();
	}
	
	// 月とインデックスからキーを算出する
	public static int CalcCardIndex(Month month, MonthIndex monthIndex)
	{
		// The month value plus one, times 100, plus the index: Month._1 with MonthIndex._1 gives
		// 100, Month._12 with MonthIndex._4 gives 1203, and Month._empty starts at 1300.
		return ( (int)month + 1 ) * 100 + (int)monthIndex;
	}
	
	// インデックスからオブジェクトを取り出す
	public static CardObject GetCardObject(int cardIndex)
	{
		// Returns null for an unknown key instead of throwing.
		if ( dicCardData.ContainsKey( cardIndex ) )
		{
			return dicCardData[cardIndex];
		}
		return null;
	}
	
	public static List<CardObject> GetCardObjectList()
	{
		// Returns a new list, so callers may change it without touching the registry.
		return new List<CardObject>( dicCardData.Values );
	}
	
	// おのみちかぜを取得する
	public static CardObject GetOnoMichikaze( List<CardObject> cards )
	{
		// Returns the first card in list order with month _11 and index _1, or null.
		foreach ( CardObject card in cards )
		{
			if ( card.cardInfo.month == Month._11 && card.cardInfo.monthIndex == MonthIndex._1 )
			{
				return card;
			}
		}
		return null;
	}
	
	// おのみちかぜを除いたリストを返す
	public static List<CardObject> GetRemoveOnoMichikazelist( List<CardObject> cards )
	{
		// Keeps the input order and drops every card with month _11 and index _1.
		List<CardObject> retList = new List<CardObject>();

		foreach ( CardObject card in cards )
		{
			if ( card.cardInfo.month == Month._11 && card.cardInfo.monthIndex == MonthIndex._1 )
			{
				continue;
			}
			else
			{
				retList.Add( card );
			}
		}
		return retList;
	}
	
	// いのしかちょうを取得する
	public static List<CardObject> GetInoShikaChou( List<CardObject> cards )
	{
		List<CardObject> retList = new List<CardObject>();
		
		foreach ( CardObject card in cards )
		{
			// Collects cards matching IsInoshishi, IsShika or IsChou in list order; a card
			// repeated in the input is repeated in the result.
			if ( IsInoshishi(card) || IsShika(card) || IsChou(card) )
			{
				retList.Add( card );
			}
		}
		
		return retList;
	}

	// さかずきを取得する
	public static CardObject GetSakazuki( List<CardObject> cards )
	{
		// Returns the first card with month _9 and index _1, or null.
		foreach ( CardObject card in cards )
		{
			if ( card.cardInfo.month == Month._9 && card.cardInfo.monthIndex == MonthIndex._1 )
			{
				return card;
			}
		}
		return null;
	}

	// まくとつきを取得する
	public static List<CardObject> GetMakuTuki( List<CardObject> cards )
	{
		List<CardObject> retList = new List<CardObject>();
		
		foreach ( CardObject card in cards )
		{
			// Picks the same cards that IsMaku and IsTuki test for: index _1 of months _3 and _8.
			if ( (card.cardInfo.month == Month._3 && card.cardInfo.monthIndex == MonthIndex._1)
			 || (card.cardInfo.month == Month._8 && card.cardInfo.monthIndex == MonthIndex._1) )
			{
				retList.Add( card );
			}
		}
		return retList;
	}

	// 赤短と青短を取得する
	public static void GetAkaAoTan( List<CardObject> cards, ref List<CardObject> akaTanList, ref List<CardObject> aoTanList, ref List<CardObject> otherTanList )
	{
		// The three lists must already exist. They are cleared, then each card goes to exactly one
		// of them, and any card that is neither IsAkaTan nor IsAoTan lands in otherTanList
		// whatever its type.
		akaTanList.Clear();
		aoTanList.Clear();
		otherTanList.Clear();
		foreach ( CardObject card in cards )
		{
			if ( IsAkaTan(card) )
			{
				akaTanList.Add( card );
			}
			else if ( IsAoTan(card) )
			{
				aoTanList.Add( card );
			}
			else
			{
				otherTanList.Add( card );
			}
		}
	}

	public static bool IsMaku( CardObject cardObj )
	{
		return cardObj.cardInfo.month == Month._3 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsTuki( CardObject cardObj  )
	{
		return cardObj.cardInfo.month == Month._8 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsOnomichikaze( CardObject cardObj  )
	{
		return cardObj.cardInfo.month == Month._11 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsSakazuki( CardObject cardObj  )
	{
		return cardObj.cardInfo.month == Month._9 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsChou( CardObject cardObj  )
	{
		return cardObj.cardInfo.month == Month._6 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsInoshishi( CardObject cardObj  )
	{
		return cardObj.cardInfo.month == Month._7 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsShika( CardObject cardObj  )
	{
		return cardObj.cardInfo.month == Month._10 && cardObj.cardInfo.monthIndex == MonthIndex._1;
	}
	public static bool IsAkaTan( CardObject cardObj  )
	{
		return	( cardObj.cardInfo.month == Month._1 && cardObj.cardInfo.monthIndex == MonthIndex._2 )	||
				( cardObj.cardInfo.month == Month._2 && cardObj.cardInfo.monthIndex == MonthIndex._2 )	||
				( cardObj.cardInfo.month == Month._3 && cardObj.cardInfo.monthIndex == MonthIndex._2 );
	}
	public static bool IsAoTan( CardObject cardObj  )
	{
		return	( cardObj.cardInfo.month == Month._6 && cardObj.cardInfo.monthIndex == MonthIndex._2 )	||
				( cardObj.cardInfo.month == Month._9 && cardObj.cardInfo.monthIndex == MonthIndex._2 )	||
				( cardObj.cardInfo.month == Month._10 && cardObj.cardInfo.monthIndex == MonthIndex._2 );
	}
	/// <summary>
	/// Matches the KOU entries of CARD_TYPE_DATA: index _1 of months _1, _3, _8, _11 and _12.
	/// </summary>
	public static bool IsKou( CardObject cardObj  )
	{
		return	( cardObj.cardInfo.month == Month._1 && cardObj.cardInfo.monthIndex == MonthIndex._1 )	||
				( cardObj.cardInfo.month == Month._3 && cardObj.cardInfo.monthIndex == MonthIndex._1 )	||
				( cardObj.cardInfo.month == Month._8 && cardObj.cardInfo.monthIndex == MonthIndex._1 )	||
				( cardObj.cardInfo.month == Month._11 && cardObj.cardInfo.monthIndex == MonthIndex._1 )	||
				( cardObj.cardInfo.month == Month._12 && cardObj.cardInfo.monthIndex == MonthIndex._1 );
	}
}
