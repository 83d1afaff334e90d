/*
 * Each instance is one round's row in a scrolling round list: the month, each side's points and,
 * for the local side, a win, lose or draw sprite. Init fills the row and parks it off-screen at
 * OUT_POS. Show slides it into place, and ShowContent then reveals the numbers and animates the
 * result sprite. SetDepth returns the next free depth so the caller can stack the following row.
 */
using UnityEngine;
using System.Collections;

public class TotalResultNGUIScrollContainer : MonoBehaviour
{
	private const string RESULT_SP_NAME_WIN = "win";
	private const string RESULT_SP_NAME_LOSE = "lose";
	private const string RESULT_SP_NAME_DRAW = "draw";

	[SerializeField]
	private GameObject rootObj = null;
	[SerializeField]
	private UISprite monthSp = null;
	[SerializeField]
	private UISprite resultSp = null;
	[SerializeField]
	private UISprite bgSp = null;
	[SerializeField]
	private UISprite myMonSp = null;
	[SerializeField]
	private UISprite enemyMonSp = null;

	private CommonNGUINumberSprite myPointNumSp = null;
	private CommonNGUINumberSprite enemyPointNumSp = null;

	/// <summary>
	/// Off-screen x offset that the root sits at while hidden; Show moves it back to zero.
	/// </summary>
	private static readonly Vector3 OUT_POS = Vector3.right * 768;

	private static readonly Vector3 RESULT_SP_SCALE_WIN = Vector3.one * 0.6f;
	private static readonly Vector3 RESULT_SP_SCALE_LOSE = Vector3.one * 0.6f;
	private static readonly Vector3 RESULT_SP_SCALE_DRAW = Vector3.one * 0.6f;

	/// <summary>
	/// Init must run first, because Show, ShowContent and SetDepth use the number sprites created
	/// here. It returns the next free depth after this row.
	/// </summary>
	public int Init( UIScrollView uiScrollView, GameRoundDataManager.RoundData roundData, int depth )
	{
		var dragScrollView = gameObject.GetComponent<UIDragScrollView>();
		// Dragging this row drives the shared scroll view.
		dragScrollView.scrollView = uiScrollView;

		myPointNumSp = CommonNGUINumberSprite.CreateObject( rootObj, true );
		myPointNumSp.Init( 0, UIWidget.Pivot.Center, "UI" );
		myPointNumSp.transform.localPosition = Vector3.left * 130;
		myPointNumSp.transform.localScale = Vector3.one * 0.6f;

		enemyPointNumSp = CommonNGUINumberSprite.CreateObject( rootObj, true );
		enemyPointNumSp.Init( 0, UIWidget.Pivot.Center, "UI" );
		enemyPointNumSp.transform.localPosition = Vector3.right * 60;
		enemyPointNumSp.transform.localScale = Vector3.one * 0.6f;

		// The month sprite is chosen by round number, e.g. round 3 uses "month_3", and then shown
		// at half of its native size.
		monthSp.spriteName = "month_" + roundData.round;
		monthSp.MakePixelPerfect();
		monthSp.transform.localScale = Vector3.one * 0.5f;

		CommonNGUINumberSprite numSp = null;

		// Only the winner's number gets winPoint. In a draw, both numbers stay at their initial 0.
		if( !roundData.drawFlg )
		{
			if( roundData.winPlayerType == GameController.PlayerType.MY )
			{
				numSp = myPointNumSp;
				resultSp.spriteName = RESULT_SP_NAME_WIN;
				resultSp.MakePixelPerfect();
				resultSp.transform.localScale = RESULT_SP_SCALE_WIN;
			}
			else
			{
				numSp = enemyPointNumSp;
				resultSp.spriteName = RESULT_SP_NAME_LOSE;
				resultSp.MakePixelPerfect();
				resultSp.transform.localScale = RESULT_SP_SCALE_LOSE;
			}

			numSp.SetNumber( roundData.winPoint );	
		}
		else
		{
			resultSp.spriteName = RESULT_SP_NAME_DRAW;
			resultSp.MakePixelPerfect();
			resultSp.transform.localScale = RESULT_SP_SCALE_DRAW;
		}
	
		var tPos = myPointNumSp.transform.localPosition;
		// Places each icon after its number, at 10 units per digit plus 20. Example: two digits at
		// x = -130 gives x = -90.
		tPos.x += myPointNumSp.GetNumLength() * 10 + 20;
		myMonSp.transform.localPosition = tPos;
        
        tPos = enemyPointNumSp.transform.localPosition;
		tPos.x += enemyPointNumSp.GetNumLength() * 10 + 20;
		enemyMonSp.transform.localPosition = tPos;

		// Hides instantly so the row starts off-screen.
		Hide( 0f );

		return SetDepth( depth );
	}

