/*
 * Shows a message about leaving during a match and animates a row of life lights going out one by
 * one. Init builds the dialog, its label and a CommonNGUILifeViewer sized by ticketRecoveryMax,
 * then leaves the object inactive, so it must run before Show. Show lights the viewer to the given
 * count and switches off one light per used ticket, with a sound each time. It then gives the
 * dialog a click action that runs Hide, plus a 2 second hide timer. Hide turns the viewer off
 * before the dialog fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLifeViewer : MonoBehaviour {
  //ダイアログの大きさ
  private const int DIALOG_WIDTH = 440;
  private const int DIALOG_HEIGHT = 320;

  //サブビュー
  private const string SUB_VIEW_TEXT = "対戦中に退室したため\n敗北となります。";

  //ライフビューワーのサイズ
  private const int LIFE_VIEWER_WIDTH = 360;

  //メッセージ部分のパラメーター設定データ
  private static readonly Dictionary<CommonNGUILabel.ParamType, object> MSG_LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object>(){
    { CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Top },
    { CommonNGUILabel.ParamType.POS, new Vector3( 0f, 90f, 0f ) },
    { CommonNGUILabel.ParamType.COLOR, Color.white },
    { CommonNGUILabel.ParamType.SIZE, 32 },
    { CommonNGUILabel.ParamType.WIDTH, 400 },
    { CommonNGUILabel.ParamType.HEIGHT, 160 }
  };
  //ライフビューワーの位置
  private static readonly Vector3 LIFE_VIEWER_POS = new Vector3( 0f, -60f, 0f );

  //ダイアログ
  private CommonNGUIDialog dialog;

  private CommonNGUILabel messageLabel;

  //ライフビューワー
  private CommonNGUILifeViewer lifeViewer;

  public void Init() {
    dialog = CommonNGUIDialog.CreateObject( gameObject );
    dialog.Init( true, 0.8f );
    dialog.SetSize( DIALOG_WIDTH, DIALOG_HEIGHT, false );
    // The hit area is set to the UIRoot width and height rather than the 440 by 320 panel.
    dialog.SetHitSize( UIRoot.Width, UIRoot.Height );
    //メッセージ部分を作成
    messageLabel = dialog.GetLabel( "CND_DEFAULT" );
    messageLabel.SetParam( MSG_LABEL_PARAM );
    //ライフビューワーオブジェクトを作成
    lifeViewer = CommonNGUILifeViewer.CreateObject( dialog.gameObject );
    // The viewer starts at 0 lit out of ticketRecoveryMax; each Show sets the real count.
    lifeViewer.Init( 0, GlobalData.instance.serverConstantsData.ticketRecoveryMax );
    lifeViewer.updateFlg = false; //このViewerの機能はOff
    lifeViewer.SetWidth( LIFE_VIEWER_WIDTH, 1f );
    lifeViewer.transform.localPosition = LIFE_VIEWER_POS;

    SetDepth();
    gameObject.SetActive( false );
  }

  //指定した数値が最小描画優先度になるように、以下の深度で描画優先度を設定する
  public int SetDepth( int depth = 0 ) {
    depth = dialog.SetDepth( depth );
    // The dialog's returned depth feeds the life viewer, so the two are layered in that order, and
    // the final value is returned for further widgets.
    depth = lifeViewer.SetDepth( depth );
    return depth;
  }

  public IEnumerator Show( int lifeNum ) {
    if ( gameObject.activeSelf == false ) {
      gameObject.SetActive( true );
    }
    dialog.SetClickActionEnable( false );

    //サブビュー文字作成
    int subNum = GlobalData.instance.serverConstantsData.GetUsedTicketNum( GlobalData.instance.gameRoundType );
    messageLabel.SetParam( CommonNGUILabel.ParamType.TEXT, string.Format( SUB_VIEW_TEXT, subNum ) );

    lifeViewer.SetLifeNum( lifeNum, GlobalData.instance.serverConstantsData.ticketRecoveryMax );
    // The viewer stays hidden while the dialog opens and only appears and lights up after the 0.3
    // second open has passed.
    lifeViewer.gameObject.SetActive( false );
    dialog.Show( 0.3f );
    yield return new WaitForSeconds( 0.3f );
    //点灯
    lifeViewer.gameObject.SetActive( true );
    yield return StartCoroutine( lifeViewer.StartLightUp( 0f ) );
    yield return new WaitForSeconds( 1f );
    //消灯つけ
    for ( int i = 1; i <= subNum; i++ ) {
      lifeViewer.UpdateLight( lifeNum - i );
      SoundManager.instance.PlaySe( SoundManager.SeType.COUNT, 1f, 0f, true );
      yield return new WaitForSeconds( 0.1f );
    }

    yield return new WaitForSeconds( 0.5f );
    //2秒間入力可能にする
    dialog.SetClickAction( () => { StartCoroutine( Hide () ); } );
    dialog.SetUpdateHideTimer( 2f );
  }

  public IEnumerator Hide() {
    dialog.SetClickActionEnable( false );
    lifeViewer.gameObject.SetActive( false );
    dialog.Hide( 0.3f );
    yield return new WaitForSeconds( 0.3f );
    gameObject.SetActive( false );
  }

  public static GameLifeViewer CreateObject( GameObject parentObj ) {
    GameObject obj = new GameObject();
    obj.name = "GameLifeViewer";

    // A new GameObject sits at the scene root, so these are identity values. Reapplying them after
    // parenting gives the object an identity local transform instead of keeping its world
    // placement.
    Vector3 localPos = obj.transform.localPosition;
    Quaternion localRotation = obj.transform.localRotation;
    Vector3 localScale = obj.transform.localScale;

    obj.transform.parent = parentObj.transform;
    obj.transform.localPosition = localPos;
    obj.transform.localRotation = localRotation;
    obj.transform.localScale = localScale;

    GameLifeViewer gameLifeViewer = obj.AddComponent<GameLifeViewer>();
    return gameLifeViewer;
  }
}
