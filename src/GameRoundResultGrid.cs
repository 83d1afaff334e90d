/*
 * Builds one row of the round result, with a winning hand's cards in the middle, its name on the
 * left and its point value on the right. CreateObject makes an empty GameObject under the given
 * parent, and AddComponent triggers Awake, which creates the two labels. Init then places the row
 * by its index among the rows, lays out hidden card objects, and computes the point value.
 * StartViewAnimetion reveals the cards one by one and then the points, and finally sets
 * animeEndFlg, which GameResultViewer polls. DestroyObject removes the row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲームのラウンドの結果のグリッド.
/// </summary>
public class GameRoundResultGrid : MonoBehaviour {
	/// <summary>
	/// カードの拡大.
	/// </summary>
	private const float CARD_SCALE = 0.5f;

	/// <summary>
	/// Y軸のオフセット.
	/// </summary>
	public const float OFFSET_Y = 85f;

	/// <summary>
	/// X軸のオフセット.
	/// </summary>
	public const float OFFSET_X = 53f;

	/// <summary>
	/// 基準となるポジションY.
	/// </summary>
	public const float BASE_POS_Y = 50f;

	/// <summary>
	/// カードの横幅の最大値.
	/// </summary>
	private const float CARD_WIDTH_MAX = 360f;

	/// <summary>
	/// カードのデフォルトの座標.
	/// </summary>
	private static readonly Vector3 DEFAULT_CARD_POS= new Vector3( -160.0f, 0.0f, 0.0f );

	/// <summary>
	/// 上がり名称のラベルの位置.
	/// </summary>
	private static readonly Vector3 WINNING_NAME_LABEL_DEFAULT_POS = new Vector3( -196.5f, 0f, 0f );

	/// <summary>
	/// 上がり名称のラベルのパラメータ.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> WINNING_NAME_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>
	{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
		{ CommonNGUILabel.ParamType.DEPTH, 1},
		{ CommonNGUILabel.ParamType.SIZE, 36 },
		{ CommonNGUILabel.ParamType.WIDTH, 120 },
		{ CommonNGUILabel.ParamType.HEIGHT, 40 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
	};

	/// <summary>
	/// ポイント数のラベルの位置.
	/// </summary>
	private static readonly Vector3 POINT_LABEL_DEFAULT_POS = new Vector3( 226.5f, 0f, 0f );

	/// <summary>
	/// ポイント数のラベルのパラメータ.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> POINT_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>
	{
		{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left },
		{ CommonNGUILabel.ParamType.DEPTH, 1},
		{ CommonNGUILabel.ParamType.SIZE, 36 },
		{ CommonNGUILabel.ParamType.WIDTH, 90 },
		{ CommonNGUILabel.ParamType.HEIGHT, 40 },
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
	};

	/// <summary>
	/// 札配列.
	/// </summary>
	private List<NGUICardObject> nguiCardObjects = new List<NGUICardObject>();

	/// <summary>
	/// 名称のラベル.
	/// </summary>
	private CommonNGUILabel winningNameLabel;

	/// <summary>
	/// ポイント数のラベル.
	/// </summary>
	private CommonNGUILabel pointLabel;

	/// <summary>
	/// ポイント.
	/// </summary>
	private int point;

	/// <summary>
	/// アニメ終了フラグ.
	/// </summary>
	public bool animeEndFlg {
		get;
		private set;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		// Awake runs inside AddComponent in CreateObject, so both labels exist before Init
		// configures them.
		winningNameLabel = CommonNGUILabel.CreateObject( gameObject, true );
		winningNameLabel.SetParam( WINNING_NAME_LABEL_PARAM );

		pointLabel = CommonNGUILabel.CreateObject( gameObject, true );
		pointLabel.SetParam( POINT_LABEL_PARAM );
	}

	/// <summary>
	/// データクリア.
	/// </summary>
	private void ClearData() {
		// Destroys the cards from any earlier Init, so calling Init twice does not stack two sets
		// of cards.
		foreach ( var nguiCardObj in nguiCardObjects ) {
			Destroy( nguiCardObj.gameObject );
		}
		nguiCardObjects.Clear();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="winningHand">Winning hand.</param>
	public void Init( WinningHandData winningHand, int gridIndex, int gridIndexMax ) {
		ClearData();

		Vector3 cardPos = DEFAULT_CARD_POS;
		// Centres the rows around BASE_POS_Y. With 3 rows, index 0 sits at (1 - 0) × 85 + 50 =
		// 135, index 1 at 50, and index 2 at -35.
		float posY = ((gridIndexMax - 1) / 2f - gridIndex) * OFFSET_Y + BASE_POS_Y;
		transform.localPosition = Vector3.up * posY;

		float offset = OFFSET_X;
		// Squeezes the card spacing when the cards would exceed 360 units; for example, 8 cards ×
		// 53 = 424 gives a spacing of 360 / 8 = 45.
		if ( winningHand.cards.Count * OFFSET_X > CARD_WIDTH_MAX ) {
			offset = CARD_WIDTH_MAX / winningHand.cards.Count;
		}

		for ( int i = 0; i < winningHand.cards.Count; i++ ) {
			CardObject card = winningHand.cards[ i ];
			NGUICardObject nguiCardObj = NGUICardObject.CreateObject( gameObject );
			nguiCardObj.Init( card.cardInfo, i, cardPos, Vector3.one * CARD_SCALE );
			// Cards stay hidden until StartViewAnimetion reveals them.
			nguiCardObj.gameObject.SetActive( false );

			nguiCardObjects.Add( nguiCardObj );

			cardPos.x += offset;
		}

		winningNameLabel.SetParam( CommonNGUILabel.ParamType.TEXT, winningHand.info.name );
		winningNameLabel.SetParam( CommonNGUILabel.ParamType.POS, WINNING_NAME_LABEL_DEFAULT_POS );
		winningNameLabel.gameObject.SetActive( false );

		// 役の文数計算.
		point = winningHand.info.point;
		if ( winningHand.info.canAddPoint ) {
			point += winningHand.cards.Count - winningHand.info.successNum;
		}

		pointLabel.SetParam( CommonNGUILabel.ParamType.TEXT, point.ToString() + "文" );
		pointLabel.SetParam( CommonNGUILabel.ParamType.POS, POINT_LABEL_DEFAULT_POS );
		pointLabel.gameObject.SetActive( false );
	}

	/// <summary>
	/// オブジェクト壊す.
	/// </summary>
	public void DestroyObject() {
		// Clears the list, then destroys this row's GameObject.
		nguiCardObjects.Clear();

		Destroy( gameObject );
	}

	/// <summary>
	/// 見栄え開始.
	/// </summary>
	public IEnumerator StartViewAnimetion() {
		// The flag stays false until the final step, and GameResultViewer loops on it before
		// showing the rate labels.
		animeEndFlg = false;

		winningNameLabel.gameObject.SetActive( true );

		foreach ( var nguiCardObj in nguiCardObjects ) {
			nguiCardObj.gameObject.SetActive( true );

			SoundManager.instance.PlaySe( SoundManager.SeType.DEAL );

			// Reveals one card every 0.02 s, then pauses 0.1 s before the point label; 5 cards
			// take about 0.2 s in total.
			yield return new WaitForSeconds( 0.02f );
		}

		yield return new WaitForSeconds( 0.1f );

		pointLabel.gameObject.SetActive( true );

		SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD );

		animeEndFlg = true;
	}

	// ----------------------------------------------------------------.
	/// <summary>
	/// 作成.
	/// </summary>
	/// <param name="parentObj">Parent object.</param>
	public static GameRoundResultGrid CreateObject( GameObject parentObj ) {
		// オブジェクト作成してトランスフォーム取得.
		GameObject obj = new GameObject();
		obj.name = "GameRoundResultGrid";
		obj.layer = LayerMask.NameToLayer( "NGUI" );

		// Saves the fresh object's default local transform, because assigning transform.parent
		// keeps the world position and changes the local values. Restoring them afterwards puts
		// the row at the parent's origin with no rotation and unit scale.
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;

		// 親の子として登録して、トランスフォームをリセットする.
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;

		// スクリプト追加して返却.
		GameRoundResultGrid manager = obj.AddComponent<GameRoundResultGrid>();
		return manager;
	}
}
