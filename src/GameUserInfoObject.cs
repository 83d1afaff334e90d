/*
 * Manages one user's icon on the game screen. CreateObject places a new object off-screen, and
 * Init builds the icon, NG mark, name label and parent mark under it. SetUserType stores the new
 * slot and index, then SetViewObj sets visibility and frame style and SetPos picks an animated
 * transition based on the previous slot. Moves that first leave another row tween the icon
 * off-screen and start the entry slide only from that tween's OnFinish callback. Init must run
 * before methods that use the child objects, because they are created there.
 */
using UnityEngine;

/// <summary>
/// ゲーム中に表示するユーザーのアイコン管理
/// </summary>
public class GameUserInfoObject : MonoBehaviour
{
	/// <summary>
	/// NONE hides the whole object, MY and ENEMY are the two player slots, and the two spectator
	/// values are rows of icons placed by typeIndex.
	/// </summary>
	public enum Type
	{
		/// <summary>非表示用</summary>
		NONE,

		/// <summary>自分</summary>
		MY,

		/// <summary>相手</summary>
		ENEMY,

		/// <summary>自分側の見学者</summary>
		PLAYER_SPECTOR,

		/// <summary>表示側の見学者</summary>
		SPECTOR_SPECTOR
	}

	/// <summary>アイコンアニメーションの時間</summary>
	private const float ICON_MOVE_TIME = 0.2f;

	/// <summary>見学者アイコンの表示数</summary>
	public const int SPECTOR_ICON_MAX = 6;

	/// <summary>アイコンサイズ</summary>
	private const float ICON_SIZE = 140f;
	/// <summary>自分・相手のアイコンスケール</summary>
	public const float PLAYER_ICON_SCALE = 0.8f;
	/// <summary>見学者アイコンスケール</summary>
	public const float SPECTOR_ICON_SCALE = 0.6f;

	/// <summary>自分／相手の見学者アイコンオフセット</summary>
	private const float PLAYER_SPECTOR_OFFSET_X = 84f;

	/// <summary>表示側見学者の見学者アイコンオフセット</summary>
	private const float SPECTOR_SPECTOR_OFFSET_X = 84f;


	/// <summary>アイコンエリアタッチ処理に使う大きさ</summary>
	private static readonly Vector3 ICON_HIT_SIZE = new Vector3(ICON_SIZE - 10, ICON_SIZE + 20, 1);
	/// <summary>アイコンエリアタッチ処理に使う座標</summary>
	private static readonly Vector3 ICON_HIT_CENTOR = new Vector3(0, 12, 0);

	/// <summary>表示していないときの座標</summary>
	private static readonly Vector3 TYPE_OUT_POS = new Vector3(0, -2000, 0);

	/// <summary>親マークの座標</summary>
	private static readonly Vector3 PARENT_ICON_POS = new Vector3(40, -40, 0);
	/// <summary>NGマークの座標</summary>
	private static readonly Vector3 USER_ICON_NG_POS = new Vector3(-22, -40, 0);

	/// <summary>親マークのスケール</summary>
	private const float PARENT_ICON_SCALE = 1f;


	/// <summary>表示種別</summary>
	private Type type = Type.NONE;

	/// <summary>表示インデックス</summary>
	private int typeIndex = 0;

	/// <summary>見学者アイコンオフセット</summary>
	public static float SPECTOR_ICON_OFFSET { get { return (UIRoot.Width - 504f) / (SPECTOR_ICON_MAX + 1); } }


	/// <summary>自分の表示座標</summary>
	public static Vector3 TYPE_MY_POS { get { return new Vector3(54 - UIRoot.Width/2, -ICON_SIZE, 0); } }

	/// <summary>相手の表示座標</summary>
	public static Vector3 TYPE_ENEMY_POS { get { return new Vector3(-54 + UIRoot.Width / 2, 268, 0); } }

	/// <summary>見学者の表示座標</summary>
	public static Vector3 TYPE_PLAY_SPECTOR_POS { get { return new Vector3(60 - UIRoot.Width/2, UIRoot.Height/2 - 42, 0); } }

