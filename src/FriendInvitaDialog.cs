/*
 * Builds a friend-invite dialog from a prefab. CreateObject instantiates it under a parent, and
 * Init attaches click handlers to the serialized Line, Twitter, Facebook and Mail icons. Init also
 * creates a message label and a back button inside a CommonNGUIDialog, then moves three of the
 * icons into that dialog. Show and Hide are coroutines that fade the dialog and icons together,
 * turning off hits during the fade and waiting time plus 0.1 seconds before the next step. Each
 * share handler passes text containing the user's friend code to a Util opener and then calls the
 * onBack given to Init. Init must run before SetDepth, SetHitEnable, Show or Hide, because they
 * use the dialog it creates.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// フレンド招待ボタン付きのダイアログ
/// </summary>
public class FriendInvitaDialog : MonoBehaviour {

  #region param
  /// <summary>メッセージフォーマット</summary>
  private const string MSG_FORMAT = "あなたのID「{0}」を\n送信して、友達を招待します。";
  #endregion // param

  #region private param
  /// <summary>Lineアイコン</summary>
  [SerializeField]
  private UISprite lineIcon = null;

  /// <summary>Line招待ボタン座標</summary>
  private static readonly Vector3 LINE_ICON_POS = new Vector3(-150.0f, -10.0f, 0.0f);

  /// <summary>Twitterアイコン</summary>
  [SerializeField]
  private UISprite twIcon = null;

  /// <summary>Twitter招待ボタン座標</summary>
  private static readonly Vector3 TW_ICON_POS = new Vector3(0.0f, -10.0f, 0.0f);

  /// <summary>Facebookアイコン</summary>
  [SerializeField]
  private UISprite fbIcon = null;

  /// <summary>Mailアイコン</summary>
  [SerializeField]
  private UISprite mailIcon = null;

  /// <summary>Mail招待ボタン座標</summary>
  private static readonly Vector3 MAIL_ICON_POS = new Vector3(150.0f, -10.0f, 0.0f);

  /// <summary>戻るボタンアクション</summary>
  private Action onBack = null;

  /// <summary>ダイアログ</summary>
  private CommonNGUIDialog dialog = null;

  /// <summary>メッセージ</summary>
  private CommonNGUILabel msgLabel = null;

  /// <summary>戻るボタン</summary>
  private CommonNGUIButton backButton = null;
  #endregion // private param

  /// <summary>
  /// アイコンのフェードを行います。
  /// </summary>
  /// <param name="iconSp">招待アイコン</param>
  /// <param name="alpha">フェード先のアルファ値</param>
  /// <param name="duration">フェード時間</param>
  private void FadeIcon(UISprite iconSp, float alpha, float duration) {
    // Show sets each icon's alpha to 0 before calling this, so the fade-in starts from
    // transparent; Hide calls it without a reset and fades from the current alpha.
    MyTween tween = MyTween.Add(iconSp.gameObject, duration, 0.0f);
    tween.FadeUIWidget(alpha);
  } // FadeIcon()

  #region button action
  /// <summary>
  /// Lineボタンを押下检出
  /// </summary>
  /// <param name="go">押されたラベル</param>
  private void OnClickLine(GameObject go) {
    if (Debug.isDebugBuild) {
      Debug.Log("OnClickLine");
    }

    // Line and Twitter build the same text from the friend code; only the Util opener differs.
    string msg = string.Format(
      "花札で対戦しよう！ID「{0}」で友達検索してね。",
      UserData.instance.userInfo.friendCode);
    Util.OpenLine(msg);

    // Init allows onBack to be null, so it is checked before the dialog is closed after the
    // external app is opened.
    if (onBack != null) { onBack(); }
  } // OnClickLine()

  /// <summary>
  /// Twitterボタンを押下
  /// </summary>
  /// <param name="go">押されたラベル</param>
  private void OnClickTwitter(GameObject go) {
    if (Debug.isDebugBuild) {
      Debug.Log("OnClickTwitter");
    }

    string msg = string.Format(
      "花札で対戦しよう！ID「{0}」で友達検索してね。",
      UserData.instance.userInfo.friendCode);
    Util.OpenTwitter(msg);

    if (onBack != null) { onBack(); }
  } // OnClickTwitter()

  /// <summary>
  /// Facebookボタンを押下
  /// </summary>
  /// <param name="go">押されたラベル</param>
  private void OnClickFacebook(GameObject go) {
    if (Debug.isDebugBuild) {
      Debug.Log("OnClickFaceBook TODO");
    }

    // This handler sends nothing and only runs onBack; Init deactivates this icon, so it is not
    // shown.
    if (onBack != null) { onBack(); }
  } // OnClickFacebook()

  /// <summary>
  /// Mailボタンを押下
  /// </summary>
  /// <param name="go">押されたラベル</param>
  private void OnClickMail(GameObject go) {
    if (Debug.isDebugBuild) {
      Debug.Log("OnClickMail");
    }

    UserInfoData data = UserData.instance.userInfo;
    // The mail body carries both the user name and the friend code, while the Line and Twitter
    // text carry only the code.
    string body = string.Format("ユーザー名は「{0}」です。\nID「{1}」で検索してね。", data.userName, data.friendCode);
    // The recipient is passed as an empty string and the subject is fixed.
    Util.MailTo(string.Empty, "花札で対戦しよう！", body);

    if (onBack != null) { onBack(); }
  } // OnClickMail()
  #endregion // button action

  /// <summary>
  /// 初期化
  /// </summary>
  public void Init(Action onBack = null) {
    // プロパティの設定
    this.onBack = onBack;

    // アイコンにボタンアクションを設定します。
    UIEventListener.Get(lineIcon.gameObject).onClick = OnClickLine;
    // Assigning onClick replaces any earlier handler, so calling Init again does not stack
    // handlers on the icons.
    UIEventListener.Get(twIcon.gameObject).onClick = OnClickTwitter;
    UIEventListener.Get(fbIcon.gameObject).onClick = OnClickFacebook;
    UIEventListener.Get(mailIcon.gameObject).onClick = OnClickMail;

    // ダイアログオブジェクトを生成
    msgLabel = CommonNGUILabel.CreateObject(gameObject, true);
    // The message embeds the raw friend code through MSG_FORMAT; the label is top-pivoted 150
    // units above the centre, and the back button sits 135 units below.
    msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT,
                      string.Format(MSG_FORMAT, UserData.instance.userInfo.friendCode));
    msgLabel.SetParam(CommonNGUILabel.ParamType.PIVOT,
                      UIWidget.Pivot.Top);
    msgLabel.SetParam(CommonNGUILabel.ParamType.POS,
                      Vector3.up * 150.0f);
    msgLabel.SetParam(CommonNGUILabel.ParamType.COLOR,
                      Color.white);
    msgLabel.SetParam(CommonNGUILabel.ParamType.SIZE,
                      40);
    msgLabel.SetParam(CommonNGUILabel.ParamType.WIDTH,
                      560);
    msgLabel.SetParam(CommonNGUILabel.ParamType.HEIGHT,
                      90);

    backButton = CommonNGUIButton.CreateObject(gameObject, true);
    backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
    // The back button runs the same onBack as the share handlers, so every way out of the dialog
    // goes through one callback.
    backButton.SetClickAction(onBack);
    backButton.SetSeType(SoundManager.SeType.CANCEL);
    backButton.transform.localPosition = Vector3.down * 135.0f;

    dialog = CommonNGUIDialog.CreateObject(gameObject, true);
    dialog.Init(createDefaultLabelFlg: false, alphaLimit: 0.8f);
    dialog.AddLabel("msg", msgLabel);
    // The label and button are registered with the dialog, but the icons are not, which is why
    // SetDepth and SetHitEnable handle the icons on their own.
    dialog.AddButton("back", backButton);

    // アイコンの親子付けを行います。
    lineIcon.transform.SetParent(dialog.transform);
    // Reparenting makes the icon positions relative to the dialog: a row at y -10 with x -150, 0
    // and 150, each 150 units apart.
    twIcon.transform.SetParent(dialog.transform);
    mailIcon.transform.SetParent(dialog.transform);

    // アイコンを移動します
    lineIcon.transform.localPosition = LINE_ICON_POS;
    twIcon.transform.localPosition   = TW_ICON_POS;
    mailIcon.transform.localPosition = MAIL_ICON_POS;
    // The Facebook icon is not reparented, moved or given a depth; it is only deactivated.
    fbIcon.gameObject.SetActive(false);

    // 深度の初期化
    SetDepth(0);
  } // Init()

  /// <summary>
  /// 深度の設定
  /// </summary>
  /// <param name="depth">開始深度</param>
  public int SetDepth(int depth = 0) {
    // The value returned by dialog.SetDepth becomes the first icon depth. For example, if it
    // returns 5, then Line gets 5, Twitter 6 and Mail 7, and the method returns 8.
    depth = dialog.SetDepth(depth);
    lineIcon.depth = depth++;
    twIcon.depth = depth++;
    mailIcon.depth = depth++;
    return depth;
  } // SetDepth()

  /// <summary>
  /// 押下検出設定
  /// </summary>
  /// <param name="enabled">有効・無効フラグ</param>
  public void SetHitEnable(bool enabled) {
    dialog.SetClickActionEnableAll(enabled);
    // Each of the three shown icons is expected to carry a Collider; the Facebook icon is left out
    // here as well.
    lineIcon.gameObject.GetComponent<Collider>().enabled = enabled;
    twIcon.gameObject.GetComponent<Collider>().enabled = enabled;
    mailIcon.gameObject.GetComponent<Collider>().enabled = enabled;
  } // SetHitEnable()

  /// <summary>
  /// ダイアログを表示します。
  /// </summary>
  /// <param name="time">表示にかかる時間</param>
  public IEnumerator Show(float time) {
    // The object is activated first, since Hide leaves it inactive.
    if (!(this.gameObject.activeSelf)) {
      this.gameObject.SetActive(true);
    }

    // Hits stay off during the fade so that no handler can fire while the dialog is still
    // appearing.
    SetHitEnable(false);

    dialog.Show(time);
    lineIcon.alpha = 0.0f;
    FadeIcon(lineIcon, 1.0f, time);
    twIcon.alpha = 0.0f;
    FadeIcon(twIcon, 1.0f, time);
    mailIcon.alpha = 0.0f;
    FadeIcon(mailIcon, 1.0f, time);

    // The wait adds a 0.1 second margin to the fade time; with time 0.3, clicks are re-enabled
    // after 0.4 seconds.
    yield return new WaitForSeconds(time + 0.1f);

    SetHitEnable(true);
  } // Show()

  /// <summary>
  /// ダイアログを非表示にします。
  /// </summary>
  /// <param name="time">非表示にかかる時間</param>
  public IEnumerator Hide(float time) {
    SetHitEnable(false);

    dialog.Hide(time);
    FadeIcon(lineIcon, 0.0f, time);
    FadeIcon(twIcon, 0.0f, time);
    FadeIcon(mailIcon, 0.0f, time);

    yield return new WaitForSeconds(time + 0.1f);

    // The object is deactivated only after the fade-out and margin have passed; Show activates it
    // again.
    this.gameObject.SetActive(false);
  } // Hide()

  /// <summary>
  /// オブジェクトを生成し、指定された親オブジェクトにぶら下げる
  /// </summary>
  /// <param name="parentObj">親オブジェクト</param>
  public static FriendInvitaDialog CreateObject(GameObject parentObj, bool activeFlg = false) {
    string path = "Prefabs/Friend/" + "FriendInvitaDialog";
    // The prefab is loaded from Resources and instantiated at the origin with the parent's local
    // rotation.
    GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(path),
                                                        Vector3.zero,
                                                        parentObj.transform.localRotation);

    // 余分なオブジェクトを挟まない用に位置などの情報を保持してコピー
    Vector3 pos = obj.transform.localPosition;
    // Setting transform.parent keeps the world transform, so the prefab's local position, rotation
    // and scale are saved here and restored after parenting.
    Quaternion rot = obj.transform.localRotation;
    Vector3 scl = obj.transform.localScale;
    obj.transform.parent = parentObj.transform;
    obj.transform.localPosition = pos;
    obj.transform.localRotation = rot;
    obj.transform.localScale = scl;
    // activeFlg defaults to false, so the dialog stays hidden until Show runs.
    obj.SetActive(activeFlg);

    // This returns the component on the prefab root, or null if the prefab lacks it.
    return obj.GetComponent<FriendInvitaDialog>();
  } // CreateObject()
} // class FriendInvitaDialog
