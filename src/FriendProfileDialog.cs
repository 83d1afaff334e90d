/*
 * Builds and runs a friend profile popup from NGUI parts, with a separate battle-record panel
 * below it. Init creates every sprite, label, button and number sprite, registers them with the
 * two dialogs and sets their draw depths. SetFriendData stores the friend, fills the icon, name
 * and code, and picks the status text and the action button's label and callback. Show and Hide
 * are coroutines that fade everything in or out while input is turned off. Calls must go in order:
 * CreateObject, Init, SetFriendData, then Show, because later steps use fields set by earlier
 * ones.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class FriendProfileDialog : MonoBehaviour
{
	/// <summary>
	/// Main dialog size, passed to dialog.SetSize in Init.
	/// </summary>
	private const int DIALOG_WIDTH = 600;
	private const int DIALOG_HEIGHT = 400;

	/// <summary>
	/// Record panel size, passed to recordDialog.SetSize in Init.
	/// </summary>
	private const int RECORD_DIALOG_WIDTH = 600;
	private const int RECORD_DIALOG_HEIGHT = 200;

	//ラベルパラメータ
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> MSG_LABEL_PARAM 			= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(0.0f, 140.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  32			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 560			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,35			} 
																											};
	/// <summary>
	/// Left-pivoted at y = 40, the same height as the name frame and its caption sprite.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> NAME_LABEL_PARAM 			= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(0.0f, 40.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  26			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 240			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,40			} 
																											};
	/// <summary>
	/// Left-pivoted at y = -40, the same height as the code frame and its caption sprite, 80 units
	/// below the name row.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> CODE_LABEL_PARAM 			= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(0.0f, -40.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  26			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 240			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,40			} 
																											};
	
	//位置
	private static readonly Vector3 NAME_BG_SP_POS		= new Vector3(	 80.0f,  40.0f, 0.0f);
	/// <summary>
	/// The caption sprite sits 110 units left of its frame's centre, on the same row.
	/// </summary>
	private static readonly Vector3 NAME_LABEL_SP_POS	= new Vector3(	-30.0f,  40.0f, 0.0f);
	private static readonly Vector3 CODE_BG_SP_POS		= new Vector3(	 80.0f, -40.0f, 0.0f);
	private static readonly Vector3 CODE_LABEL_SP_POS	= new Vector3(	-30.0f, -40.0f, 0.0f);
	/// <summary>
	/// The back and action buttons sit symmetrically at x = ∓150 along the bottom row, y = -140.
	/// </summary>
	private static readonly Vector3 BACK_BUTTON_POS		= new Vector3(	-150.0f,-140.0f, 0.0f);
	private static readonly Vector3 ACTION_BUTTON_POS	= new Vector3(	 150.0f,-140.0f, 0.0f);
	/// <summary>
	/// Placed to the left of the name and code rows; the icon's parent is the dialog's object, not
	/// this one.
	/// </summary>
	private static readonly Vector3 USER_ICON_POS		= new Vector3(	-160.0f,  0.0f, 0.0f);
	/// <summary>
	/// Offset from this object's origin so the record panel sits under the main dialog.
	/// </summary>
	private static readonly Vector3 RECORD_DIALOG_POS	= new Vector3(	0.0f, -320.0f, 0.0f);
	
	//戦績ラベルパラメータ
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> RECORD_TITLE_LABEL_PARAM	= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Center	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(0.0f, 50.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  32			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 400			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,35			}, 
																												{ CommonNGUILabel.ParamType.TEXT, "友達対戦の戦績"}
																											};
	
	/// <summary>
	/// The four unit captions sit 130 units apart at x = -160, -30, 100 and 230, the same x values
	/// as the right-pivoted number sprites. Each number therefore ends where its caption begins.
	/// </summary>
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> RECORD_BT_LABEL_PARAM	= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(-160.0f, -30.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  32			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 70			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,35			}, 
																												{ CommonNGUILabel.ParamType.TEXT, "戦"}
																											};
	
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> RECORD_WIN_LABEL_PARAM	= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(-30.0f, -30.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  32			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 70			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,35			}, 
																												{ CommonNGUILabel.ParamType.TEXT, "勝"}
																											};
	
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> RECORD_LOSE_LABEL_PARAM	= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(100.0f, -30.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  32			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 70			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,35			}, 
																												{ CommonNGUILabel.ParamType.TEXT, "敗"}
																											};
	
	private static readonly Dictionary<CommonNGUILabel.ParamType, System.Object> RECORD_DRAW_LABEL_PARAM	= new Dictionary<CommonNGUILabel.ParamType, System.Object>() {
																												{ CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Left	}, 
																												{ CommonNGUILabel.ParamType.POS,   new Vector3(230.0f, -30.0f, 0.0f)	}, 
																												{ CommonNGUILabel.ParamType.COLOR, Color.white	}, 
																												{ CommonNGUILabel.ParamType.SIZE,  32			}, 
																												{ CommonNGUILabel.ParamType.WIDTH, 70			}, 
																												{ CommonNGUILabel.ParamType.HEIGHT,35			}, 
																												{ CommonNGUILabel.ParamType.TEXT, "分"}
																											};
	
	//戦績位置
	private static readonly Vector3 RECORD_BT_NUM_SP	= new Vector3(-160.0f, -20.0f, 0.0f);
	private static readonly Vector3 RECORD_WIN_NUM_SP	= new Vector3( -30.0f, -20.0f, 0.0f);
	private static readonly Vector3 RECORD_LOSE_NUM_SP	= new Vector3( 100.0f, -20.0f, 0.0f);
	private static readonly Vector3 RECORD_DRAW_NUM_SP	= new Vector3( 230.0f, -20.0f, 0.0f);
	
	//戦績にカウントする試合タイプリスト
	private List<int> RECORD_TARGET_GAME_TYPE = new List<int>(){
																	Constants.CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_3,
																	Constants.CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_6,
																	Constants.CONNECT_SEND_ROUND_TYPE_FRIEND_ROUND_12
																};
	
	
	/// <summary>
	/// Null until SetFriendData runs. SetFriendBatlleRecord checks for null; Show and Hide do not.
	/// </summary>
	private FriendData friendData = null;
	
	/// <summary>
	/// Stored by Init. SetFriendData binds exactly one of the four callbacks to the action button.
	/// </summary>
	private Action onRequest;
	private Action onCancel;
	private Action onUnBlock;
	private Action onRemove;
	
	/// <summary>
	/// Created in Init as a child of the main dialog's object. Show and Hide fade it on its own,
	/// not through the dialog.
	/// </summary>
	private NGUIUserIcon userIcon;						//ユーザーアイコン
	
	private CommonNGUISprite nameBgSp;					//ネームフレーム
	private CommonNGUISprite nameLabelSp;				//ネームフレームラベル
	private CommonNGUISprite codeBgSp;					//コードフレーム
	private CommonNGUISprite codeLabelSp;				//コードラベル
	
	private CommonNGUILabel msgLabel;					//申請状態ラベル
	private CommonNGUILabel nameLabel;					//名前ラベル
	private CommonNGUILabel codeLabel;					//コードラベル
	private CommonNGUIDialog dialog;					//ダイアログ
	
	private CommonNGUIDialog recordDialog;				//戦績ダイアログ
	private CommonNGUILabel recordTitleLabel;			//戦績タイトルラベル
	private CommonNGUILabel recordBtLabel;				//戦績戦ラベル
	private CommonNGUILabel recordWinLabel;				//戦績勝ラベル
	private CommonNGUILabel recordLoseLabel;			//戦績負ラベル
	private CommonNGUILabel recordDrawLabel;			//戦績分ラベル
	
	/// <summary>
	/// These number sprites are Init'd right-pivoted, so their digits line up against the unit
	/// captions to their right.
	/// </summary>
	private CommonNGUINumberSprite recordBtNumSp;		//戦スプライト
	private CommonNGUINumberSprite recordWinNumSp;		//勝スプライト
	private CommonNGUINumberSprite recordLoseNumSp;		//負スプライト
	private CommonNGUINumberSprite recordDrawNumSp;		//分スプライト
	
	private CommonNGUIButton backButton;				//戻るボタン
	private CommonNGUIButton actionButton;				//アクションボタン
	
	/// <summary>
	/// Adds up wins, losses and draws over the counted round types and skips any type with no
	/// entry. If there are no entries, every number shows 0. The battle total is the sum of the raw
	/// counts, taken before any value goes through Util.CapValue with 999. For example, 3 wins, 2
	/// losses and 1 draw give a total of 6.
	/// </summary>
	void SetFriendBatlleRecord(){
		if(friendData == null){
			return;
		}
		
		int winNum = 0;		//勝ち数
		int loseNum = 0;	//負け数
		int drawNum = 0;	//分け数
		
		foreach(int gameType in RECORD_TARGET_GAME_TYPE){
			// The key check prevents a KeyNotFoundException for round types the friend has never
			// played.
			if(!friendData.dicFriendRecordData.ContainsKey(gameType)){
				continue;
			}
			FriendData.FriendRecordData recordData = friendData.dicFriendRecordData[gameType];
			winNum += recordData.winNum;
			loseNum += recordData.loseNum;
			drawNum += recordData.drawNum;
		}

		// Uses the raw sums, so the total can be more than any single capped value.
		int btNum = winNum + loseNum + drawNum;
		recordBtNumSp.SetNumber(Util.CapValue(btNum,999));
		recordWinNumSp.SetNumber(Util.CapValue(winNum,999));
		recordLoseNumSp.SetNumber(Util.CapValue(loseNum,999));
		recordDrawNumSp.SetNumber(Util.CapValue(drawNum,999));
	}
	
	
	/// <summary>
	/// Builds the whole UI once under this object. onBack goes straight to the back button and is
	/// not stored. The other four callbacks are kept for SetFriendData. SetDepth at the end needs
	/// every object created here, so nothing may be removed from this method without also changing
	/// SetDepth.
	/// </summary>
	public void Init(Action onBack, Action onRequest, Action onCancel, Action onUnBlock, Action onRemove){
		this.onRequest = onRequest;
		this.onCancel = onCancel;
		this.onUnBlock = onUnBlock;
		this.onRemove = onRemove;
		
		// A single atlas is shared by the frames, the caption sprites and all four record number
		// sprites.
		UIAtlas atlas = HanafudaUtil.LoadResourceAtlas("UI");
		
		//ネームフレーム
		this.nameBgSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.nameBgSp.Init(atlas, "name_frame");
		this.nameBgSp.transform.localPosition = NAME_BG_SP_POS;

		
		//ネームフレームラベル
		this.nameLabelSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.nameLabelSp.Init(atlas, "text_name");
		this.nameLabelSp.transform.localPosition = NAME_LABEL_SP_POS;

		
		//コードフレーム
		this.codeBgSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.codeBgSp.Init(atlas, "name_frame");
		this.codeBgSp.transform.localPosition = CODE_BG_SP_POS;

		
		//コードラベル
		this.codeLabelSp = CommonNGUISprite.CreateObject(this.gameObject, true);
		this.codeLabelSp.Init(atlas, "text_id");
		this.codeLabelSp.transform.localPosition = CODE_LABEL_SP_POS;

		
		//申請状態ラベル
		this.msgLabel = CommonNGUILabel.CreateObject(this.gameObject, true);
		this.msgLabel.SetParam(MSG_LABEL_PARAM);
		
		//名前ラベル
		this.nameLabel = CommonNGUILabel.CreateObject(this.gameObject, true);
		this.nameLabel.SetParam(NAME_LABEL_PARAM);
		
		//コードラベル
		this.codeLabel = CommonNGUILabel.CreateObject(this.gameObject, true);
		this.codeLabel.SetParam(CODE_LABEL_PARAM);
		
		//戻るボタン
		this.backButton = CommonNGUIButton.CreateObject(this.gameObject, true);
		this.backButton.SetLabel(CommonNGUIButton.ImageIndex.MODORU);
		this.backButton.transform.localPosition = BACK_BUTTON_POS;
		// The back button's click is fixed here. The action button gets its label and click only
		// in SetFriendData, so it has neither until then.
		this.backButton.SetClickAction(onBack);
		this.backButton.SetSeType(SoundManager.SeType.CANCEL);

		//アクションボタン
		this.actionButton = CommonNGUIButton.CreateObject(this.gameObject, true);
		this.actionButton.transform.localPosition = ACTION_BUTTON_POS;
		this.actionButton.SetSeType(SoundManager.SeType.SELECT);
		
		//ダイアログ
		this.dialog = CommonNGUIDialog.CreateObject(this.gameObject, true);
		// The main dialog is created active; it holds all frames, labels and buttons registered
		// below.
		this.dialog.Init(true, 0.8f);
		this.dialog.SetSize(DIALOG_WIDTH, DIALOG_HEIGHT, false);
		// Registering parts under a name lets the dialog show, hide and toggle input for them as a
		// group. SetHitEnable relies on the buttons being added here.
		this.dialog.AddSprite("nameBgSp", this.nameBgSp);
		this.dialog.AddSprite("nameLabelSp", this.nameLabelSp);
		this.dialog.AddSprite("codeBgSp", this.codeBgSp);
		this.dialog.AddSprite("codeLabelSp", this.codeLabelSp);
		this.dialog.AddLabel("msg", this.msgLabel);
		this.dialog.AddLabel("name", this.nameLabel);
		this.dialog.AddLabel("code", this.codeLabel);
		this.dialog.AddButton("back", this.backButton);
		this.dialog.AddButton("action", this.actionButton);
		
		//ユーザーアイコン
		this.userIcon = NGUIUserIcon.CreateObject(this.dialog.gameObject);
		this.userIcon.transform.localPosition = USER_ICON_POS;
		
		
		//戦績ダイアログ
		this.recordDialog = CommonNGUIDialog.CreateObject(this.gameObject, false);
		this.recordDialog.Init(false, 0.8f);
		this.recordDialog.SetSize(RECORD_DIALOG_WIDTH, RECORD_DIALOG_HEIGHT,false);
		this.recordDialog.transform.localPosition = RECORD_DIALOG_POS;

		//戦績タイトルラベル
		this.recordTitleLabel = CommonNGUILabel.CreateObject(this.recordDialog.gameObject, true);
		this.recordTitleLabel.SetParam(RECORD_TITLE_LABEL_PARAM);
		this.recordDialog.AddLabel("title",this.recordTitleLabel);
		
		//戦績戦ラベル
		this.recordBtLabel = CommonNGUILabel.CreateObject(this.recordDialog.gameObject, true);
		this.recordBtLabel.SetParam(RECORD_BT_LABEL_PARAM);
		this.recordDialog.AddLabel("bt",this.recordBtLabel);
		
		//戦績勝ラベル
		this.recordWinLabel = CommonNGUILabel.CreateObject(this.recordDialog.gameObject, true);
		this.recordWinLabel.SetParam(RECORD_WIN_LABEL_PARAM);
		this.recordDialog.AddLabel("win",this.recordWinLabel);
		
		//戦績負ラベル
		this.recordLoseLabel = CommonNGUILabel.CreateObject(this.recordDialog.gameObject, true);
		this.recordLoseLabel.SetParam(RECORD_LOSE_LABEL_PARAM);
		this.recordDialog.AddLabel("lose",this.recordLoseLabel);
		
		//戦績分ラベル
		this.recordDrawLabel = CommonNGUILabel.CreateObject(this.recordDialog.gameObject, true);
		this.recordDrawLabel.SetParam(RECORD_DRAW_LABEL_PARAM);
		this.recordDialog.AddLabel("draw",this.recordDrawLabel);
		
		//戦スプライト
		this.recordBtNumSp = CommonNGUINumberSprite.CreateObject(this.recordDialog.gameObject, true);
		this.recordBtNumSp.Init(0, UIWidget.Pivot.Right,atlas);
		this.recordBtNumSp.transform.localPosition = RECORD_BT_NUM_SP;
		
		//勝スプライト
		this.recordWinNumSp = CommonNGUINumberSprite.CreateObject(this.recordDialog.gameObject, true);
		this.recordWinNumSp.Init(0, UIWidget.Pivot.Right,atlas);
		this.recordWinNumSp.transform.localPosition = RECORD_WIN_NUM_SP;
		
		//負スプライト
		this.recordLoseNumSp = CommonNGUINumberSprite.CreateObject(this.recordDialog.gameObject, true);
		this.recordLoseNumSp.Init(0, UIWidget.Pivot.Right,atlas);
		this.recordLoseNumSp.transform.localPosition = RECORD_LOSE_NUM_SP;

		//分スプライト
		this.recordDrawNumSp = CommonNGUINumberSprite.CreateObject(this.recordDialog.gameObject, true);
		this.recordDrawNumSp.Init(0, UIWidget.Pivot.Right,atlas);
		this.recordDrawNumSp.transform.localPosition = RECORD_DRAW_NUM_SP;
		
		//デプスセット
		this.SetDepth(0);
	}
	
	/// <summary>
	/// Chains depth through every part: each SetDepth takes a starting depth and returns the next
	/// value, which is fed to the following call. The record panel and its digits take the lowest
	/// depths. The main dialog comes next and the user icon last, so it draws on top. The final
	/// depth is returned so a caller can stack more widgets above this one.
	/// </summary>
	public int SetDepth(int depth = 0){
		depth = this.recordDialog.SetDepth(depth);
		depth = this.recordBtNumSp.SetDepth(depth);
		depth = this.recordWinNumSp.SetDepth(depth);
		depth = this.recordLoseNumSp.SetDepth(depth);
		depth = this.recordDrawNumSp.SetDepth(depth);
		depth = this.dialog.SetDepth(depth);
		depth = this.userIcon.SetDepth(depth);
		return depth;
	}

	/// <summary>
	/// friendData must not be null because its fields are read at once. Branches are checked in
	/// order, so a block by either side wins over any friend state and shows the unblock button.
	/// The battle record is filled only in the friend branch. Any state not matched falls through
	/// to "send request".
	/// </summary>
	public void SetFriendData(FriendData friendData){
		this.friendData = friendData;
		//ユーザーアイコン
		this.userIcon.Init(friendData.userId, NGUIUserIcon.FrameType.NORMAL);
		
		//名前ラベル
		this.nameLabel.SetParam(CommonNGUILabel.ParamType.TEXT, friendData.userName);
		
		//フレンドコードラベル
		this.codeLabel.SetParam(CommonNGUILabel.ParamType.TEXT, friendData.friendCode);
		
		// Both OWN and EACH_OTHER route to onUnBlock, even when the other user also blocked.
		if(friendData.blockState == Constants.BlockState.OWN || friendData.blockState == Constants.BlockState.EACH_OTHER){						//ブロック中
			this.msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "ブロック中です。");
			this.actionButton.SetLabel(CommonNGUIButton.ImageIndex.KAIJYO);
			this.actionButton.SetClickAction(onUnBlock);
		} else if(friendData.friendState == Constants.FriendState.OK){							//フレンド
			this.msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "友達です。");
			this.actionButton.SetLabel(CommonNGUIButton.ImageIndex.KAIJYO);
			this.actionButton.SetClickAction(onRemove);
			this.SetFriendBatlleRecord();
		} else if(friendData.friendState == Constants.FriendState.REQUESTED){					//申請中(相手から)
			this.msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "友達申請がきています。");
			this.actionButton.SetLabel(CommonNGUIButton.ImageIndex.SYOUNIN);
			this.actionButton.SetClickAction(onRequest);			
		} else if(friendData.friendState == Constants.FriendState.REQUEST){						//申請中(自分から)
			this.msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "友達申請中です。");
			this.actionButton.SetLabel(CommonNGUIButton.ImageIndex.TORIKESHI);
			this.actionButton.SetClickAction(onCancel);
		} else {																				//申請可
			this.msgLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "友達申請を行います。");
			this.actionButton.SetLabel(CommonNGUIButton.ImageIndex.SINSEI);
			this.actionButton.SetClickAction(onRequest);
		}
	}
	
	/// <summary>
	/// Turns click handling on or off for everything registered with the main dialog. Record panel
	/// parts are not registered there and are not affected.
	/// </summary>
	public void SetHitEnable(bool enabled){
		this.dialog.SetClickActionEnableAll(enabled);
	}
	
	/// <summary>
	/// Coroutine to be run with StartCoroutine after SetFriendData, since it reads
	/// friendData.friendState. It activates the root, blocks input, and starts the dialog and icon
	/// fades with the same duration. Input comes back only after time plus 0.1 seconds, so clicks
	/// cannot land during the animation. Example: time 0.3 leaves input off for 0.4 seconds.
	/// </summary>
	public IEnumerator Show(float time){
		if(!this.gameObject.activeSelf){
			this.gameObject.SetActive(true);
		}
		this.SetHitEnable(false);
		this.dialog.Show(time);
		
		// Alpha is forced to 0 first so the icon always fades from invisible, even after an
		// earlier Hide left it in another state.
		this.userIcon.SetAlpha(0.0f);
		this.userIcon.Fade(1.0f, time);
		
		// The record panel appears only for friends. The digits are set to COLOR_CLEAR first so
		// they fade in along with the panel instead of popping in.
		if(this.friendData.friendState == Constants.FriendState.OK){		//フレンドの場合
			//戦績表示
			this.recordBtNumSp.SetColor(Constants.COLOR_CLEAR);
			this.recordWinNumSp.SetColor(Constants.COLOR_CLEAR);
			this.recordLoseNumSp.SetColor(Constants.COLOR_CLEAR);
			this.recordDrawNumSp.SetColor(Constants.COLOR_CLEAR);			
			this.recordDialog.Show(time);
			this.recordBtNumSp.Fade(1.0f, time);
			this.recordWinNumSp.Fade(1.0f, time);
			this.recordLoseNumSp.Fade(1.0f, time);
			this.recordDrawNumSp.Fade(1.0f, time);
		}
		
		yield return new WaitForSeconds(time + 0.1f);
		this.SetHitEnable(true);
		yield break;
	}
	
	/// <summary>
	/// Coroutine mirror of Show: input goes off first so nothing can be clicked while fading out.
	/// The record panel is faded only if it is active, which happens only when Show displayed it.
	/// After waiting the full time, the record panel and then the root are deactivated. The next
	/// Show reactivates the root, and the record panel only for a friend.
	/// </summary>
	public IEnumerator Hide(float time){
		this.SetHitEnable(false);
		this.dialog.Hide(time);
		this.userIcon.Fade(0.0f, time);
		
		if(this.recordDialog.gameObject.activeSelf){
			this.recordDialog.Hide(time);
			this.recordBtNumSp.Fade(0.0f, time);
			this.recordWinNumSp.Fade(0.0f, time);
			this.recordLoseNumSp.Fade(0.0f, time);
			this.recordDrawNumSp.Fade(0.0f, time);
		}
		
		// Waits exactly the fade time with no extra margin, because input is not turned back on
		// here.
		yield return new WaitForSeconds(time);
		if(this.recordDialog.gameObject.activeSelf){
			this.recordDialog.gameObject.SetActive(false);
		}
		this.gameObject.SetActive(false);
		yield break;
	}
	
	//生成
	public static FriendProfileDialog CreateObject( GameObject parentObj, bool activFlg = false ){
		string prefab= "Prefabs/Friend/FriendProfileDialog";
		GameObject obj = (GameObject)GameObject.Instantiate( Resources.Load( prefab ),
		                                                    Vector3.zero, parentObj.transform.localRotation );
		Vector3 pos = obj.transform.localPosition;
		Quaternion rot = obj.transform.localRotation;
		Vector3 sc = obj.transform.localScale;
		obj.transform.parent = parentObj.transform;
		obj.transform.localPosition = pos;
		obj.transform.localRotation = rot;
		obj.transform.localScale = sc;
		obj.SetActive(activFlg);
		
		return obj.GetComponent<FriendProfileDialog>();
	}
	
}