	/// <summary>観戦者の表示座標</summary>
	public static Vector3 TYPE_SPECTOR_SPECTOR_POS { get { return new Vector3(60 - UIRoot.Width/2, -(UIRoot.Height / 2 - 72), 0); } }

	/// <summary>
	/// Set once in Init; SetNg reads its userId to decide whether the NG mark is visible.
	/// </summary>
	public UserInfoData userInfo { get; private set; }

	/// <summary>ユーザーアイコン</summary>
	private NGUIUserIcon userIcon;

	/// <summary>ユーザーが登録したNGリストに乗っているかどうか</summary>
	private CommonNGUISprite ngSp;

	/// <summary>ユーザー名表示ラベル</summary>
	private CommonNGUILabel nameLabel;

	/// <summary>親マーク</summary>
	private CommonNGUISprite parentIconSp;

	/// <summary>
	/// Remembered so SetNg can reapply the same layering after it toggles the NG mark.
	/// </summary>
	private	int baseDepth;


	// 表示タイプ別に表示状態を変更する
	private void SetViewObj()
	{
		// NONE only deactivates the object, so SetPos has no NONE case and the icon stays wherever
		// it last was.
		switch (type)
		{
			case Type.NONE:
				gameObject.SetActive(false);
				break;
			case Type.MY:
				gameObject.SetActive(true);
				// Player slots use the frame with a name area and show the label, while both
				// spectator rows use the normal frame and hide the name.
				userIcon.SetFrameType(NGUIUserIcon.FrameType.WITH_NAME_TOP);
				nameLabel.gameObject.SetActive(true);
				break;
			case Type.ENEMY:
				gameObject.SetActive(true);
				userIcon.SetFrameType(NGUIUserIcon.FrameType.WITH_NAME_TOP);
				nameLabel.gameObject.SetActive(true);
				break;
			case Type.PLAYER_SPECTOR:
				gameObject.SetActive(true);
				userIcon.SetFrameType(NGUIUserIcon.FrameType.NORMAL);
				nameLabel.gameObject.SetActive(false);
				break;
			case Type.SPECTOR_SPECTOR:
				gameObject.SetActive(true);
				userIcon.SetFrameType(NGUIUserIcon.FrameType.NORMAL);
				nameLabel.gameObject.SetActive(false);
				break;
		}
	}

	// 表示タイプ別に座標を変更する
	private void SetPos(Type prevType, int prevIndex)
	{
		switch (type)
		{
			case Type.MY:
				{
					// Coming from NONE, PLAYER_SPECTOR or ENEMY, the icon snaps off the left edge
					// and slides in. From SPECTOR_SPECTOR it first exits downward. MY to MY does
					// nothing, even if the index changed.
					if (prevType == Type.NONE)
					{
						SetPosNone2My();
					}
					else if (prevType == Type.MY)
					{
						// any
					}
					else if (prevType == Type.SPECTOR_SPECTOR)
					{
						SetPosSpectorSpector2My();
					}
					else
					{
						SetPosNone2My();
					}
				}
				break;

			case Type.ENEMY:
				{
					// Each previous type has its own branch. A player-side icon (MY) exits to the
					// left before entering from the right.
					if (prevType == Type.NONE)
					{
						SetPosNone2Enemy();
					}
					else if (prevType == Type.ENEMY)
					{
						// any
					}
					else if (prevType == Type.PLAYER_SPECTOR)
					{
						SetPosPlayerSpector2Enemy();
					}
					else if (prevType == Type.SPECTOR_SPECTOR)
					{
						SetPosSpectorSpector2Enemy();
					}
					else if (prevType == Type.MY)
					{
						SetPosMy2Enemy();
					}
					else
					{
						SetPosNone2Enemy();
					}
				}
				break;

			case Type.PLAYER_SPECTOR:
				{
					if (prevType == Type.NONE)
					{
						SetPosNone2PlayerSpector();
					}
					else if (prevType == Type.PLAYER_SPECTOR)
					{
						// Within the same row, a changed index slides the icon sideways to its new
						// slot without leaving the screen, for example from slot 1 to slot 3.
						if (prevIndex != typeIndex)
						{
							SetPosPlayerSpectorIndexRefresh();
						}
					}
					else if (prevType == Type.SPECTOR_SPECTOR)
					{
						SetPosSpectorSpector2PlayerSpector();
					}
					else
					{
						// From MY or ENEMY there is no exit tween: the icon jumps straight to the
						// off-screen start on the right and slides in.
						SetPosNone2PlayerSpector();
					}
				}
				break;

			case Type.SPECTOR_SPECTOR:
				{
					if (prevType == Type.NONE)
					{
						SetPosNone2SpectorSpector();
					}
					else if (prevType == Type.SPECTOR_SPECTOR)
					{
						if (prevIndex != typeIndex)
						{
							SetPosSpectorSpectorIndexRefresh();
						}
					}
					else
					{
						// Every previous type except NONE and SPECTOR_SPECTOR, including
						// PLAYER_SPECTOR, jumps directly to the entry start without an exit
						// animation.
						SetPosNone2SpectorSpector();
					}
				}
				break;
		}
	}

