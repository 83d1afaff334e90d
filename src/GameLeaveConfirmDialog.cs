/*
 * Builds a modal confirmation dialog on top of CommonNGUIDialog. It shows a fixed message with a
 * cancel button on the left and a leave button on the right. Init must run once before any other
 * method, since it creates the dialog and buttons they all use, and it leaves the object inactive.
 * Show and Hide are coroutines that switch the object on and off around a 0.3 second animation,
 * with clicks disabled while it plays. Callbacks are attached later through SetOnLeave and
 * SetOnCansel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLeaveConfirmDialog : MonoBehaviour {
  //ダイアログの大きさ
  private const int DIALOG_WIDTH = 440;
  private const int DIALOG_HEIGHT = 320;

  //ボタンの大きさ
  private const float BUTTON_SCALE = 0.75f;

  //メッセージ部分のパラメーター設定データ
  private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
    { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
    { CommonNGUILabel.ParamType.POS, new Vector3( 0f, 100f, 0f ) },
    { CommonNGUILabel.ParamType.SIZE, 32 },
    { CommonNGUILabel.ParamType.WIDTH, 400 },
    { CommonNGUILabel.ParamType.HEIGHT, 100 },
    { CommonNGUILabel.ParamType.COLOR, Color.white },
    { CommonNGUILabel.ParamType.TEXT, "退室します。\n\nよろしいでしょうか？" }
  };
  //ボタンの位置
  private static readonly Vector3 BUTTON_CANSEL_POS = new Vector3( -110f, -110f, 0f );
  private static readonly Vector3 BUTTON_LEAVE_POS = new Vector3( 110f, -110f, 0f );

  private CommonNGUIDialog dialog; //ダイアログのオブジェクト
  private CommonNGUIButton cancelButton; //キャンセルボタン
  private CommonNGUIButton leaveButton; //退室確定

  public void Init( System.Action onCancel = null, System.Action onLeave = null ) {
    dialog = CommonNGUIDialog.CreateObject( gameObject );
    dialog.Init( true, 0.8f );
    dialog.SetSize( DIALOG_WIDTH, DIALOG_HEIGHT, false );
    //各種設定
    CommonNGUILabel label = dialog.GetLabel( "CND_DEFAULT" );
    // With a Top pivot, the message hangs down from y = 100, which keeps it above both buttons at
    // y = -110.
    label.SetParam( MSG_LABEL_PARAM );

    cancelButton = CommonNGUIButton.CreateObject( gameObject );
    cancelButton.SetLabel( CommonNGUIButton.ImageIndex.CANCEL );
    cancelButton.SetSeType( SoundManager.SeType.CANCEL );
    cancelButton.transform.localPosition = BUTTON_CANSEL_POS;
    cancelButton.transform.localScale = Vector3.one * BUTTON_SCALE;
    dialog.AddButton( "cancel", cancelButton );
    //退室ボタン
    leaveButton = CommonNGUIButton.CreateObject( gameObject );
    leaveButton.SetLabel( CommonNGUIButton.ImageIndex.TAISITU );
    leaveButton.SetSeType( SoundManager.SeType.SELECT );
    leaveButton.transform.localPosition = BUTTON_LEAVE_POS;
    leaveButton.transform.localScale = Vector3.one * BUTTON_SCALE;
    dialog.AddButton( "leave", leaveButton );

    dialog.SetLayer( LayerMask.NameToLayer( "OnNGUI" ) );
    SetDepth();

    // The dialog starts hidden; Show reactivates it.
    gameObject.SetActive( false );
  }

  //指定した数値が最小描画優先度になるように、以下の深度で描画優先度を設定する
  public int SetDepth( int depth = 0 ) {
    // Returns whatever the dialog's SetDepth returns, so a caller can pass that value on to the
    // next widget it layers.
    depth = dialog.SetDepth( depth );
    return depth;
  }

  public IEnumerator Show() {
    if ( gameObject.activeSelf == false ) {
      gameObject.SetActive( true );
    }
    dialog.SetClickActionEnableAll( false );
    float wiatTime = 0.3f;
    dialog.Show( wiatTime );
    // Clicks are re-enabled 0.1 seconds after the 0.3 second animation ends, so a tap during the
    // fade-in cannot trigger a button.
    yield return new WaitForSeconds( wiatTime + 0.1f );
    dialog.SetClickActionEnableAll( true );
  }

  public IEnumerator Hide() {
    // Hiding a dialog that is already inactive ends at once and leaves the click state untouched.
    if ( gameObject.activeSelf == false ) {
      yield break;
    }
    dialog.SetClickActionEnableAll( false );
    float wiatTime = 0.3f;
    dialog.Hide( wiatTime );
    yield return new WaitForSeconds( wiatTime + 0.1f );
    gameObject.SetActive( false );
  }

  public void SetOnLeave( System.Action onAction ) {
    // The enabled state is read first and restored after SetClickAction, so it ends as it was; for
    // example, it stays disabled while Show's animation runs.
    bool clickEnableFlg = leaveButton.GetClickActionEnable();
    leaveButton.SetClickAction( onAction );
    leaveButton.SetClickActionEnable( clickEnableFlg );
  }
  public void SetOnCansel( System.Action onAction ) {
    bool clickEnableFlg = cancelButton.GetClickActionEnable();
    cancelButton.SetClickAction( onAction );
    cancelButton.SetClickActionEnable( clickEnableFlg );
  }

  public static GameLeaveConfirmDialog CreateObject( GameObject parentObj ) {
    GameObject obj = new GameObject( "GameLeaveConfirmDialog" );
    // The object is parented first, then given local rotation, scale and position, so its
    // transform is identity relative to parentObj.
    obj.transform.parent = parentObj.transform;
    obj.transform.localEulerAngles = Vector3.zero;
    obj.transform.localScale = Vector3.one;
    obj.transform.localPosition = Vector3.zero;
    return obj.AddComponent<GameLeaveConfirmDialog>();
  }
}
