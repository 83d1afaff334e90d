/*
 * Fills a vertical NGUI grid with one `ResultScrollContainer` per listed user id and lays the rows
 * out. `Init` must run first, because it stores the scroll view handed to each row and adds the
 * `UIGrid` that `SetReposition` relies on. `SetData` replaces all rows and triggers a layout. The
 * remaining methods forward view refreshes and hit toggling to every current row.
 */
using UnityEngine;
using System.Collections.Generic;
using static Constants;

public class ResultScrollViewer : MonoBehaviour
{
    private UIScrollView                        uiScrollView;
    /// <summary>
    /// Rows are keyed by user id, so each id in the list passed to `SetData` must be unique; a
    /// repeated id makes `Dictionary.Add` throw.
    /// </summary>
    private Dictionary<string, ResultScrollContainer>   containers = new Dictionary<string, ResultScrollContainer>();
    private bool                                isShifted = false;

    public void SetData( List<string> list, System.Action<string> onAction )
    {
		// Rows from any earlier call are destroyed first, so each call leaves exactly the rows for
		// the new list.
		foreach ( ResultScrollContainer val in containers.Values ) {
            GameObject.Destroy( val.gameObject );
        }
        containers.Clear();

        foreach ( string id in list ) {
			// AIさん除外
			if ( id == "-2" ) { continue; }
			// 自分
			if ( UserData.instance.userInfo.userId.Equals( id ) ) { continue; }

            // Ids with no user info are skipped, so the row count can be smaller than the list
            // length.
            UserInfoData ud = UserInfoData.GetUserInfo( id );
            if ( ud == null ) { continue; }

			ResultScrollContainer container = ResultScrollContainer.CreateObject( this.gameObject );
            container.Init( uiScrollView, ud, onAction );
            // Rows take this object's layer, which `CreateObject` copied from the parent.
            container.SetLayer( this.gameObject.layer );
            containers.Add( id, container );
        }

        SetReposition();
    }

    private static readonly Vector3 CELL_SIZE = new Vector3( ResultScrollContainer.BG_WIDTH, ResultScrollContainer.BG_HEIGHT, 1 );
    /// <summary>
    /// Requires Init to have added the UIGrid. The first call moves the viewer down half a cell
    /// (50); later calls leave the position as it is.
    /// </summary>
    private void SetReposition()
    {
        UIGrid grid = this.gameObject.GetComponent<UIGrid>();
		// Setting `repositionNow` makes the grid arrange its children on its next update rather
		// than at once.
		grid.repositionNow = true;
        if ( !isShifted ) {
            this.transform.localPosition = this.transform.localPosition + Vector3.down * CELL_SIZE.y/2;
            isShifted = true;
        }
    }

    public void Init( UIScrollView uiScrollView )
    {
        this.uiScrollView = uiScrollView;

        // Each cell is exactly the size of a row background, 640 by 100, so rows stack vertically
        // with no gap.
        UIGrid grid = this.gameObject.AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.sorted      = true;
        grid.cellWidth   = ResultScrollContainer.BG_WIDTH;
        grid.cellHeight  = ResultScrollContainer.BG_HEIGHT;
    }

    public void UpdateCntainerView()
	{
		foreach ( ResultScrollContainer container in containers.Values ) {
			container.UpdateView();
		}
	}

	public void SetClickActionEnable( bool enabled )
	{
        foreach ( ResultScrollContainer container in containers.Values ) {
            container.SetHitEnable( enabled );
        }
	}

	public static ResultScrollViewer CreateObject( GameObject parentObj )
    {
		// The local pose is saved and restored around parenting so the viewer sits at the parent's
		// origin with unit scale.
		GameObject obj = new GameObject( "ResultScrollViewer" );

        Vector3 pos    = obj.transform.localPosition;
        Quaternion rot = obj.transform.localRotation;
        Vector3 scale  = obj.transform.localScale;

        obj.transform.parent        = parentObj.transform;
        obj.transform.localPosition = pos;
        obj.transform.localRotation = rot;
        obj.transform.localScale    = scale;

        obj.layer = parentObj.layer;//base layer use result
        return obj.AddComponent<ResultScrollViewer>();
    }
}