	public int SetDepth( int depth = 0 )
	{
		bgSp.depth = depth++;
		myMonSp.depth = depth++;
		enemyMonSp.depth = depth++;
		monthSp.depth = depth++;
		resultSp.depth = depth++;
		depth = myPointNumSp.SetDepth( depth );
		depth = enemyPointNumSp.SetDepth( depth );

		return depth;
	}

	/// <summary>
	/// A time of 0 or less snaps the row into place; a positive time slides it over that many
	/// seconds.
	/// </summary>
	public void	Show( float time, bool contentFlg = true )
	{
		var myPlayer = RPCManager.instance.pgm.myPlayerData;

		if( time > 0f )
		{
			var tween = MyTween.Add( rootObj, time, 0, MyTween.Loop.ONCE );
			tween.Move( Vector3.zero );
		}
		else
		{
			rootObj.transform.localPosition = Vector3.zero;
		}

		myPointNumSp.gameObject.SetActive( contentFlg );
		enemyPointNumSp.gameObject.SetActive( contentFlg );
		// The result sprite is only shown when isPlayer() is true, even if contentFlg is set.
		resultSp.gameObject.SetActive( contentFlg && myPlayer.isPlayer() );
	}

	/// <summary>
	/// Picks the animation from the sprite name Init set. Waits for that animation's length, or 0.3
	/// s when isPlayer() is false.
	/// </summary>
	public IEnumerator ShowContent()
	{
		var myPlayer = RPCManager.instance.pgm.myPlayerData;

		myPointNumSp.SetColor( Constants.COLOR_CLEAR );
		enemyPointNumSp.SetColor( Constants.COLOR_CLEAR );

		myPointNumSp.gameObject.SetActive( true );
		enemyPointNumSp.gameObject.SetActive( true );

		var waitTime = 0.3f;

		myPointNumSp.Fade( 1f, waitTime );
		enemyPointNumSp.Fade( 1f, waitTime );

		if( myPlayer.isPlayer() )
		{
			resultSp.color = Constants.COLOR_CLEAR;
			resultSp.gameObject.SetActive( true );

			if( resultSp.spriteName.Equals( RESULT_SP_NAME_WIN ) )
			{
				waitTime = 0.5f;

				// Win shrinks from 1.2 to 0.6 with EaseBackOut, lose drops from 20 units above
				// over 1 s, and draw grows from zero.
				resultSp.transform.localScale = RESULT_SP_SCALE_WIN * 2;
				var tween = MyTween.Add( resultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.FadeUIWidget( 1f );
				tween.Scale( RESULT_SP_SCALE_WIN, new MyTween.Easing( MyTween.EaseBackOut ) );
			}
			else if( resultSp.spriteName.Equals( RESULT_SP_NAME_LOSE ) )
			{
				waitTime = 1f;

				var pos = resultSp.transform.localPosition;
				resultSp.transform.localPosition = pos + Vector3.up * 20;

				var tween = MyTween.Add( resultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.FadeUIWidget( 1f );
				tween.Move( pos );
			}
			else
			{
				waitTime = 0.5f;

				resultSp.transform.localScale = Vector3.zero;
				var tween = MyTween.Add( resultSp.gameObject, waitTime, 0f, MyTween.Loop.ONCE );
				tween.FadeUIWidget( 1f );
				tween.Scale( RESULT_SP_SCALE_DRAW, new MyTween.Easing( MyTween.EaseBackOut ) );
			}
		}

		SoundManager.instance.PlaySe( SoundManager.SeType.TAKE_OUT_CARD );

		yield return new WaitForSeconds( waitTime );
	}

	/// <summary>
	/// Same snap-or-slide rule as Show, but toward OUT_POS.
	/// </summary>
	public void Hide( float time )
	{
		if( time > 0f )
		{
			var tween = MyTween.Add( rootObj, time, 0, MyTween.Loop.ONCE );
			tween.Move( OUT_POS );
		}
		else
		{
			rootObj.transform.localPosition = OUT_POS;
		}
	}

	/// <summary>
	/// The prefab's local position, rotation and scale are read before reparenting and written back
	/// after, so the parent does not change them.
	/// </summary>
	public static TotalResultNGUIScrollContainer CreateObject( GameObject parentObj )
	{
		var path = "Prefabs/Game/Result/TotalResultNGUIScrollContainer";
		var prefab = Instantiate( Resources.Load( path ), Vector3.zero, parentObj.transform.localRotation ) as GameObject;
		var pos = prefab.transform.localPosition;
		var rot = prefab.transform.localRotation;
		var scale = prefab.transform.localScale;
		prefab.transform.parent = parentObj.transform;
		prefab.transform.localPosition = pos;
		prefab.transform.localRotation = rot;
		prefab.transform.localScale = scale;

		return prefab.GetComponent<TotalResultNGUIScrollContainer>();
	}
}
