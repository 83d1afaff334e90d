/*
 * Debug dialog that shows DebugProgressInfo text in a scrollable label, with a back button and a
 * send button that mails the same text. CreateObject instantiates the prefab under a parent. Init
 * must then build the buttons, label and scrollbar, and it leaves the object hidden. Show and Hide
 * toggle the object's active state. Update refreshes the label only while the dialog is active and
 * DebugProgressInfo reports an update.
 */
using UnityEngine;
using System.Collections;

public class DebugProgressInfoDialog : MonoBehaviour {
    private const string MAIL_TO_ADDRESS = "debug@mail.example";

    public UIScrollView uiScrollView;
    public UISprite bgSp;

    CommonNGUIButton backButton;
    CommonNGUIButton mailButton;

    CommonNGUILabel infoLabel;
    CommonNGUIVarticalScrollBar scrollbar;

    /// <summary>
    /// Unity calls Update only while the object is active, so the text refreshes only when the
    /// dialog is shown.
    /// </summary>
    void Update () {
        // 通知があるときに更新
        if ( DebugProgressInfo.instance.updateFlg ) {
            infoLabel.SetParam( CommonNGUILabel.ParamType.TEXT, DebugProgressInfo.instance.GetString() );
        }
    }

    void OnMailTo() {
        Util.MailTo(
            MAIL_TO_ADDRESS,
            "【花札VS】DebugProgressInfoDialog",
            DebugProgressInfo.instance.GetString()
        );
    }

    public void Init( System.Action onBuck, int depth=0 ) {
        // The background takes the incoming depth and depth moves one past it; each later SetDepth
        // result becomes the starting depth for the next widget. For example, depth 0 gives the
        // background 0 and the back button starts at 1.
        bgSp.depth = depth ++;

        //
        // 戻るボタン
        //
        backButton = CommonNGUIButton.CreateObject( gameObject, true );
        backButton.SetLabel( CommonNGUIButton.ImageIndex.MODORU );
        backButton.SetClickAction(onBuck);
        backButton.SetSeType( SoundManager.SeType.CANCEL );
        backButton.transform.localPosition = new Vector3( 150f, -360f, 0f );

        depth = backButton.SetDepth( depth );

        //
        // メール送信ボタン
        //
        mailButton = CommonNGUIButton.CreateObject( gameObject, true );
        mailButton.SetLabel( "送信" );
        mailButton.SetClickAction( ()=>OnMailTo() );
        mailButton.SetSeType( SoundManager.SeType.SELECT );
        mailButton.transform.localPosition = new Vector3( -150f, -360f, 0f );

        depth = mailButton.SetDepth( depth );

        //
        // 情報
        //
        infoLabel = CommonNGUILabel.CreateObject( uiScrollView.gameObject, true );
        // The collider and UIDragScrollView let drags on the text move the scroll view.
        infoLabel.textLabel.gameObject.AddComponent<BoxCollider>();
        infoLabel.textLabel.gameObject.AddComponent<UIDragScrollView>();
        infoLabel.SetParam( CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft );
        // A left edge at x -300 with width 600 puts the label's right edge at x 300, where the
        // scrollbar is placed below.
        infoLabel.SetParam( CommonNGUILabel.ParamType.POS, new Vector3( -300f, 0f, 0f ) );
        infoLabel.SetParam( CommonNGUILabel.ParamType.COLLIDER_AUTO_ADJUST, true );
        infoLabel.SetParam( CommonNGUILabel.ParamType.SIZE, 24 );
        infoLabel.SetParam( CommonNGUILabel.ParamType.WIDTH, 600 );
        infoLabel.SetParam( CommonNGUILabel.ParamType.HEIGHT, 10000 );
        infoLabel.SetParam( CommonNGUILabel.ParamType.COLOR, Color.white );
        infoLabel.SetParam( CommonNGUILabel.ParamType.DEPTH, depth ++ );

        //
        // スクロールバー
        //
        scrollbar = CommonNGUIVarticalScrollBar.CreateObject( gameObject );
        depth = scrollbar.SetDepth( depth );
        uiScrollView.verticalScrollBar = scrollbar.GetUIScrollBar();

        // The scrollbar's height matches the panel's visible height. Its y is the scroll view's y
        // minus half that height using integer division, so a height of 601 gives an offset of
        // 300.
        int panelViewHeight = Mathf.RoundToInt( uiScrollView.panel.GetViewSize().y );
        scrollbar.SetVarticalSize( panelViewHeight );
        Vector3 scrollBarPos = uiScrollView.transform.localPosition;
        scrollBarPos.y -= panelViewHeight / 2;
        scrollBarPos.x = 300f;
        scrollbar.transform.localPosition = scrollBarPos;
        
        // Starts hidden; Show activates it again.
        gameObject.SetActive(false);
    }

    public IEnumerator Show() {
        backButton.SetClickActionEnable( true );
        gameObject.SetActive(true);

        yield return null;
    }

    public IEnumerator Hide() {
        gameObject.SetActive(false);

        yield return null;
    }

    public static DebugProgressInfoDialog CreateObject( GameObject parentObj ) {
        string path = "Prefabs/Common/Debug/DebugProgressInfoDialog";

        // Assigning transform.parent keeps the world transform, so the prefab's local position,
        // rotation and scale are captured first and restored after parenting.
        GameObject go = GameObject.Instantiate( Resources.Load(path), Vector3.zero, parentObj.transform.localRotation) as GameObject;
        Vector3 pos = go.transform.localPosition;
        Quaternion rot = go.transform.localRotation;
        Vector3 scale = go.transform.localScale;
        go.transform.parent = parentObj.transform;
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
        go.transform.localScale = scale;

        return go.GetComponent<DebugProgressInfoDialog>();
    }
}
