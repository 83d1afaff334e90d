/*
 * A label on a background strip that slides in from the left edge for MY or the right edge for
 * ENEMY, with rows stacked downward by viewIndex. Init picks the layout from the per-player tables
 * and parks the strip off-screen. Show and Hide are coroutines that tween between GetOutPos and
 * GetViewPos and then wait for the same duration. bgSp comes from the serialized field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUserPlayInfoBaseViewer : MonoBehaviour
{
	[SerializeField]
	protected UISprite bgSp;

	protected const int BG_SP_WIDTH = 160;
	protected const int BG_SP_HEIGHT = 32;
	protected const float OFFSET_POS_Y = 36.0f;

	/// <summary>
	/// Sign for the x position: -1 puts the strip on the left edge (MY) and 1 on the right edge
	/// (ENEMY).
	/// </summary>
	protected static readonly Dictionary<GameController.PlayerType, int> BG_SP_OFFSET = new Dictionary<GameController.PlayerType, int>()
	{
		{ GameController.PlayerType.MY,	-1 },
		{ GameController.PlayerType.ENEMY, 1 }
	};

	protected static readonly Dictionary<CommonNGUILabel.ParamType, object> MON_LAVEL_COMMON_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>()
	{
		{ CommonNGUILabel.ParamType.COLOR, Color.white },
		{ CommonNGUILabel.ParamType.SIZE, 20 },
		{ CommonNGUILabel.ParamType.WIDTH, 120 },
		{ CommonNGUILabel.ParamType.HEIGHT, 23 },
	};

	protected static readonly Dictionary<GameController.PlayerType, Dictionary<CommonNGUILabel.ParamType, object>> MON_LAVEL_PLAYER_PARAM = new Dictionary<GameController.PlayerType, Dictionary<CommonNGUILabel.ParamType, object>>()
	{
		{
			GameController.PlayerType.MY, new Dictionary<CommonNGUILabel.ParamType, object>()
			{
				{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left },
				{ CommonNGUILabel.ParamType.POS, Vector3.right * 10 }
			}
		},
		{
			GameController.PlayerType.ENEMY, new Dictionary<CommonNGUILabel.ParamType, object>()
			{
				{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right },
				{ CommonNGUILabel.ParamType.POS, Vector3.left * 10 }
			}
		}
	};

	protected static readonly Dictionary<GameController.PlayerType, int> VIEW_POS_Y = new Dictionary<GameController.PlayerType, int>()
	{
		{ GameController.PlayerType.MY,	-212 },
		{ GameController.PlayerType.ENEMY, 196 }
	};

	/// <summary>
	/// The MY background is turned 180 degrees about z, while the ENEMY background keeps its own
	/// orientation.
	/// </summary>
	protected static readonly Dictionary<GameController.PlayerType, Vector3> VIEW_BG_ROT = new Dictionary<GameController.PlayerType, Vector3>()
	{
		{ GameController.PlayerType.MY, Vector3.forward * 180 },
		{ GameController.PlayerType.ENEMY, Vector3.zero }
	};

	protected CommonNGUILabel viewLabel;

	protected GameController.PlayerType playerType;

	protected int viewIndex;

	protected Vector3 GetViewPos()
	{
		// The view position sits on the screen edge, and each row index moves it down 36 units.
		// For MY at index 2, y = -212 - 72 = -284.
		return new Vector3(UIRoot.Width / 2 * BG_SP_OFFSET[playerType], VIEW_POS_Y[playerType] - OFFSET_POS_Y * viewIndex, 0);
	}

	protected Vector3 GetOutPos()
	{
		// The hidden position is BG_SP_WIDTH further out than the view position. With a width of
		// 1136, MY gives x = -(568 + 160) = -728.
		return new Vector3((UIRoot.Width / 2 + BG_SP_WIDTH) * BG_SP_OFFSET[playerType], VIEW_POS_Y[playerType] - OFFSET_POS_Y * viewIndex, 0);
	}

	public virtual void Init(GameController.PlayerType playerType)
	{
		this.playerType = playerType;

		bgSp.width = BG_SP_WIDTH;
		bgSp.height = BG_SP_HEIGHT;

		viewLabel = CommonNGUILabel.CreateObject(gameObject, true);
		// The shared parameters are applied first, then the side-specific pivot and offset.
		viewLabel.SetParam(MON_LAVEL_COMMON_PARAM);
		viewLabel.SetParam(MON_LAVEL_PLAYER_PARAM[playerType]);

		bgSp.transform.localEulerAngles = VIEW_BG_ROT[playerType];
		this.transform.localPosition = GetOutPos();

		SetDepth(0);
	}

	public virtual int SetDepth(int depth = 0)
	{
		// The background takes the given depth and the label the next one. For example, 0 gives
		// background 0 and label 1, and 2 is returned. viewLabel is null until Init creates it.
		bgSp.depth = depth++;
		if (viewLabel != null)
		{
			viewLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		}
		return depth;
	}

	public virtual IEnumerator Show(float time = 0.3f)
	{
		// Empty text ends the coroutine at once without activating or moving the strip.
		if (string.IsNullOrEmpty(viewLabel.textLabel.text) == true)
		{
			yield break;
		}

		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		var pos = GetViewPos();
		var tween = MyTween.Add(gameObject, time);
		tween.Move(pos);
		// The wait equals the tween time, so a caller that yields on this coroutine resumes once
		// the move is done.
		yield return new WaitForSeconds(time);
	}

	public virtual IEnumerator Hide(float time = 0.3f)
	{
		var pos = GetOutPos();
		var tween = MyTween.Add(gameObject, time);
		tween.Move(pos);
		yield return new WaitForSeconds(time);
	}
}
