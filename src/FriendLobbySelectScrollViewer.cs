/*
 * Splits a friend list into rows of CONTAINER_ICON_NUM friends and lays each row out as a UIGrid
 * cell inside an NGUI scroll view. Init must run first: it stores the scroll view and the
 * selection callback and sizes the grid cells to one container. SetFriendList then destroys any
 * earlier rows and builds new ones, passing the callback to each. Bulk selection and the list of
 * chosen ids are forwarded to every container in creation order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 選択するユーザーリスト用のスクロールビュワー
public class FriendLobbySelectScrollViewer : MonoBehaviour
{
	private UIScrollView uiScrollView;
	private Action<bool> onChangeSelectUserIcon;

	private List<FriendLobbySelectScrollContainer> containers = new List<FriendLobbySelectScrollContainer>();

	/// <summary>
	/// Rows hold this many friends, which matches the five icon slots a container lays out.
	/// </summary>
	public const int CONTAINER_ICON_NUM = 5;	// 1コンテナにつきユーザー数

	//========
	private void DestroyContainer()
	{
		// Each container destroys its own widgets and object.
		foreach ( FriendLobbySelectScrollContainer container in containers )
		{
			container.DestroyObject();
		}
		containers.Clear();
	}

	//========
	private void SetReposition()
	{
		UIGrid uiGrid = this.gameObject.GetComponent<UIGrid>();
		// Returns early if Init has not stored a scroll view with a panel, or if there is no
		// UIGrid on this object.
		if ( containers == null || uiGrid == null || uiScrollView == null || uiScrollView.panel == null )
		{
			return;
		}
		// Asks the grid to re-lay its children on its next update.
		uiGrid.repositionNow = true;
		
		// 表示サイズより表示されるものが少なかったらresetする
		if ( containers.Count * uiGrid.cellHeight <= uiScrollView.panel.GetViewSize().y ) 
		{
			// Runs only when every row fits in view; for example, 3 rows * 130 = 390 fits a taller
			// panel, and resetting then keeps a short list from staying offset by an earlier
			// scroll.
			uiScrollView.ResetPosition();
		}
	}

	//========
	public void Init( UIScrollView uiScrollView, Action<bool> onChangeSelectUserIcon )
	{
		this.uiScrollView = uiScrollView;
		this.onChangeSelectUserIcon = onChangeSelectUserIcon;

		UIGrid uiGrid = this.gameObject.GetComponent<UIGrid>();
		uiGrid.cellWidth = FriendLobbySelectScrollContainer.CONTAINER_WIDTH;
		uiGrid.cellHeight = FriendLobbySelectScrollContainer.CONTAINER_HEIGHT;
	}

	//========
	public void SetFriendList( List<FriendData> friendList )
	{
		// Old rows go first, so the new list doesn't stack on the previous one.
		DestroyContainer();

		int index = 0;
		List<List<FriendData>> containerList = new List<List<FriendData>>();
		// With 12 friends the rows hold 5, 5 and 2, with index moving on after i = 4 and i = 9. A
		// row is only created when an item arrives for it, so 10 friends give exactly two rows and
		// an empty list gives none.
		for ( int i=0 ; i<friendList.Count ; ++i )
		{
			if ( containerList.Count <= index )
			{
				containerList.Add( new List<FriendData>() );
			}
			containerList[index].Add( friendList[i] );

			if ( ( i + 1 ) % CONTAINER_ICON_NUM == 0 )
			{
				index++;
			}
		}

		index = 0;
		foreach ( List<FriendData> list in containerList )
		{
			FriendLobbySelectScrollContainer container = FriendLobbySelectScrollContainer.CreateObject( this.gameObject );
			// Each row gets the shared scroll view, its slice and the toggle callback; index only
			// names the row object.
			container.Init( uiScrollView, list, index++, onChangeSelectUserIcon );
			containers.Add( container );
		}

		SetReposition();
	}

	//========
	public List<string> GetActiveUserIdList()
	{
		List<string> userIdList = new List<string>();

		foreach ( FriendLobbySelectScrollContainer container in containers )
		{
			// Ids are joined in row order.
			userIdList.AddRange( container.GetActiveUserIdList() );
		}
		return userIdList;
	}

	//========
	public void SetActiveAll( bool active )
	{
		// Bulk change; the per-icon callback is not fired, so the dialog sets its counter itself.
		foreach ( FriendLobbySelectScrollContainer container in containers )
		{
			container.SetUserIconActiveAll( active );
		}
	}

	//========
	public static FriendLobbySelectScrollViewer CreateObject( GameObject parentObj, bool activeFlg = false )
	{
		// Created inactive by default; the dialog switches it on at the end of Show.
		string prefabPath = "Prefabs/FriendLobby/FriendLobbySelectScrollViewer";

		GameObject obj = ( GameObject )Instantiate( Resources.Load( prefabPath ), Vector3.zero, parentObj.transform.localRotation );

		Vector3 position		= obj.transform.localPosition;
		Quaternion quaternion	= obj.transform.localRotation;
		Vector3 scale			= obj.transform.localScale;

		obj.transform.parent			= parentObj.transform;
		obj.transform.localPosition		= position;
		obj.transform.localRotation		= quaternion;
		obj.transform.localScale		= scale;
		obj.SetActive( activeFlg );

		return obj.GetComponent<FriendLobbySelectScrollViewer>();
	}
}
