/*
 * Builds a maintenance notice: CreateObject makes an empty GameObject carrying this component.
 * Init adds a sized dialog, a message label whose text is chosen by maintenance type, and a quit
 * button. Show opens the dialog and waits for its animation time. Init must precede SetDepth and
 * Show, which use the dialog it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class CommonNGUIMaintenanceDialog : MonoBehaviour {

    private const int DIALOG_WIDTH = 500;
    private const int DIALOG_HEIGHT = 300;

    private const float BUTTON_SCALE = 0.8f;

    /// <summary>
    /// Label layout: top pivot, 110 units up, white text at size 32 in a 520 by 200 area.
    /// </summary>
    private static readonly Dictionary<CommonNGUILabel.ParamType,object> LABEL_MSG_PARAM = new Dictionary<CommonNGUILabel.ParamType,object>() {
        {CommonNGUILabel.ParamType.PIVOT,UIWidget.Pivot.Top},
        {CommonNGUILabel.ParamType.POS,new Vector3(0f,110f,0f)},
        {CommonNGUILabel.ParamType.COLOR,Color.white},
        {CommonNGUILabel.ParamType.SIZE,32},
        {CommonNGUILabel.ParamType.WIDTH,520},
        {CommonNGUILabel.ParamType.HEIGHT,200},
    };

    static private Vector3 BUTTON_QUIT_POS = new Vector3( 0f, -90f,0f);

    private CommonNGUIDialog dialog;
    private CommonNGUILabel msgLabel;
    private CommonNGUIButton quitButton;

    void OnClickQuit()
    {
        // Closes the application; in the Unity editor Application.Quit has no effect.
        UnityEngine.Application.Quit();
    }

    // 初期化
    public void Init( MaintenanceData.Type type )
    {
        dialog = CommonNGUIDialog.CreateObject( gameObject, true );
        dialog.Init( false, 1f );
        dialog.SetSize( DIALOG_WIDTH, DIALOG_HEIGHT, false );

        msgLabel = CommonNGUILabel.CreateObject( gameObject, true );
        msgLabel.SetParam( LABEL_MSG_PARAM );
        // The message text is looked up in the default message table by maintenance type.
        msgLabel.SetParam( CommonNGUILabel.ParamType.TEXT, MaintenanceData.DEFAULT_MAINTENANCE_MSG[type] );

        dialog.AddLabel( "msg", msgLabel );

        quitButton = CommonNGUIButton.CreateObject( gameObject, true );
        quitButton.SetLabel( CommonNGUIButton.ImageIndex.SYURYOU );
        quitButton.SetSeType( SoundManager.SeType.CANCEL );
        quitButton.SetClickAction(()=>{
            OnClickQuit();
        });

        quitButton.transform.localPosition = BUTTON_QUIT_POS;
        quitButton.transform.localScale = Vector3.one * BUTTON_SCALE;
        dialog.AddButton( "quit", quitButton );

        SetDepth();
    }

    // 深度をセットする
    public int SetDepth( int depth = 0 )
    {
        // Depth goes only through the dialog, which holds the label and button added to it.
        depth = dialog.SetDepth( depth );

        return depth;
    }

    // 表示
    public IEnumerator Show( float time = 0.3f )
    {
        dialog.Show( time );

        // Waits the same time passed to Show, so a caller yielding on this coroutine resumes once
        // the dialog has finished opening.
        yield return new WaitForSeconds( time );
    }

//======================================================================
// Static関数
//======================================================================
	static public CommonNGUIMaintenanceDialog CreateObject( GameObject parentObj )
	{
        // No prefab is loaded here; a bare object is created, parented, and its default local
        // transform restored.
        var obj = new GameObject( "CommonNGUIMaintenanceDialog" );

        Vector3 pos = obj.transform.localPosition;
        Quaternion rot = obj.transform.localRotation;
        Vector3 scale = obj.transform.localScale;

        obj.transform.parent = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale = scale;

        return obj.AddComponent<CommonNGUIMaintenanceDialog>();
    }
}