	/// <summary>非表示→自分の表示</summary>
	private void SetPosNone2My()
	{
		// 表示位置入れ替え
		var pos = TYPE_MY_POS;
		// The start point is 112 units past the left edge at the target's height. With
		// UIRoot.Width 1136, x starts at -680 and the tween moves it to 54 - 568 = -514.
		pos.x = -UIRoot.Width / 2 - 112;
		gameObject.transform.localPosition = pos;
		// Scale is applied at once and is not part of the tween.
		gameObject.transform.localScale = Vector3.one * PLAYER_ICON_SCALE;

		// 表示位置に移動
		pos = TYPE_MY_POS;
		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
	}

	/// <summary>表示観戦者→自分の表示</summary>
	private void SetPosSpectorSpector2My()
	{
		// The entry slide runs only once the downward exit has finished, so the icon leaves at the
		// bottom and then comes in from the left.
		SetPosSpectorSpectorOutWithAction(() =>
		{
			SetPosNone2My();
		});
	}

	/// <summary>
	/// Places the icon in its own slot at player scale immediately, with no tween.
	/// </summary>
	private void SetPosMy()
	{
		gameObject.transform.localPosition = TYPE_MY_POS;
		gameObject.transform.localScale = Vector3.one * PLAYER_ICON_SCALE;
	}

	/// <summary>非表示→相手の表示</summary>
	private void SetPosNone2Enemy()
	{
		// 表示位置入れ替え
		var pos = TYPE_ENEMY_POS;
		// Mirror of the own-slot entry: the icon starts 112 units beyond the right edge and slides
		// left into place.
		pos.x = UIRoot.Width / 2 + 112;
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = Vector3.one * PLAYER_ICON_SCALE;

		// 表示位置に移動
		pos = TYPE_ENEMY_POS;
		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
	}

	/// <summary>自分の見学者の表示→相手の表示</summary>
	private void SetPosPlayerSpector2Enemy()
	{
		SetPosPlayerSpectorOutWithAction(() =>
		{
			SetPosNone2Enemy();
		});
	}

	/// <summary>表示観戦者→相手の表示</summary>
	private void SetPosSpectorSpector2Enemy()
	{
		SetPosSpectorSpectorOutWithAction(() =>
		{
			SetPosNone2Enemy();
		});
	}

	/// <summary>
	/// The icon exits to the left, then enters from the right.
	/// </summary>
	private void SetPosMy2Enemy()
	{
		SetPosMyOutWithAction(() =>
		{
			SetPosNone2Enemy();
		});
	}

	private void SetPosEnemy()
	{
		gameObject.transform.localPosition = TYPE_ENEMY_POS;
		gameObject.transform.localScale = Vector3.one * PLAYER_ICON_SCALE;
	}

