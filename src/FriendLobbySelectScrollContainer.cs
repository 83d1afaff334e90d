/*
 * Holds one row of the friend selection list, with an icon, a name label and a selected flag for
 * each friend, all keyed by user id. Init builds the widgets and marks every friend selected. A
 * click on an icon flips its flag, recolours the icon and name, and reports the new state through
 * the callback passed down by the viewer. SetUserIconActiveAll changes flags without that
 * callback, so callers adjust their own counts. GetActiveUserIdList returns the ids whose flag is
 * set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 選択するユーザーリストのスクロールコンテナ
public class FriendLobbySelectScrollContainer : MonoBehaviour
{
	/// <summary>
	/// The viewer uses these as the UIGrid cell size, so each container fills one grid cell.
	/// </summary>
	public const int CONTAINER_WIDTH = 600;
	public const int CONTAINER_HEIGHT = 130;

	private Action<bool> onChangeSelectUserIcon;
	/// <summary>
	/// The three dictionaries share the same userId keys and are filled together in Init; a
	/// duplicate userId within one row makes Add throw.
	/// </summary>
	private Dictionary<string, NGUIUserIcon> dicUserIcon = new Dictionary<string, NGUIUserIcon>();
	private Dictionary<string, CommonNGUILabel> dicUserName = new Dictionary<string, CommonNGUILabel>();
	private Dictionary<string, bool> dicSelectFlg = new Dictionary<string, bool>();

	//========
	private void OnUserIconClick( string userId )
	{
		// Ids reaching here come from icons built in Init, so the key exists in every dictionary.
		bool active = !dicSelectFlg[userId];
		SetUserIconActive( userId, active );

		// コンテナ内の選択状態が変更された
		if ( onChangeSelectUserIcon != null )
		{
			// Only single clicks reach the callback; bulk changes through SetUserIconActiveAll do
			// not.
			onChangeSelectUserIcon( active );
		}
	}

	//========
	private void SetUserIconActive( string userId, bool active )
	{
		dicSelectFlg[userId] = active;
		SetViewEffect( userId );
	}

	//========
	private void SetViewEffect( string userId )
	{
		// 色変更
		if ( dicSelectFlg[userId] )
		{
			// Selected entries are drawn white and unselected ones gray.
			dicUserIcon[userId].SetColor( Color.white );
			dicUserName[userId].SetParam( CommonNGUILabel.ParamType.COLOR, Color.white );
		}
		else
		{
			dicUserIcon[userId].SetColor( Color.gray );
			dicUserName[userId].SetParam( CommonNGUILabel.ParamType.COLOR, Color.gray );
		}
	}

	//========
	public void Init( UIScrollView uiScrollView, List<FriendData> friendList, int index, Action<bool> onChangeSelectUserIcon )
	{
		this.name = "FriendLobbySelectScrollContainer_" + index;
		this.onChangeSelectUserIcon = onChangeSelectUserIcon;

		// Lets a drag on this row scroll the shared scroll view; the prefab must carry a
		// UIDragScrollView.
		UIDragScrollView uiDsView = this.gameObject.GetComponent<UIDragScrollView>();
		uiDsView.scrollView = uiScrollView;

		const float USER_ICON_SIZE = 100f;
		const float USER_NAME_TEXT_WIDTH = 80f;
		const float USER_NAME_TEXT_HEIGHT = 25f;
		const float USER_NAME_TEXT_POS_Y = -52f;

		const float USER_ICON_POS_X_INTERVAL = 110f;

		// Icons start at x -220 and step 110, so a full row of five sits at -220, -110, 0, 110 and
		// 220; y is raised by 100 * 0.12 = 12.
		Vector3 userIconPos = Vector3.left * 220f;
		userIconPos.y += USER_ICON_SIZE * 0.12f;
		for ( int i=0 ; i<friendList.Count ; ++i )
		{
			FriendData friendData = friendList[i];

			int depth = 1;


			// ユーザーアイコン
			NGUIUserIcon ngUserIcon = NGUIUserIcon.CreateObject( this.gameObject );
			ngUserIcon.Init( friendData.userId, NGUIUserIcon.FrameType.WITH_NAME_BOT );
			ngUserIcon.transform.localPosition		= userIconPos;
			ngUserIcon.transform.localScale			= Vector3.one * 0.7f;
			ngUserIcon.SetClickAction( ( userId ) => { OnUserIconClick( userId ); } );

			// The icon returns its next free depth, which the name label then uses so it draws
			// above the icon.
			depth = ngUserIcon.SetDepth( depth );

			dicUserIcon.Add( friendData.userId, ngUserIcon );


			// ユーザー名
			CommonNGUILabel ngUserNameLabel = CommonNGUILabel.CreateObject( this.gameObject );
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.COLOR, Color.white );
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.SIZE, 20 );
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.WIDTH, ( int )USER_NAME_TEXT_WIDTH );
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.HEIGHT, ( int )USER_NAME_TEXT_HEIGHT );
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.TEXT, friendData.userName );
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.DEPTH, depth );
			// The name sits 52 below the icon centre; with y 12 it lands at -40.
			ngUserNameLabel.SetParam( CommonNGUILabel.ParamType.POS, userIconPos + new Vector3( 0f, USER_NAME_TEXT_POS_Y, 0f ) );

			dicUserName.Add( friendData.userId, ngUserNameLabel );


			// Starts selected, which the dialog's SetList relies on when it sets count equal to
			// max.
			dicSelectFlg.Add( friendData.userId, true );
			SetViewEffect( friendData.userId );


			userIconPos.x += USER_ICON_POS_X_INTERVAL;
		}
	}

	//========
	public void DestroyObject()
	{
		// ユーザーアイコン
		foreach ( NGUIUserIcon ngUserIcon in dicUserIcon.Values )
		{
			Destroy( ngUserIcon.gameObject );
		}

		// ユーザー名
		foreach ( CommonNGUILabel ngUserNameLabel in dicUserName.Values )
		{
			Destroy( ngUserNameLabel.gameObject );
		}

		dicUserIcon.Clear();

		// 行自体もグリッドから外して破棄
		this.transform.parent = null;
		// Destroy takes effect only at the end of the frame, which is why the row is detached from
		// the grid on the line above first.
		Destroy( this.gameObject );
	}

	// ユーザ毎の状態
	public List<string> GetActiveUserIdList()
	{
		List<string> userIdList = new List<string>();

		foreach ( KeyValuePair<string, bool> activeFlg in dicSelectFlg )
		{
			if ( activeFlg.Value )
			{
				userIdList.Add( activeFlg.Key );
			}
		}

		return userIdList;
	}

	// 全てのユーザアイコンをアクティブにする / アクティブを解除する
	public void SetUserIconActiveAll( bool active )
	{
		// Works over a copy of the keys and goes through SetUserIconActive, so each entry is
		// recoloured, but the change callback is not fired.
		List<string> keyList = new List<string>( dicUserIcon.Keys );
		foreach ( string userId in keyList )
		{
			SetUserIconActive( userId, active );
		}
	}

	public static FriendLobbySelectScrollContainer CreateObject( GameObject parentObj )
	{
		string prefabPath = "Prefabs/FriendLobby/FriendLobbySelectScrollContainer";

		// Same prefab and parenting pattern as the other CreateObject methods, but the row's
		// active state is left as the prefab has it.
		GameObject obj = ( GameObject )Instantiate( Resources.Load( prefabPath ), Vector3.zero, parentObj.transform.localRotation );

		Vector3 position		= obj.transform.localPosition;
		Quaternion quaternion	= obj.transform.localRotation;
		Vector3 scale			= obj.transform.localScale;

		obj.transform.parent			= parentObj.transform;
		obj.transform.localPosition		= position;
		obj.transform.localRotation		= quaternion;
		obj.transform.localScale		= scale;

		return obj.GetComponent<FriendLobbySelectScrollContainer>();
	}
}
