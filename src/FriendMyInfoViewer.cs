/*
 * Builds the player's own info panel. CreateObject instantiates a prefab under a parent, and Init
 * moves the panel to VIEWER_POS. Init then creates a user icon, a name label, a friend-code label
 * and an invite button as children, filled from UserData.instance.userInfo. Each label takes its
 * layout from a static parameter dictionary and gets its per-user text afterward. SetDepth layers
 * the serialized sprites below the created parts and returns the next free depth, so a caller can
 * stack more widgets above it. Init must run before SetDepth or SetHitEnable, which use the parts
 * it creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  自分の情報表示
/// </summary>
public class FriendMyInfoViewer : MonoBehaviour {

  #region param
  /// <summary>ビューアー原点</summary>
  private static readonly Vector3 VIEWER_POS = new Vector3(0.0f, 270.0f, 0.0f);

  /// <summary>
  /// Applied as an absolute uniform local scale, replacing the button's own scale rather than
  /// multiplying it.
  /// </summary>
  private const float INVITA_BUTTON_SCALE = 0.65f;

  /// <summary>アイコン位置</summary>
  private static readonly Vector3 ICON_POS = new Vector3(-236.0f, 0.0f, 0.0f);

  /// <summary>ユーザー名ラベルパラメーター</summary>
  private static readonly Dictionary<CommonNGUILabel.ParamType, object> NAME_LABEL_PARAM =
    new Dictionary<CommonNGUILabel.ParamType, object> {
      { CommonNGUILabel.ParamType.PIVOT  , UIWidget.Pivot.Left        },
      { CommonNGUILabel.ParamType.POS    , new Vector3(-80.0f, 28.0f) },
      { CommonNGUILabel.ParamType.COLOR  , Color.white                },
      { CommonNGUILabel.ParamType.SIZE   , 30                         },
      { CommonNGUILabel.ParamType.WIDTH  , 200                        },
      { CommonNGUILabel.ParamType.HEIGHT , 35                         },
    };

  /// <summary>フレンドコードラベルパラメーター</summary>
  private static readonly Dictionary<CommonNGUILabel.ParamType, object> FRIEND_CODE_LABEL_PARAM =
    new Dictionary<CommonNGUILabel.ParamType, object> {
      { CommonNGUILabel.ParamType.PIVOT  , UIWidget.Pivot.Left        },
      { CommonNGUILabel.ParamType.POS    , new Vector3(-80.0f, -32.0f)},
      { CommonNGUILabel.ParamType.COLOR  , Color.white                },
      { CommonNGUILabel.ParamType.SIZE   , 30                         },
      { CommonNGUILabel.ParamType.WIDTH  , 200                        },
      { CommonNGUILabel.ParamType.HEIGHT , 35                         },
    };

  /// <summary>招待ボタン位置</summary>
  private static readonly Vector3 INVITA_BUTTON_POS = new Vector3(225.0f, 0.0f, 0.0f);
  #endregion // param

  #region private param
  /// <summary>背景</summary>
  [SerializeField]
  private UISprite bgSp = null;

  /// <summary>ユーザー名背景</summary>
  [SerializeField]
  private UISprite nameBgSp = null;

  /// <summary>ユーザー名ラベル</summary>
  [SerializeField]
  private UISprite nameSp = null;

  /// <summary>ユーザーID背景</summary>
  [SerializeField]
  private UISprite idBgSp = null;

  /// <summary>ユーザーIDラベル</summary>
  [SerializeField]
  private UISprite idSp = null;

  /// <summary>ユーザーアイコン</summary>
  private NGUIUserIcon userIcon = null;

  /// <summary>ユーザー名</summary>
  private CommonNGUILabel userNameLabel = null;

  /// <summary>ユーザーフレンドコード</summary>
  private CommonNGUILabel userFriendCode = null;

  /// <summary>招待ボタン</summary>
  private CommonNGUIButton invitaButton = null;
  #endregion // private param

  /// <summary>
  /// 初期化
  /// </summary>
  public void Init(Action onInvitaAction = null) {
    // ユーザー情報
    UserInfoData data = UserData.instance.userInfo;

    // ポジションの設定
    transform.localPosition = VIEWER_POS;

    // 子オブジェクトになる部品のインスタンス作成
    userIcon = NGUIUserIcon.CreateObject(gameObject);
    // The icon is loaded by user id with a normal frame and placed at the left edge, at x -236.
    userIcon.Init(data.userId, NGUIUserIcon.FrameType.NORMAL);
    userIcon.transform.localPosition = ICON_POS;

    userNameLabel = CommonNGUILabel.CreateObject(gameObject, activeFlg: true);
    // The two label dictionaries differ only in y position, 28 against -32, so the name sits 60
    // units above the code; both are left-pivoted at x -80, to the right of the icon.
    userNameLabel.SetParam(NAME_LABEL_PARAM);
    userNameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, data.userName);

    userFriendCode = CommonNGUILabel.CreateObject(gameObject, activeFlg: true);
    userFriendCode.SetParam(FRIEND_CODE_LABEL_PARAM);
    // Shows the code through FriendData.ConvertViewCode, while the invite dialog's messages use
    // the raw friendCode.
    userFriendCode.SetParam(CommonNGUILabel.ParamType.TEXT, FriendData.ConvertViewCode(data.friendCode));

    invitaButton = CommonNGUIButton.CreateObject(gameObject, activeFlg: true);
    invitaButton.SetLabel(CommonNGUIButton.ImageIndex.SYOUTAI);
    // onInvitaAction defaults to null when Init is called without it.
    invitaButton.SetClickAction(onInvitaAction);
    invitaButton.transform.localPosition = INVITA_BUTTON_POS;
    invitaButton.transform.localScale = Vector3.one * INVITA_BUTTON_SCALE;
    invitaButton.SetSeType(SoundManager.SeType.SELECT);

    // Depths start at 0 here; a caller can call SetDepth again with a higher base.
    SetDepth(0);
  } // Init()

  /// <summary>
  /// 深度の設定
  /// </summary>
  /// <param name="depth">開始Depth</param>
  /// <returns>次に使用するdepth番号</returns>
  public int SetDepth(int depth) {
    // The backgrounds take the lowest depths so that they draw behind the text sprites. Starting
    // from 0, bg gets 0, nameBg 1, idBg 2, name 3 and id 4, and the icon starts at 5.
    bgSp.depth     = depth++;
    nameBgSp.depth = depth++;
    idBgSp.depth   = depth++;
    nameSp.depth   = depth++;
    idSp.depth     = depth++;

    // 部品の深度設定
    depth = userIcon.SetDepth(depth);
    userNameLabel.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
    userFriendCode.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
    depth = invitaButton.SetDepth(depth);

    return depth;
  } // SetDepth()

  /// <summary>
  /// 押下検出設定
  /// </summary>
  /// <param name="enabled">有効・無効フラグ</param>
  public void SetHitEnable(bool enabled) {
    // Only the invite button is toggled; the icon and the labels take no clicks here.
    invitaButton.SetClickActionEnable(enabled);
  } // SetHitEnable()

  /// <summary>
  /// オブジェクトを生成し、指定された親オブジェクトにぶら下げる
  /// </summary>
  /// <param name="parentObj">親オブジェクト</param>
  public static FriendMyInfoViewer CreateObject(GameObject parentObj) {
    string path = "Prefabs/Friend/" + "FriendMyInfoViewer";
    // This is the same creation path as the invite dialog, except that no SetActive call follows,
    // so the panel keeps the prefab's active state.
    GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(path),
                                                        Vector3.zero,
                                                        parentObj.transform.localRotation);

    // 余分なオブジェクトを挟まない用に位置などの情報を保持してコピー
    Vector3 pos = obj.transform.localPosition;
    Quaternion rot = obj.transform.localRotation;
    Vector3 scl = obj.transform.localScale;
    // Setting parent keeps the world transform, so the saved local values are restored afterward
    // to keep the prefab's local pose under the new parent.
    obj.transform.parent = parentObj.transform;
    obj.transform.localPosition = pos;
    obj.transform.localRotation = rot;
    obj.transform.localScale = scl;

    // This returns null if the prefab root has no FriendMyInfoViewer component.
    return obj.GetComponent<FriendMyInfoViewer>();
  } // CreateObject()
} // class FriendMyInfoViewer