	/// <summary>非表示→自分の見学者の表示</summary>
	private void SetPosNone2PlayerSpector()
	{
		// 表示位置入れ替え
		var pos = TYPE_PLAY_SPECTOR_POS;
		// The start point is the slot position shifted one full screen width to the right. Slot
		// spacing is 84 + SPECTOR_ICON_OFFSET. With a width of 1136 the offset is (1136 - 504) / 7
		// ≈ 90.3, so index 2 sits about 348.6 right of the row base.
		pos.x += (PLAYER_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex + UIRoot.Width;
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = Vector3.one * SPECTOR_ICON_SCALE;

		// 表示位置に移動
		pos = TYPE_PLAY_SPECTOR_POS;
		pos.x += (PLAYER_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex;
		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
	}

	/// <summary>表示観戦者→自分の見学者の表示</summary>
	private void SetPosSpectorSpector2PlayerSpector()
	{
		SetPosSpectorSpectorOutWithAction(() =>
		{
			SetPosNone2PlayerSpector();
		});
	}

	/// <summary>自分の見学者の表示→自分の見学者の表示(index再調整)</summary>
	private void SetPosPlayerSpectorIndexRefresh()
	{
		// 表示位置を移動先に再更新
		var pos = TYPE_PLAY_SPECTOR_POS;
		// Only the target x changes. The tween starts from the current position and leaves the
		// scale as it is.
		pos.x += (PLAYER_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex;
		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
	}

	private void SetPosPlayerSpector()
	{
		var pos = TYPE_PLAY_SPECTOR_POS;
		pos.x += (PLAYER_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex;
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = Vector3.one * SPECTOR_ICON_SCALE;
	}

	/// <summary>非表示→観戦者の表示</summary>
	private void SetPosNone2SpectorSpector()
	{
		// 表示位置入れ替え
		var pos = TYPE_SPECTOR_SPECTOR_POS;
		pos.x += (SPECTOR_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex + UIRoot.Width;
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = Vector3.one * SPECTOR_ICON_SCALE;

		// 表示位置に移動
		pos = TYPE_SPECTOR_SPECTOR_POS;
		pos.x += (SPECTOR_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex;
		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
	}

	private void SetPosSpectorSpectorIndexRefresh()
	{
		// 表示位置を移動先に再更新
		var pos = TYPE_SPECTOR_SPECTOR_POS;
		pos.x += (SPECTOR_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex;
		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
	}

	/// <summary>
	/// Snaps to the slot position only; scale is not touched here.
	/// </summary>
	private void SetPosSpectorSpector()
	{
		var pos = TYPE_SPECTOR_SPECTOR_POS;
		pos.x += (SPECTOR_SPECTOR_OFFSET_X + SPECTOR_ICON_OFFSET) * typeIndex;
		gameObject.transform.localPosition = pos;
	}

	/// <summary>自分のアイコン表示を画面外に移動</summary>
	/// <param name="act">移動完了後の</param>
	private void SetPosMyOutWithAction(System.Action act = null)
	{
		// The current y is kept and only x is replaced, so the exit is horizontal from wherever
		// the icon is now, even partway through another move.
		var pos = gameObject.transform.localPosition;
		pos.x = -UIRoot.Width / 2 - 112;

		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
		// act is attached to the tween's OnFinish, so it runs after the move rather than
		// immediately.
		if(act != null)
		{
			tween.OnFinish += () =>
			{
				act();
			};
		}
	}

	/// <summary>相手のアイコン表示を画面外に移動</summary>
	/// <param name="act">移動完了後の</param>
	private void SetPosEnemyOutWithAction(System.Action act = null)
	{
		var pos = gameObject.transform.localPosition;
		pos.x = UIRoot.Width / 2 + 112;

		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
		if (act != null)
		{
			tween.OnFinish += () =>
			{
				act();
			};
		}
	}

	/// <summary>自分側の見学者のアイコン表示を画面外に移動</summary>
	/// <param name="act">移動完了後の</param>
	private void SetPosPlayerSpectorOutWithAction(System.Action act = null)
	{
		var pos = gameObject.transform.localPosition;
		// The own-side spectator row exits upward: y is set 84 above the top edge and x is kept.
		pos.y = UIRoot.Height / 2 + 84;

		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
		if (act != null)
		{
			tween.OnFinish += () =>
			{
				act();
			};
		}
	}

	/// <summary>表示観戦者のアイコン表示を画面外に移動</summary>
	/// <param name="act">移動完了後の</param>
	private void SetPosSpectorSpectorOutWithAction(System.Action act = null)
	{
		var pos = gameObject.transform.localPosition;
		// The viewer-side spectator row exits downward, to 84 below the bottom edge.
		pos.y = -UIRoot.Height / 2 - 84;

		var tween = MyTween.Add(gameObject, ICON_MOVE_TIME);
		tween.Move(pos);
		if (act != null)
		{
			tween.OnFinish += () =>
			{
				act();
			};
		}
	}

	/// <summary>
	/// Because type starts as NONE, calling this with the defaults (NONE, index 0) makes
	/// SetUserType return early. The object then stays at TYPE_OUT_POS and its active state is left
	/// unchanged.
	/// </summary>
	public void Init(UserInfoData userInfo, Type type = Type.NONE, int typeIndex = 0, int depth = 0)
	{
		this.userInfo = userInfo;

		userIcon = NGUIUserIcon.CreateObject(gameObject);
		userIcon.Init(userInfo.userId, NGUIUserIcon.FrameType.NORMAL);

		var atlas = HanafudaUtil.LoadResourceAtlas("UI");

		// NGマーク
		ngSp = CommonNGUISprite.CreateObject(userIcon.gameObject, false);
		// The NG mark is parented to the icon, not to this object, so it follows the icon.
		ngSp.Init(atlas, "ng");
		ngSp.transform.localPosition = USER_ICON_NG_POS;
		userIcon.AddSprite("ng", ngSp);

		// ユーザー名
		nameLabel = CommonNGUILabel.CreateObject(gameObject, true);
		nameLabel.SetParam(CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center);
		// The name sits 70 units above the icon's centre, centred in a 120 by 30 box.
		nameLabel.SetParam(CommonNGUILabel.ParamType.POS, Vector3.up * 70);
		nameLabel.SetParam(CommonNGUILabel.ParamType.COLOR, Color.black);
		nameLabel.SetParam(CommonNGUILabel.ParamType.EFFECT_STYLE, UILabel.Effect.None);
		nameLabel.SetParam(CommonNGUILabel.ParamType.SIZE, 18);
		nameLabel.SetParam(CommonNGUILabel.ParamType.WIDTH, 120);
		nameLabel.SetParam(CommonNGUILabel.ParamType.HEIGHT, 30);
		nameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, userInfo.userName);

		// 親マーク
		parentIconSp = CommonNGUISprite.CreateObject(gameObject, false);
		parentIconSp.Init("Game", "icon_oya");
		parentIconSp.transform.localPosition = PARENT_ICON_POS;
		parentIconSp.transform.localScale = Vector3.one * PARENT_ICON_SCALE;

		// 表示位置を指定状態にする
		SetUserType(type, typeIndex);

		// NGかどうか再チェック
		SetNg();

		// depth指定
		SetDepth(depth);
	}

	/// <summary>
	/// NONE destroys the object at once. Every visible slot first slides out in its own direction
	/// and destroys the object only when that tween finishes.
	/// </summary>
	public void Destroy()
	{
		switch (type)
		{
			case Type.NONE:
				GameObject.Destroy(gameObject);
				break;
			case Type.MY:
				SetPosMyOutWithAction(() =>
				{
					GameObject.Destroy(gameObject);
				});
				break;
			case Type.ENEMY:
				SetPosEnemyOutWithAction(() =>
				{
					GameObject.Destroy(gameObject);
				});
				break;
			case Type.PLAYER_SPECTOR:
				SetPosPlayerSpectorOutWithAction(() =>
				{
					GameObject.Destroy(gameObject);
				});
				break;
			case Type.SPECTOR_SPECTOR:
				SetPosSpectorSpectorOutWithAction(() =>
				{
					GameObject.Destroy(gameObject);
				});
				break;
		}
	}

	// 表示方法変更
	public void SetUserType(Type type, int typeIndex = 0)
	{
		// The old values are captured before they are overwritten, because SetPos needs them to
		// choose the transition.
		Type pType = this.type;
		int pIndex = this.typeIndex;

		// Repeating the same type and index is a no-op, so the same call does not restart tweens.
		if (pType == type && pIndex == typeIndex)
		{
			return;
		}

		// The fields are updated first because SetViewObj and SetPos both read the new values.
		this.type = type;
		this.typeIndex = typeIndex;

		// 表示内容を指定type状態に調整
		SetViewObj();
		// 指定type状態に移動
		SetPos(pType, pIndex);
	}

	// 表示タイプを取得する
	public Type GetUserType()
	{
		return type;
	}

	/// <summary>
	/// Depths are handed out in a chain: the icon starts at depth and returns a value, the label
	/// takes that value, and the parent mark starts one higher. The return value is whatever the
	/// parent mark's SetDepth yields, so callers can stack further widgets above it.
	/// </summary>
	public int SetDepth(int depth)
	{
		// アイコンの裏側に表示
		this.baseDepth = depth;
		depth = userIcon.SetDepth(depth);
		// ユーザー名はアイコンより奥に
		nameLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		// 親アイコンはユーザー名より奥に
		depth = parentIconSp.SetDepth(depth);

		return depth;
	}

	/// <summary>
	/// Only the icon and the parent mark are tinted. The name label and the NG mark keep their
	/// colours.
	/// </summary>
	public void SetDark(bool darkFlg = true)
	{
		if (darkFlg == true)
		{
			userIcon.SetColor(Color.gray);
			parentIconSp.SetColor(Color.gray);
		}
		else
		{
			userIcon.SetColor(Color.white);
			parentIconSp.SetColor(Color.white);
		}
	}

	public void SetParent(bool parentFlg)
	{
		// The parent mark's active state changes only when it differs from the requested one.
		if (parentIconSp.gameObject.activeSelf != parentFlg)
		{
			parentIconSp.gameObject.SetActive(parentFlg);
		}
	}

	public void SetClickAction(System.Action<string> onClickAction)
	{
		userIcon.SetClickAction(onClickAction);
	}

	public void SetClickActionEnable(bool enabled)
	{
		userIcon.SetClickEnable(enabled);
	}

	// ユーザーNGをセットする
	public void SetNg()
	{
		// Visibility comes from GlobalData's NG list, keyed by this user's id. Depth is then
		// rebuilt from baseDepth, so the layering matches the last SetDepth call.
		if (GlobalData.instance.isNgUser(userInfo.userId) == true)
		{
			ngSp.gameObject.SetActive(true);
		}
		else
		{
			ngSp.gameObject.SetActive(false);
		}

		// depth再設定
		SetDepth(baseDepth);
	}

	/// <summary>
	/// The new object goes on the NGUI layer under parentObj, starting at TYPE_OUT_POS below the
	/// screen. Rotation and scale are read before parenting and written back after, so they keep
	/// their values once the object is reparented.
	/// </summary>
	public static GameUserInfoObject CreateObject(GameObject parentObj)
	{
		var obj = new GameObject();
		obj.name = "GameUserInfoObject";
		obj.layer = LayerMask.NameToLayer("NGUI");
		var pos = obj.transform.localPosition;
		var rot = obj.transform.localRotation;
		var scale = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = TYPE_OUT_POS;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
		return obj.AddComponent<GameUserInfoObject>();
	}
}
