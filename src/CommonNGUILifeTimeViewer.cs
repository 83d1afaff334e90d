/*
 * Shows the ticket (life) recovery countdown as sprites. Init builds one life icon and five time
 * slots: two minute digits, a colon and two second digits. Init must run before LateUpdate or
 * SetTime, because both reach the sprites it creates. Each LateUpdate reads the held ticket count
 * and next recovery time from UserData and hands minutes and seconds to SetTimeSp. SetTimeSp hides
 * the time slots and shows the first icon image when either value is negative, and otherwise shows
 * the second icon image with the digit images.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * NGUI時間表示クラス
 */
public class CommonNGUILifeTimeViewer : MonoBehaviour {

	private const float TIME_SP_NUM_SCALE = 0.35f;
	private const float TIME_SP_COLON_SCALE = 0.8f;
	private const string TIME_SP_NUM_FORMAT = "num_{0}";
	
	private static readonly List<string> LIFE_SP_NAME = new List<string>() {
		"life",
		"txt_newlife"
	};
	
	private static readonly List<Vector3> LIST_SP_POS = new List<Vector3>() {
		new Vector3(0f,0f,0f),
		new Vector3(-30f,2f,0f),
	};
	
	private static readonly List<float> LIST_SP_SCALE = new List<float>() {
		0.6f,
		1f,
	};
	
	private static readonly Vector3 TIME_SP_POS = new Vector3( 45f, 0f, 0f );
	
	private CommonNGUISprite lifeSp;
	private List<CommonNGUISprite> timeSpList = new List<CommonNGUISprite>();
	
	void LateUpdate() {
		// When held tickets reach the server's recovery maximum, negative values make SetTimeSp
		// hide the countdown.
		if( UserData.instance.userTicketData.hasTicketNum >= GlobalData.instance.serverConstantsData.ticketRecoveryMax ) {
			// チケットがマックは適当な数字をいれて強制的に終了
			SetTimeSp( -1, -1 );
		} else {
			System.DateTime now = System.DateTime.Now;
			System.DateTime recoveryTime = UserData.instance.userTicketData.nextRecoveryTime;
			// The tick difference is the remaining time, and only its Minutes and Seconds
			// components are shown, so 1 hour 5 minutes left displays as 05 minutes. A recovery
			// time already passed gives negative components, which hide the timer.
			System.TimeSpan timeDiff = new System.TimeSpan( recoveryTime.Ticks-now.Ticks );
			
			SetTimeSp( timeDiff.Minutes, timeDiff.Seconds );
		}
	}
	
	// スプライトに時間を設定する
	private void SetTimeSp( int min, int second ) {
		if( min < 0 || second < 0 ) {
			SetTimeEnable( false );
			
			lifeSp.transform.localPosition = LIST_SP_POS[0];
			lifeSp.transform.localScale = Vector3.one * LIST_SP_SCALE[0];
			lifeSp.SetImage( LIFE_SP_NAME[0] );
		} else {
			SetTimeEnable( true );
			
			lifeSp.transform.localPosition = LIST_SP_POS[1];
			lifeSp.transform.localScale = Vector3.one * LIST_SP_SCALE[1];
			lifeSp.SetImage( LIFE_SP_NAME[1] );
			
			// 分
			int minFirst = (min/10);
			// Each value is split into tens and units, e.g. 7 minutes gives images num_0 and
			// num_7; slot index 2 is the colon and is skipped.
			int minSecond = (min%10);
			timeSpList[0].SetImage( string.Format( TIME_SP_NUM_FORMAT, minFirst ) );
			timeSpList[1].SetImage( string.Format( TIME_SP_NUM_FORMAT, minSecond ) );
			
			// 秒
			int secFirst = (second/10);
			int secSecond = (second%10);
			timeSpList[3].SetImage( string.Format( TIME_SP_NUM_FORMAT, secFirst ) );
			timeSpList[4].SetImage( string.Format( TIME_SP_NUM_FORMAT, secSecond ) );
		}
	}
	
	// スプライトの表示非表示
	private void SetTimeEnable( bool enabled ) {
		foreach( CommonNGUISprite spr in timeSpList ) {
			spr.gameObject.SetActive( enabled );
		}
	}
	
	// 作る
	public void Init() {
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas( "UI" );
		
		// ライフ
		lifeSp = CommonNGUISprite.CreateObject( gameObject, true );
		lifeSp.Init( atlas, LIFE_SP_NAME[1] );
		
		lifeSp.transform.localPosition = LIST_SP_POS[1];
		
		// 時間
		Vector3 timePos = TIME_SP_POS;
		// Slots 0 and 1 are minute digits, 2 is the colon, 3 and 4 are second digits, each placed
		// 12 units right of the previous one, starting at TIME_SP_POS.
		for( int i = 0 ; i < 5 ; i++ ) {
			CommonNGUISprite spr = CommonNGUISprite.CreateObject( gameObject, true );
			
			if( i != 2 ) {
				spr.Init( atlas, string.Format( TIME_SP_NUM_FORMAT, 0 ) );
				spr.transform.localScale = Vector3.one * TIME_SP_NUM_SCALE;
			} else {
				spr.Init( atlas, "colon" );
				spr.transform.localScale = Vector3.one * TIME_SP_COLON_SCALE;
			}
			
			spr.transform.localPosition = timePos;
			
			timePos.x += 12f;
			
			timeSpList.Add( spr );
		}
		
		SetDepth();
	}
	
	// 深度をセットする
	public int SetDepth( int depth = 0 ) {
		// Passes the depth through each time slot's SetDepth in turn and returns the value from
		// the last; the life icon's depth is not set here.
		foreach( CommonNGUISprite spr in timeSpList ) {
			depth = spr.SetDepth( depth );
		}
		
		return depth;
	}
	
	// 時間をセットする
	public void SetTime( int time ) {
		if( UserData.instance.userTicketData.prevRecoverTime > 0 ) {
			// E.g. time 125 gives min 2 and second 5.
			int min = time / 60;
			int second = time - min * 60;

			if( Debug.isDebugBuild ) {
				Debug.Log( "SetTime time:" + time + " min:" + min + " sec:" + second 
							+ " recoveryTime:" + GlobalData.instance.serverConstantsData.ticketRecoveryTime 
							+ " serverTime:" + UserData.instance.userTicketData.serverTime
							+ " prevRecoverTime:" + UserData.instance.userTicketData.prevRecoverTime );
			}
			
			SetTimeSp( min, second );
		} else {
			// With no previous recovery time, the negative minute value hides the countdown.
			SetTimeSp( -1, 0 );
		}
	}
	
//======================================================================
// Static関数
//======================================================================
	static public CommonNGUILifeTimeViewer CreateObject( GameObject parentObj, bool activeFlg = true )
	{
		// The prefab is instantiated and then reparented, and its own local position, rotation and
		// scale are restored afterwards so the parent's transform does not change them.
		string PREFAB_PATH = "Prefabs/Common/Life/CommonNGUILifeTimeViewer";
	
        var obj = (GameObject)GameObject.Instantiate(
            Resources.Load(PREFAB_PATH),
            Vector3.zero,
            parentObj.transform.localRotation
        );
		
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 scale = obj.transform.localScale;
		
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = scale;
        obj.SetActive(activeFlg);

        return obj.GetComponent<CommonNGUILifeTimeViewer>();
	}
}
