/*
 * Runs the round-score panel on a total-result screen. Init builds the result and number sprites
 * once and hides the object. SetData takes the round list and shows the points won before the last
 * round. ShowCoroutine opens the panel, counts the last round's points onto the winner, then shows
 * either the final win/lose/draw sprite or a change in who leads. Each run ends by copying the
 * shown standing into prevResultSp, which the next run fades in first. Calls go Init, SetData,
 * ShowCoroutine, and HideCoroutine followed by Hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TotalResultNGUIScoreViewer : MonoBehaviour
{
	private const string PROGLESS_SP_1 = "result_txt_totyu";
	private const string PROGLESS_SP_2 = "result_txt_taisen";

	private const string RESULT_SP_NAME_WIN = "win";
	private const string RESULT_SP_NAME_LOSE = "lose";
	private const string RESULT_SP_NAME_DRAW = "draw";

	private const string RESULT_SP_NAME_YUSEI = "text_yusei";
	private const string RESULT_SP_NAME_RESSEI = "text_ressei";
	private const string RESULT_SP_NAME_EVEN = "text_even";

	[SerializeField]
	private UISprite topFrameSp = null;
	[SerializeField]
	private UISprite bottomFrameSp = null;
	[SerializeField]
	private UISprite vsSp = null;
	[SerializeField]
	private UISprite mon1Sp = null;
	[SerializeField]
	private UISprite mon2Sp = null;
	[SerializeField]
	private UISprite bgSp = null;
	[SerializeField]
	private UISprite bgFadeSp = null;
	[SerializeField]
	private UISprite proglessSp = null;

	/// <summary>
	/// prevResultSp holds the standing from the previous ShowCoroutine and is animated away, while
	/// nowResultSp brings in the new one; both rest at RESULT_SP_POS.
	/// </summary>
	private CommonNGUISprite prevResultSp = null;
	private CommonNGUISprite nowResultSp = null;
	private CommonNGUINumberSprite myPointNumSp = null;
	private CommonNGUINumberSprite enemyPointNumSp = null;

	/// <summary>
	/// The last entry is the round just played: every step below reads it through Count - 1, and
	/// the totals sum only the entries before it.
	/// </summary>
	private List<GameRoundDataManager.RoundData> roundDataList = null;

	/// <summary>
	/// Set by SetData only when the last entry is the final round and the local side does not end
	/// strictly ahead; reset to false by Init and by each SetData call.
	/// </summary>
	public bool viewLifeViewerFlg{ get; private set; }

	/// <summary>
	/// Anchor for both result sprites; a change of leader slides them 20 units away from or back to
	/// this point.
	/// </summary>
	private static readonly Vector3 RESULT_SP_POS = new Vector3( 0, -80, 0 );
	private static readonly Vector3 RESULT_SP_RESULT_POS = new Vector3( 0, 0, 0 );
	private static readonly Vector3 RESLT_SP_RESULT_SCALE = Vector3.one * 2f;

	/// <summary>
	/// ShowCoroutine tweens the frames to these open positions from the close positions that Close
	/// snaps them to.
	/// </summary>
	private static readonly Vector3 TOP_FRAME_OPEN_POS = new Vector3( 0, 95, 0 );
	private static readonly Vector3 BOT_FRAME_OPEN_POS = new Vector3( 0, -132, 0 );

	private static readonly Vector3 TOP_FRAME_CLOSE_POS = new Vector3( 0, 15, 0 );
	private static readonly Vector3 BOT_FRAME_CLOSE_POS = new Vector3( 0, -64, 0 );

	private static readonly Vector3 BG_OPEN_SCALE = new Vector3( 1f, 1f, 1f  );
	/// <summary>
	/// Closed background is squashed to a fifth of its height and grows back to BG_OPEN_SCALE when
	/// the panel opens.
	/// </summary>
	private static readonly Vector3 BG_CLOSE_SCALE = new Vector3( 1, 0.2f, 1 );

	/// <summary>
	/// Vibrates the device and shakes the UI camera's object; ShowCoroutine calls it when the win
	/// sprite finishes landing.
	/// </summary>
	private void Shake()
	{
		VibrationManager.Vibration();

		var shake = ShakeTween.Add( GameController.instance.uiCamera.gameObject, ShakeTween.ShakeType.DOWN_UP, 2, 10f, 0.02f );
		shake.Shake();
	}
    
	/// <summary>
	/// Must run before SetData, SetDepth or any coroutine, because they all use the four sprites
	/// created here from the "GameResult" atlas.
	/// </summary>
	public void Init()
	{
        var atlas = HanafudaUtil.LoadResourceAtlas("GameResult");

        viewLifeViewerFlg = false;

		prevResultSp = CommonNGUISprite.CreateObject( gameObject, true );
		prevResultSp.Init( atlas, string.Empty );
		// Result sprites start transparent and with no image; they only become visible through
		// later fades.
		prevResultSp.SetColor( Constants.COLOR_CLEAR );
		prevResultSp.transform.localPosition = RESULT_SP_POS;

		nowResultSp = CommonNGUISprite.CreateObject( gameObject, true );
		nowResultSp.Init( atlas, string.Empty );
		nowResultSp.SetColor( Constants.COLOR_CLEAR );
		nowResultSp.transform.localPosition = RESULT_SP_POS;

		myPointNumSp = CommonNGUINumberSprite.CreateObject( gameObject, true );
		myPointNumSp.Init( 0, UIWidget.Pivot.Right, "UI" );
		myPointNumSp.transform.localPosition = new Vector3( -120, 0, 0 );
		myPointNumSp.transform.localScale = Vector3.one;

		enemyPointNumSp = CommonNGUINumberSprite.CreateObject( gameObject, true );
		enemyPointNumSp.Init( 0, UIWidget.Pivot.Right, "UI" );
		enemyPointNumSp.transform.localPosition = new Vector3( 120, 0, 0 );
		enemyPointNumSp.transform.localScale = Vector3.one;

		// Runs after the number and result sprites exist, because SetDepth calls their SetDepth.
		SetDepth();

		// Stays inactive until ShowCoroutine activates it.
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Stores the list for ShowCoroutine, shows the totals from before the last round, and picks
	/// the interim standing sprite.
	/// </summary>
	public void SetData( List<GameRoundDataManager.RoundData> roundDataList )
	{
		this.roundDataList = roundDataList;

		var myPlayer = RPCManager.instance.pgm.myPlayerData;

		var myPoint = 0;
		var enemyPoint = 0;

		viewLifeViewerFlg = false;

		// ラウンドポイントを計算
		for( int i = 0;i < roundDataList.Count - 1;i ++ )
		{
			// The loop stops one entry short of the end, so a single-round list leaves both totals
			// at 0 and an empty list skips the loop. Any winPlayerType other than MY is added to
			// the enemy total.
			var roundData = roundDataList[ i ];
			if( roundData.winPlayerType == GameController.PlayerType.MY )
			{
				myPoint += roundData.winPoint;
			}
			else
			{
				enemyPoint += roundData.winPoint;
			}
		}

		myPointNumSp.SetNumber( myPoint );
		enemyPointNumSp.SetNumber( enemyPoint );

		// A standing is shown only when earlier rounds exist and isPlayer() is true; otherwise
		// nowResultSp gets an empty image.
		if( roundDataList.Count > 1 )
		{
			if( myPlayer.isPlayer() )
			{
				proglessSp.spriteName = PROGLESS_SP_1;

				if( myPoint > enemyPoint )
				{
					nowResultSp.SetImage( RESULT_SP_NAME_YUSEI );
				}
				else if( enemyPoint > myPoint )
				{
					nowResultSp.SetImage( RESULT_SP_NAME_RESSEI );
				}
				else
				{
					nowResultSp.SetImage( RESULT_SP_NAME_EVEN );
				}

				// The life flag is decided only when the last entry is the final round.
				var maxRoundData = roundDataList[roundDataList.Count - 1];
				if( maxRoundData.round == GameController.GetRoundMax() )
				{
					// 試合に負けたら、命ゲージを表示する
					var lastRoundData = roundDataList[ roundDataList.Count - 1 ];
					if( lastRoundData.winPlayerType == GameController.PlayerType.MY )
					{
						viewLifeViewerFlg = myPoint + lastRoundData.winPoint <= enemyPoint;
					}
					else
					{
						viewLifeViewerFlg = myPoint <= enemyPoint + lastRoundData.winPoint;
					}
				}
			}
			else
			{
				nowResultSp.SetImage( string.Empty );
			}
		}
		else
		{
			nowResultSp.SetImage( string.Empty );
		}
	}

	/// <summary>
	/// Gives each widget the next depth from bottom (background) to top (result sprites). Returns
	/// the next unused depth so a caller can stack more widgets above.
	/// </summary>
	public int SetDepth( int depth = 0 )
	{
		bgSp.depth = depth++;
		bgFadeSp.depth = depth++;
		topFrameSp.depth = depth++;
		bottomFrameSp.depth = depth++;
		proglessSp.depth = depth++;
		vsSp.depth = depth++;
		mon1Sp.depth = depth++;
		mon2Sp.depth = depth++;

		// The number and result sprites take as many depths as they need and return the next free
		// one.
		depth = myPointNumSp.SetDepth( depth );
		depth = enemyPointNumSp.SetDepth( depth );
		depth = prevResultSp.SetDepth( depth  );
		depth = nowResultSp.SetDepth( depth );

		return depth;
	}

	/// <summary>
	/// Expects SetData to have run with at least one round, since the last entry is read unguarded.
	/// Timings add up from the fixed waits plus the count-up and result stages.
	/// </summary>
	public IEnumerator ShowCoroutine()
	{
		// Close returns every widget to its closed, transparent layout, so each run starts from
		// the same state.
		Close();

		gameObject.SetActive( true );

		float waitTime = 0.1f;

		var tween = MyTween.Add( topFrameSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		tween = MyTween.Add( bottomFrameSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		tween = MyTween.Add( bgSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		tween = MyTween.Add( bgFadeSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		yield return new WaitForSeconds( waitTime );

		// Forces full alpha after the fade, so the next stages start from an opaque frame and
		// background.
		topFrameSp.alpha = 1f;
		bottomFrameSp.alpha = 1f;
		bgSp.alpha = 1f;
		bgFadeSp.alpha = 1f;

		waitTime = 0.1f;

		// フレームの演出
		tween = MyTween.Add( topFrameSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.Move( TOP_FRAME_OPEN_POS );

		tween = MyTween.Add( bottomFrameSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.Move( BOT_FRAME_OPEN_POS );

		tween = MyTween.Add( bgSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.Scale( BG_OPEN_SCALE );

		tween = MyTween.Add( bgFadeSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.Scale( BG_OPEN_SCALE );

		SoundManager.instance.PlaySe( SoundManager.SeType.SCROLL );

		yield return new WaitForSeconds( waitTime );

		waitTime = 0.1f;

		// ポイントの演出
		tween = MyTween.Add( vsSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		tween = MyTween.Add( mon1Sp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		tween = MyTween.Add( mon2Sp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		tween = MyTween.Add( proglessSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 1f );

		myPointNumSp.Fade( 1f, waitTime );
		enemyPointNumSp.Fade( 1f, waitTime );

		// prevResultSp carries the standing from the previous run, so it only appears when earlier
		// rounds exist.
		if( roundDataList.Count > 1 )
		{
			prevResultSp.Fade( 1f, waitTime );
		}

		yield return new WaitForSeconds( waitTime );

		yield return new WaitForSeconds( 0.1f );

		// スコアを表示
		var prevResult = myPointNumSp.number - enemyPointNumSp.number;

		var roundData = roundDataList[ roundDataList.Count - 1 ];
		// Only the last round's winner's number counts up; the other side's number stays
		// unchanged.
		var targetNumSp = roundData.winPlayerType == GameController.PlayerType.MY ? myPointNumSp : enemyPointNumSp;
		var targetPrevPoint = targetNumSp.number;
		var targetPoint = targetPrevPoint + roundData.winPoint;

		var dif = targetPoint - targetPrevPoint;
		if( dif > 0 )
		{
			// The whole count takes 0.25 s for 1 to 5 points and 1 s above that. Example: 4 points
			// means 0.0625 s per step; 20 points means 0.05 s per step.
			waitTime = dif <= 5 ? 0.25f / dif : 1f / dif;

			// Adds one point per step, with a count sound, until the number reaches targetPoint.
			while( targetNumSp.number < targetPoint )
			{
				targetNumSp.SetNumber( targetNumSp.number + 1 );

				SoundManager.instance.PlaySe( SoundManager.SeType.COUNT );

				yield return new WaitForSeconds( waitTime );
			}	
		}

		// 勝敗判定
		var nowResult = myPointNumSp.number - enemyPointNumSp.number;

		// On the final round the lead sprites are replaced by a win, lose or draw result.
		var lastFlg = roundDataList[roundDataList.Count - 1].round == GameController.GetRoundMax();
		// 最後のラウンドであれば大勝や小勝は無い
		if( lastFlg )
		{
			waitTime = 0.2f;

			// With only one round, prevResultSp was never faded in, so nowResultSp is cleared
			// instead.
			if( roundDataList.Count > 1 )
			{
				prevResultSp.Fade( 0f, waitTime );
			}
			else
			{
				nowResultSp.SetColor( Constants.COLOR_CLEAR );
			}

			tween = MyTween.Add( proglessSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
			tween.FadeUIWidget( 0f );

			yield return new WaitForSeconds( waitTime + 0.1f );

			waitTime = 0.3f;

			// The progress sprite fades out, swaps to the second sprite, is resized to that
			// sprite, and then fades back in.
			proglessSp.spriteName = PROGLESS_SP_2;
			proglessSp.MakePixelPerfect();

			tween = MyTween.Add( proglessSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
			tween.FadeUIWidget( 1f );

			if( nowResult > 0 )
			{
				waitTime = 0.5f;

				nowResultSp.SetImage( RESULT_SP_NAME_WIN );
				nowResultSp.transform.localPosition = RESULT_SP_POS;
				// Win starts at 8 times normal size (2 × 4) and shrinks to 1 over 0.5 s with
				// EaseBackIn. The shake comes after it lands.
				nowResultSp.transform.localScale = RESLT_SP_RESULT_SCALE * 4;

				SoundManager.instance.PlayJingle( SoundManager.JingleType.WIN );

				tween = MyTween.Add( nowResultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.Scale( Vector3.one, new MyTween.Easing( MyTween.EaseBackIn ) );

				nowResultSp.Fade( 1f, waitTime );

				yield return new WaitForSeconds( waitTime );

				Shake();

				SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD_STRONG );

				yield return new WaitForSeconds( 0.5f );
			}
			else if( nowResult < 0 )
			{
				waitTime = 1f;

				nowResultSp.SetImage( RESULT_SP_NAME_LOSE );
				nowResultSp.transform.localPosition = RESULT_SP_POS;
				// Lose and draw start at twice normal size and shrink to 1 over 1 s without
				// easing; draw also plays the LOSE jingle.
				nowResultSp.transform.localScale = RESLT_SP_RESULT_SCALE;

				SoundManager.instance.PlayJingle( SoundManager.JingleType.LOSE );

				tween = MyTween.Add( nowResultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.Scale( Vector3.one );

				nowResultSp.Fade ( 1f, waitTime );

				yield return new WaitForSeconds( waitTime + 0.25f );
			}
			else
			{
				waitTime = 1f;

				nowResultSp.SetImage( RESULT_SP_NAME_DRAW );
				nowResultSp.transform.localPosition = RESULT_SP_POS;
				nowResultSp.transform.localScale = RESLT_SP_RESULT_SCALE;

				SoundManager.instance.PlayJingle( SoundManager.JingleType.LOSE );

				tween = MyTween.Add( nowResultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.Scale( Vector3.one );

				nowResultSp.Fade ( 1f, waitTime );

				yield return new WaitForSeconds( waitTime + 0.25f );
			}
		}
		else
		{
			var chnageFlg = false;

			var prevMovePos = RESULT_SP_POS;
			var nowInitPos = RESULT_SP_POS;

			// Lead lost: the old sprite leaves upward. Ressei drops in from 20 above, or even
			// slides in from 20 to the right.
			if( prevResult > 0 && nowResult <= 0 )
			{
				chnageFlg = true;

				prevMovePos += Vector3.up * 20f;

				if( nowResult < 0 )
				{
					nowResultSp.SetImage( RESULT_SP_NAME_RESSEI );
					nowInitPos = RESULT_SP_POS + Vector3.up * 20f;
				}
				else
				{
					nowResultSp.SetImage( RESULT_SP_NAME_EVEN );
					nowInitPos = RESULT_SP_POS + Vector3.right * 20f;
				}
			}
			else if( prevResult < 0 && nowResult >= 0 )
			{
				// Deficit recovered: the old sprite leaves downward. Yusei rises from 20 below, or
				// even slides in from the right.
				chnageFlg = true;

				prevMovePos += Vector3.down * 20f;

				if( nowResult > 0 )
				{
					nowResultSp.SetImage( RESULT_SP_NAME_YUSEI );
					nowInitPos = RESULT_SP_POS + Vector3.down * 20f;
				}
				else
				{
					nowResultSp.SetImage( RESULT_SP_NAME_EVEN );
					nowInitPos = RESULT_SP_POS + Vector3.right * 20f;
				}
			}
			else if( prevResult == 0 && nowResult != 0 )
			{
				// From even to a lead or deficit: the old sprite leaves to the left. Yusei comes
				// from below and ressei from above.
				chnageFlg = true;

				prevMovePos += Vector3.left * 20f;

				if( nowResult > 0 )
				{
					nowResultSp.SetImage( RESULT_SP_NAME_YUSEI );
					nowInitPos = RESULT_SP_POS + Vector3.down * 20f;
				}
				else
				{
					nowResultSp.SetImage( RESULT_SP_NAME_RESSEI );
					nowInitPos = RESULT_SP_POS + Vector3.up * 20f;
				}
			}
			else if( roundDataList.Count == 1 && nowResult == 0 )
			{
				// A first round that ends level has no earlier standing, but still shows even,
				// sliding in from the right.
				chnageFlg = true;

				nowResultSp.SetImage( RESULT_SP_NAME_EVEN );
				nowInitPos = RESULT_SP_POS + Vector3.right * 20f;
			}

			// 勝者変更してたとき
			if( chnageFlg )
			{
				waitTime = 0.5f;

				// prevResultSp is only moved out when it was faded in at the start, which needs
				// earlier rounds.
				if( roundDataList.Count > 1 )
				{
					prevResultSp.Fade( 0f, waitTime );

					tween = MyTween.Add( prevResultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
					tween.Move( prevMovePos );
				}

				nowResultSp.Fade( 1f, waitTime );
				// The start offset is set after the fade begins; then a 0.5 s move brings the
				// sprite back to RESULT_SP_POS.
				nowResultSp.transform.localPosition = nowInitPos;

				tween = MyTween.Add( nowResultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.Move( RESULT_SP_POS );

				SoundManager.instance.PlaySe( SoundManager.SeType.KIRAN );

				yield return new WaitForSeconds( waitTime );
			}
			else
			{
				// Unchanged standings, such as a lead that stays a lead, show no new sprite:
				// nowResultSp stays transparent and prevResultSp keeps showing.
				if( Debug.isDebugBuild )
				{
					Debug.Log( "ShowCoroutine error prevResult:" + prevResult + " nowResult:" + nowResult );
				}

				nowResultSp.SetColor( Constants.COLOR_CLEAR );
			}
		}

		// Carries nowResultSp's current image into prevResultSp, which keeps it across Close and
		// fades it in on the next run.
		prevResultSp.SetImage( nowResultSp.GetSpName() );
		yield break;
	}

	public void Hide()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Fades every widget out in 0.1 s and waits 0.2 s, but leaves the object active; Hide
	/// deactivates it.
	/// </summary>
	public IEnumerator HideCoroutine()
	{
		var waitTime = 0.1f;

		var tween = MyTween.Add( topFrameSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( bottomFrameSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( vsSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( mon1Sp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( mon2Sp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( bgSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( bgFadeSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		tween = MyTween.Add( proglessSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
		tween.FadeUIWidget( 0f );

		prevResultSp.Fade( 0f, waitTime );
		nowResultSp.Fade( 0f, waitTime );
		myPointNumSp.Fade( 0f, waitTime );
		enemyPointNumSp.Fade( 0f, waitTime );

		yield return new WaitForSeconds( waitTime + 0.1f );
	}

	/// <summary>
	/// Snaps the frames and backgrounds to their closed layout and makes every widget transparent.
	/// </summary>
	public	void Close()
	{
		topFrameSp.transform.localPosition = TOP_FRAME_CLOSE_POS;
		bottomFrameSp.transform.localPosition = BOT_FRAME_CLOSE_POS;
		bgSp.transform.localScale = BG_CLOSE_SCALE;
		bgFadeSp.transform.localScale = BG_CLOSE_SCALE;

		topFrameSp.color = Constants.COLOR_CLEAR;
		bottomFrameSp.color = Constants.COLOR_CLEAR;
		bgFadeSp.color = Constants.COLOR_CLEAR;

		prevResultSp.SetColor( Constants.COLOR_CLEAR );
		prevResultSp.transform.localPosition = RESULT_SP_POS;	
		prevResultSp.transform.localScale = Vector3.one;

		nowResultSp.SetColor( Constants.COLOR_CLEAR );
		nowResultSp.transform.localPosition = RESULT_SP_POS;	
		nowResultSp.transform.localScale = Vector3.one;

		vsSp.color = Constants.COLOR_CLEAR;
		mon1Sp.color = Constants.COLOR_CLEAR;
		mon2Sp.color = Constants.COLOR_CLEAR;

		myPointNumSp.SetColor( Constants.COLOR_CLEAR );
		enemyPointNumSp.SetColor( Constants.COLOR_CLEAR );

		proglessSp.color = Constants.COLOR_CLEAR;

		// Unlike the others, the background keeps its own RGB tint and only its alpha becomes 0.
		var color = bgSp.color;
		color.a = 0f;
		bgSp.color = color;
	}

	/// <summary>
	/// Loads the prefab from Resources and attaches it to parentObj, 200 units below the parent's
	/// origin.
	/// </summary>
	public static TotalResultNGUIScoreViewer CreateObject( GameObject parentObj )
	{
		var path = "Prefabs/Game/Result/TotalResultNGUIScoreViewer";
		var prefab = Instantiate( Resources.Load( path ), Vector3.zero, parentObj.transform.localRotation ) as GameObject;
		var rot = prefab.transform.localRotation;
		var scale = prefab.transform.localScale;
		// Assigning transform.parent keeps the world transform, so the prefab's local rotation and
		// scale are read first and written back after.
		prefab.transform.parent = parentObj.transform;
		prefab.transform.localPosition = Vector3.down * 200;
		prefab.transform.localRotation = rot;
		prefab.transform.localScale = scale;

		return prefab.GetComponent<TotalResultNGUIScoreViewer>();
	}
}
