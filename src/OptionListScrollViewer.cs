/*
 * Builds the options menu as a scrolling grid of rows from a static table of row descriptions,
 * each with a row type, a parameter dictionary of titles, help indices and callbacks, and an
 * optional OptionData setting to show. Awake appends debug-only rows to that shared table once per
 * run, before the caller's Init. Init then creates one container per entry, hands it the entry's
 * dictionary, seeds on/off and select rows from OptionData and asks the grid to lay them out. The
 * static callbacks run when rows are used: setting callbacks first store the new value in
 * OptionData, and some start server requests through OptionController. The usual order is
 * CreateObject, then Init, then SetHitEnable as needed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// オプションスクロールビュー.
/// </summary>
public class OptionListScrollViewer : MonoBehaviour {
	/// <summary>
	/// コンテナデータ.
	/// </summary>
	private class ContainerData {
		/// <summary>
		/// Row kind passed to OptionListBaseContainer.CreateObject, which picks the container built
		/// for this entry.
		/// </summary>
		public OptionListBaseContainer.Type		type;			//!< タイプ.
		/// <summary>
		/// Keys are enum values from the container classes and values are titles, help indices,
		/// lists or delegates; the same dictionary instance is handed to every viewer's rows,
		/// because the table is static.
		/// </summary>
		public Dictionary<object, System.Object>	dicParam;		//!< 設定データ.
		/// <summary>
		/// Setting whose stored value Init shows in the new row; NONE, the default, matches no case
		/// in Init's switch, so such rows get no initial value.
		/// </summary>
		public OptionData.OptionType	optionType;				//!< OptionData.OptionType.

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="type">タイプ.</param>
		/// <param name="dicParam">Dic param.</param>
		/// <param name="optionType">OptionData.OptionType型.</param>
		public ContainerData(OptionListBaseContainer.Type type, Dictionary<object, System.Object> dicParam, OptionData.OptionType optionType = OptionData.OptionType.NONE) {
			// optionType defaults to NONE, so entries built without it, such as the user info,
			// exec and debug rows, skip the seeding in Init.
			this.type = type;
			this.dicParam = dicParam;
			this.optionType = optionType;
		}
	}

	/// <summary>
	/// コンテナデータリスト.
	/// </summary>
	private static readonly List<ContainerData>	CONTAINER_DATA = new List<ContainerData>() {
		// ユーザーアイコン.
		new ContainerData(OptionListBaseContainer.Type.USER_INFO, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_USER_INFO },
			{ OptionListIconNameContainer.ParamKey.DELEGATE_ON_START_ICON, new OptionListIconNameContainer.DelegateOnStartIcon(OnExecStartUserIcon ) },
			{ OptionListIconNameContainer.ParamKey.DELEGATE_ON_END_ICON, new OptionListIconNameContainer.DelegateOnEndIcon(OnExecEndUserIcon ) },
			{ OptionListIconNameContainer.ParamKey.DELEGATE_ON_NAME_INPUT, new OptionListIconNameContainer.DelegateOnNameInput(OnExecUserName ) },
		}),
		// ヘルプ.
		new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_WEB_HELP},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "ヘルプ" },
			{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnExecJumpWebHelp ) },
		}),
		// お問い合わせ.
		new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_SUPPORT},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "お問い合わせ" },
			{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnExecSupport ) },
		}),
		// エクスポート＆インポート.
		new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_INHERIT},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "引き継ぎ" },
			{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnExecInherit ) },
		}),
		// サウンド.
		new ContainerData(OptionListBaseContainer.Type.ON_OFF, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_SOUND},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "サウンド" },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_ON, new OptionListOnOffContainer.DelegateOnClickOn(OnSetOnSound ) },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_OFF, new OptionListOnOffContainer.DelegateOnClickOff(OnSetOffSound ) },
		}, OptionData.OptionType.SOUND),

		// サウンド: BGM.
		new ContainerData(OptionListBaseContainer.Type.ON_OFF, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_SOUND_BGM},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "BGM" },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_ON, new OptionListOnOffContainer.DelegateOnClickOn(OnSetOnBGM ) },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_OFF, new OptionListOnOffContainer.DelegateOnClickOff(OnSetOffBGM ) },
		}, OptionData.OptionType.BGM),

		// 音量: BGM.
		new ContainerData(OptionListBaseContainer.Type.SELECT, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_SOUND_BGM_VOLUME},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "BGM 音量" },
			{ OptionListSelectContainer.ParamKey.SELECT_LIST, OptionData.SOUND_VOLUME_SELECT_LIST },
			{ OptionListSelectContainer.ParamKey.SELECT_INDEX, new OptionListSelectContainer.DelegeteSetSelectIndex(SetSelectIndexVolumeBGM ) },
			{ OptionListSelectContainer.ParamKey.DELEGATE_CHANGE_SELECT, new OptionListSelectContainer.DelegateOnChangeSelect(OnChangeVolumeBGM ) },
		}, OptionData.OptionType.BGM_VOLUME),

		// サウンド: SE.
		new ContainerData(OptionListBaseContainer.Type.ON_OFF, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_SOUND_SE},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "SE" },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_ON, new OptionListOnOffContainer.DelegateOnClickOn(OnSetOnSE ) },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_OFF, new OptionListOnOffContainer.DelegateOnClickOff(OnSetOffSE ) },
		}, OptionData.OptionType.SE),

		// 音量: SE.
		new ContainerData(OptionListBaseContainer.Type.SELECT, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_SOUND_SE_VOLUME},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "SE 音量" },
			{ OptionListSelectContainer.ParamKey.SELECT_LIST, OptionData.SOUND_VOLUME_SELECT_LIST },
			{ OptionListSelectContainer.ParamKey.SELECT_INDEX, new OptionListSelectContainer.DelegeteSetSelectIndex(SetSelectIndexVolumeSE ) },
			{ OptionListSelectContainer.ParamKey.DELEGATE_CHANGE_SELECT, new OptionListSelectContainer.DelegateOnChangeSelect(OnChangeVolumeSE ) },
		}, OptionData.OptionType.SE_VOLUME),

		// 振動.
		new ContainerData(OptionListBaseContainer.Type.ON_OFF, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_VIBRATION},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "振動" },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_ON, new OptionListOnOffContainer.DelegateOnClickOn(OnSetOnVibration ) },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_OFF, new OptionListOnOffContainer.DelegateOnClickOff(OnSetOffVibration ) },
		}, OptionData.OptionType.VIBRATION),

		new ContainerData(OptionListBaseContainer.Type.ON_OFF, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_CARD_OPEN},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "手札の公開" },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_ON, new OptionListOnOffContainer.DelegateOnClickOn(OnSetOnCardOpenFlg ) },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_OFF, new OptionListOnOffContainer.DelegateOnClickOff(OnSetOffCardOpenFlg ) },
		}, OptionData.OptionType.CARD_OPEN_FLG),

		new ContainerData(OptionListBaseContainer.Type.ON_OFF, new Dictionary<object, System.Object> {
			{ OptionListBaseContainer.BaseParamKey.HELP_INDEX, Constants.HelpIndex.OPTION_VIEW_STAMP},
			{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "スタンプの表示" },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_ON, new OptionListOnOffContainer.DelegateOnClickOn(OnSetOnViewStampFlg ) },
			{ OptionListOnOffContainer.ParamKey.DELEGATE_OFF, new OptionListOnOffContainer.DelegateOnClickOff(OnSetOffViewStampFlg ) },
		}, OptionData.OptionType.VIEW_STAMP_FLG),
	};

	/// <summary>
	/// セル配置：幅 高さ.
	/// </summary>
	private static readonly Vector3				CELL_SIZE = new Vector3(640, 100, 1);

	/// <summary>
	/// Static, so it survives across viewer instances and keeps the debug rows from being appended
	/// to the shared table again by later Awake calls.
	/// </summary>
	private static bool		debugAddFlg = false;	//!< デバッグメニュー追加済みフラグ.

	/// <summary>
	/// Rows created by Init, in table order; SetHitEnable walks this list, and it stays empty until
	/// Init has run.
	/// </summary>
	List<OptionListBaseContainer>	containers = new List<OptionListBaseContainer>();	//!< コンテナ.
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		// デバッグモードならそれ用メニューを追加.
		if( Debug.isDebugBuild && !debugAddFlg) {
			// Set before the appends so this block runs at most once per run, even though each new
			// viewer's Awake reaches it.
			debugAddFlg = true;

			// 初期化.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】初期化" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugInit ) },
			}));
	

			// タイトル背景.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.SELECT, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "【DEBUG】タイトル背景" },
				{ OptionListSelectContainer.ParamKey.SELECT_LIST,	new List<string>() {
						"1月",
						"2月",
						"3月",
						"4月",
						"5月",
						"6月",
						"7月",
						"8月",
						"9月",
						"10月",
						"11月",
						"12月"
					}
				},
				{ OptionListSelectContainer.ParamKey.LIST_REPEAT_FLG, true },
				{ OptionListSelectContainer.ParamKey.SELECT_INDEX, new OptionListSelectContainer.DelegeteSetSelectIndex(OnDebugSetTitleBgSelectIndex ) },
				{ OptionListSelectContainer.ParamKey.DELEGATE_CHANGE_SELECT, new OptionListSelectContainer.DelegateOnChangeSelect(OnDebugTitleBgSelect ) },
			}));
	
	
			// レビューテスト.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】レビューテスト" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugReview ) },
			}));
	
			// チケット追加.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】チケット追加" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugAddTicket ) },
			}));

			// チケット削除.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】チケット削除" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugDelTicket ) },
			}));

			// ログ送信.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】ログ送信" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugSendLog ) },
			}));

			// アイテム消費.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】Consume03" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugPurchaseConsumeLife03 ) },
			}));
			// Same pattern as the Consume03 row, with its own callback for the 15 variant.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】Consume15" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugPurchaseConsumeLife15 ) },
			}));
			// Last debug row; all debug rows land after the user rows because they are appended to
			// the end of the table.
			CONTAINER_DATA.Add( new ContainerData(OptionListBaseContainer.Type.EXEC, new Dictionary<object, System.Object> {
				{ OptionListBaseContainer.BaseParamKey.TITLE_NAME, "　【DEBUG】Consume30" },
				{ OptionListExecContainer.ParamKey.DELEGATE, new OptionListExecContainer.DelegateOnExec(OnDebugPurchaseConsumeLife30 ) },
			}));
		}
	}

	/// <summary>
	/// 配置再設定.
	/// </summary>
	private void SetReposition() {
		// Needs a UIGrid on this same GameObject; without one, grid is null and the next line
		// throws.
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		// The NGUI grid lays out the freshly added rows on its next update rather than at once.
		grid.repositionNow = true;

		// 中央に配置.
		transform.localPosition += Vector3.down * (CELL_SIZE.y / 2);
	}

	/// <summary>
	/// ON/OFF コンテナ設定.
	/// </summary>
	/// <param name="container">コンテナ.</param>
	/// <param name="onFlg">On フラグ.</param>
	private void SetContainerOnOff(OptionListOnOffContainer container, bool onFlg) {
		// Only a null container is skipped; a wrong type already fails at the caller's cast.
		if( container != null) {
			container.SetFlg(onFlg);
		}
	}

	/// <summary>
	/// 選択コンテナ設定.
	/// </summary>
	/// <param name="container">コンテナ.</param>
	/// <param name="selectIndex">選択インデックス.</param>
	private void SetContainerSelectIndex(OptionListSelectContainer container, int selectIndex) {
		// Same null guard as the on/off helper, for select rows.
		if( container != null) {
			container.SetSelectIndex(selectIndex);
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="uiScrollView">UIScrollView.</param>
	public void Init(UIScrollView uiScrollView) {
		// Each cell is 640 by 100 units, taken from CELL_SIZE, and the same size is used for each
		// row's touch area below.
		UIGrid	grid = gameObject.GetComponent<UIGrid>();
		grid.cellWidth = CELL_SIZE.x;
		grid.cellHeight = CELL_SIZE.y;
		// Runs over the shared static table, so rows appended by Awake appear here too, after the
		// regular rows.
		foreach( ContainerData tmpContainerData in CONTAINER_DATA) {
			// Builds a row of the entry's type, passing this viewer's GameObject.
			OptionListBaseContainer	container = OptionListBaseContainer.CreateObject(gameObject, tmpContainerData.type);
			// Passes only whether a help index and a title are present; for example, the user info
			// row gives true and false, and the debug rows give false and true.
			container.Init(uiScrollView
				, tmpContainerData.dicParam.ContainsKey(OptionListBaseContainer.BaseParamKey.HELP_INDEX)
				, tmpContainerData.dicParam.ContainsKey(OptionListBaseContainer.BaseParamKey.TITLE_NAME)
			);
			// The row reads its title, list and callbacks from this dictionary.
			container.SetParam(tmpContainerData.dicParam);
			// Touch area matches the grid cell, 640 by 100.
			container.SetGridHitSize(CELL_SIZE);

			// コンテナリストに追加.
			containers.Add(container);

			// OptionData.OptionType 別処理.
			switch( tmpContainerData.optionType) {
			// サウンド.
			case OptionData.OptionType.SOUND:
				// The explicit cast assumes the row built for this entry is an
				// OptionListOnOffContainer, and the stored value must unbox to bool; a mismatch in
				// either throws.
				SetContainerOnOff((OptionListOnOffContainer)container, (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.SOUND));
				break;

			// BGM.
			case OptionData.OptionType.BGM:
				// Same seeding for the BGM on/off row.
				SetContainerOnOff((OptionListOnOffContainer)container, (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.BGM));
				break;

			// BGM 音量.
			case OptionData.OptionType.BGM_VOLUME:
				// The stored value must unbox to int; it becomes the index into the volume select
				// list.
				SetContainerSelectIndex((OptionListSelectContainer)container, (int)OptionData.instance.GetOptionParam(OptionData.OptionType.BGM_VOLUME));
				break;

			// SE.
			case OptionData.OptionType.SE:
				// Seeds the SE on/off row from its stored flag.
				SetContainerOnOff((OptionListOnOffContainer)container, (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.SE));
				break;

			// SE 音量.
			case OptionData.OptionType.SE_VOLUME:
				// Same as the BGM volume case, for the SE volume row.
				SetContainerSelectIndex((OptionListSelectContainer)container, (int)OptionData.instance.GetOptionParam(OptionData.OptionType.SE_VOLUME));
				break;

			// 振動.
			case OptionData.OptionType.VIBRATION:
				// Seeds the vibration row from its stored flag.
				SetContainerOnOff((OptionListOnOffContainer)container, (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIBRATION));
				break;

			// 手札公開.
			case OptionData.OptionType.CARD_OPEN_FLG:
				// Seeds the hand-reveal row from its stored flag.
				SetContainerOnOff((OptionListOnOffContainer)container, (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.CARD_OPEN_FLG));
				break;

			// Stamp display row, seeded like the other on/off rows.
			case OptionData.OptionType.VIEW_STAMP_FLG:
				SetContainerOnOff((OptionListOnOffContainer)container, (bool)OptionData.instance.GetOptionParam(OptionData.OptionType.VIEW_STAMP_FLG));
				break;
			}
		}

		// Called once after every row exists, so a single layout pass covers all rows.
		SetReposition();
	}

	/// <summary>
	/// タッチ判定設定.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void SetHitEnable(bool enabled) {
		// Toggles touch on every row Init created; before Init it does nothing.
		foreach( OptionListBaseContainer container in containers) {
			container.SetHitEnable(enabled);
		}
	}

	/// <summary>
	/// 生成.
	/// </summary>
	/// <param name="parentObj">親オブジェクト.</param>
	/// <returns>OptionListScrollViewer.</returns>
	public static OptionListScrollViewer CreateObject(GameObject parentObj) {
		// Loaded through Resources, so the prefab must sit under a Resources folder at this path.
		string	prefabName = "Prefabs/Option/OptionListScrollViewer";
		// Instantiated with no parent yet, so its local values equal its world values at this
		// point, and its rotation is the parent's localRotation.
		GameObject obj = (GameObject)Object.Instantiate(
			Resources.Load(prefabName)
			, Vector3.zero
			, parentObj.transform.localRotation
		);

		// トランスフォーム変更保存.
		Vector3		pos = obj.transform.localPosition;
		// Saved because assigning transform.parent keeps the world pose and would otherwise
		// rewrite the local values.
		Quaternion	rot = obj.transform.localRotation;
		Vector3		scale = obj.transform.localScale;

		// 親オブジェクトの子として登録.
		obj.transform.parent = parentObj.transform;

		// トランスフォーム戻す.
		obj.transform.localPosition = pos;
		// Restores the rotation taken at creation, so the viewer's local rotation relative to its
		// new parent equals the parent's own localRotation.
		obj.transform.localRotation = rot;
		// Restores the prefab's scale relative to the new parent.
		obj.transform.localScale = scale;

		// GetComponent returns null if the prefab lacks this component.
		return obj.GetComponent<OptionListScrollViewer>();
	}

	/// <summary>
	/// ユーザーアイコン.
	/// </summary>
	public static void OnExecStartUserIcon(OptionListBaseContainer container) {
		// オプションの入力を変更.
		OptionController.SetOptionHitEnable(false);

		// ダイアログぼかし処理.
		OptionController.ShowOptionDialogFade();
	}

	/// <summary>
	/// ユーザーアイコン.
	/// </summary>
	public static void OnExecEndUserIcon(OptionListBaseContainer container) {
		// オプションの入力を変更.
		OptionController.SetOptionHitEnable(true);

		// ダイアログ非表示.
		OptionController.HideOptionDialogFade();
	}

	/// <summary>
	/// ユーザーアイコン：名前 入力完了
	/// </summary>
	public static void OnExecUserName(string newName, OptionListBaseContainer container) {
		// 現在名と同じなら何もしない.
		if( UserData.instance.userInfo.userName.Equals(newName) == true) {
			// No request is sent when the name has not changed.
			return;
		}

		// 通信前.
		ConnectObject	connector = ConnectObject.CreateObject();
		// Name change request, with the new name sent as the form field username.
		connector.Init(ConnectObject.ConnectType.CHANGE_NAME);
		connector.SetTypeFormData("username", newName);

		// The callback checks errorFlg itself, so it handles both outcomes; the empty third
		// argument is the dialog text, as in the debug calls below.
		OptionController.StartOptionConnect(connector
			,
			delegate() {
				//通信エラー時.
				if (connector.errorFlg){
					// Stays empty for force update and maintenance, so those codes pass an empty
					// message to the dialog.
					string strDialog=string.Empty ;
					switch(connector.responseCode){
					//強制アップデート
					case ConnectObject.ResponseCode.ERROR_FORCE_UPDATE:
						//何もしない
						break;
					//メンテナンス
					case ConnectObject.ResponseCode.ERROR_MAINTENANCE:
						//何もしない
						break;
					//名前にNGワードが含まれていたため差し止め.
					case ConnectObject.ResponseCode.ERROR_NAME_NG:
						// Uses NGUI color tags to show the rejected name in yellow, then switch
						// back to white for the rest of the message.
						strDialog = "[ffff00]" + newName+"[ffffff]\nにNGワードが含まれているため\n設定出来ませんでした。\n別の名前を入力してください。";
						break;
					//名前が未入力
					case ConnectObject.ResponseCode.ERROR_NAME_EMPTY:
						strDialog = "名前を入力してください。";
						break;
					//文字数オーバー
					case ConnectObject.ResponseCode.ERROR_NAME_OVER:
						strDialog = "入力した名前が文字数オーバーだったため\n設定出来ませんでした。\n別の名前を入力してください。";
						break;
					//その他エラー
					default:
						strDialog = "通信エラーが発生しました。";
						break;
					}
					//アイコンタイトル画面から離れていた場合の対策
					OptionListIconNameContainer containerTitleName = (OptionListIconNameContainer) container;	//!< アイコン名前コンテナ.
					// A null container casts to null and is skipped; any other container type
					// fails the cast above before this check.
					if (containerTitleName != null){
						//元の名前に戻す
						containerTitleName.SetName (UserData.instance.userInfo.userName);
					}

					//通信エラーダイアログ表示.
					OptionController.ShowOptionMsgDialog( strDialog);

				}else{
					// 正常に終わったらここ.
					// 名前設定.
					UserData.instance.userInfo.userName = newName;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// ヘルプ＞Web 実行.
	/// </summary>
	public static void OnExecJumpWebHelp(OptionListBaseContainer container) {
		// URLリンク.
		Application.OpenURL("http://app.game.example/help/index.html");
		// Re-enables touch on the row after opening the help page, so it can be used again.
		container.SetHitEnable(true);
	}

	/// <summary>
	/// お問い合わせ 実行.
	/// </summary>
	public static void OnExecSupport(OptionListBaseContainer container) {
		// メール起動.
		Util.MailTo( "support@game.example", "お問い合わせ（花札Online）", Constants.SUPPORT_MAIL_BODY);
		// Starts a mail with the support body text, then re-enables touch on the row.
		container.SetHitEnable(true);
	}

	/// <summary>
	/// 引き継ぎ 実行.
	/// </summary>
	public static void OnExecInherit(OptionListBaseContainer container) {
		// ダイアログ：引き継ぎ.
		OptionController.ShowOptionInheritDialog();
	}

	/// <summary>
	/// サウンド 実行.
	/// </summary>
	public static void OnSetOnSound(OptionListBaseContainer container) {
		// Stored first; SoundManager is then told to play everything, passing OTHER so the BGM
		// that is current keeps playing.
		OptionData.instance.SetOptionParam(OptionData.OptionType.SOUND, true);

		// BGM ON.
		SoundManager.instance.SetPlayFlgAll(
			true,
			SoundManager.BgmType.OTHER		// 現在のをそのまま鳴らす.
		);
	}
	/// <summary>
	/// Stores false, then turns all playback off with NONE as the BGM.
	/// </summary>
	public static void OnSetOffSound(OptionListBaseContainer container) {
		OptionData.instance.SetOptionParam(OptionData.OptionType.SOUND, false);

		// BGM OFF.
		SoundManager.instance.SetPlayFlgAll(
			false,
			SoundManager.BgmType.NONE
		);
	}

	/// <summary>
	/// サウンド＞BGM 実行.
	/// </summary>
	public static void OnSetOnBGM(OptionListBaseContainer container) {
		// Only BGM is switched here, and passing OTHER keeps the current track rather than
		// starting a new one.
		OptionData.instance.SetOptionParam(OptionData.OptionType.BGM, true);

		// BGM ON.
		SoundManager.instance.SetPlayFlgBgm(
			true,
			// BGM ON, OFF で再生しなおさないように.
			SoundManager.BgmType.OTHER		// 現在のをそのまま鳴らす.
		);
	}
	/// <summary>
	/// Stores false before stopping only the BGM.
	/// </summary>
	public static void OnSetOffBGM(OptionListBaseContainer container) {
		OptionData.instance.SetOptionParam(OptionData.OptionType.BGM, false);

		// NONE goes with false, as in the full sound off handler.
		SoundManager.instance.SetPlayFlgBgm(
			false,
			SoundManager.BgmType.NONE
		);
	}

	/// <summary>
	/// BGM 音量初期値.
	/// </summary>
	public static int SetSelectIndexVolumeBGM() {
		// Given to the row as its select index callback; returns the stored BGM volume index.
		return (int)OptionData.instance.GetOptionParam(OptionData.OptionType.BGM_VOLUME);
	}

	/// <summary>
	/// 音量コンテナ 実行.
	/// </summary>
	/// <param name="container">Container.</param>
	/// <param name="selectIndex">Select index.</param>
	public static void OnChangeVolumeBGM(OptionListBaseContainer container, int selectIndex) {
		// The index is written first because SetVolumeBGM gets no value passed in.
		OptionData.instance.SetOptionParam(OptionData.OptionType.BGM_VOLUME, selectIndex);

		// BGM 音量設定.
		SoundManager.instance.SetVolumeBGM();
	}

	/// <summary>
	/// サウンド＞SE 実行.
	/// </summary>
	public static void OnSetOnSE(OptionListBaseContainer container) {
		// Stores true, then enables SE playback.
		OptionData.instance.SetOptionParam(OptionData.OptionType.SE, true);

		// SE ON.
		SoundManager.instance.SetPlayFlgSe(true);
	}
	/// <summary>
	/// Stores false, then disables SE playback.
	/// </summary>
	public static void OnSetOffSE(OptionListBaseContainer container) {
		OptionData.instance.SetOptionParam(OptionData.OptionType.SE, false);

		// SE OFF.
		SoundManager.instance.SetPlayFlgSe(false);
	}

	/// <summary>
	/// SE 音量初期値.
	/// </summary>
	public static int SetSelectIndexVolumeSE() {
		// Select index callback for the SE volume row.
		return (int)OptionData.instance.GetOptionParam(OptionData.OptionType.SE_VOLUME);
	}

	/// <summary>
	/// 音量コンテナ 実行.
	/// </summary>
	/// <param name="container">Container.</param>
	/// <param name="selectIndex">Select index.</param>
	public static void OnChangeVolumeSE(OptionListBaseContainer container, int selectIndex) {
		// Written before SetVolumeSE, which takes no argument.
		OptionData.instance.SetOptionParam(OptionData.OptionType.SE_VOLUME, selectIndex);

		// SE 音量設定.
		SoundManager.instance.SetVolumeSE();
	}

	/// <summary>
	/// 振動＞ON 実行.
	/// </summary>
	public static void OnSetOnVibration(OptionListBaseContainer container) {
		// Stores the flag, then calls VibrationManager.Vibration.
		OptionData.instance.SetOptionParam(OptionData.OptionType.VIBRATION, true);
		VibrationManager.Vibration();
	}

	/// <summary>
	/// 振動＞OFF 実行.
	/// </summary>
	public static void OnSetOffVibration(OptionListBaseContainer container) {
		// Stores false, then calls the same Vibration method as the on handler.
		OptionData.instance.SetOptionParam(OptionData.OptionType.VIBRATION, false);
		VibrationManager.Vibration();
	}

	/// <summary>
	/// 手札の公開 実行.
	/// </summary>
	public static void OnSetOnCardOpenFlg(OptionListBaseContainer container) {
		// Only stores the flag; nothing else is told here.
		OptionData.instance.SetOptionParam(OptionData.OptionType.CARD_OPEN_FLG, true);
	}
	/// <summary>
	/// Off handler for hand reveal, storing false.
	/// </summary>
	public static void OnSetOffCardOpenFlg(OptionListBaseContainer container) {
		OptionData.instance.SetOptionParam(OptionData.OptionType.CARD_OPEN_FLG, false);
	}

	/// <summary>
	/// スタンプ＞ON 実行.
	/// </summary>
	public static void OnSetOnViewStampFlg(OptionListBaseContainer container) {
		// Only stores the flag, as with hand reveal.
		OptionData.instance.SetOptionParam(OptionData.OptionType.VIEW_STAMP_FLG, true);
	}

	/// <summary>
	/// スタンプ＞OFF 実行.
	/// </summary>
	public static void OnSetOffViewStampFlg(OptionListBaseContainer container) {
		// Stores false; no other call.
		OptionData.instance.SetOptionParam(OptionData.OptionType.VIEW_STAMP_FLG, false);
	}

	/// <summary>
	/// 【DEBUG】初期化 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugInit(OptionListBaseContainer container) {
		// Logs only in debug builds, although the rest of the method runs either way.
		if( Debug.isDebugBuild == true) {
			Debug.Log("OnDebugInit");
		}

		// 通信前.
		ConnectObject	connector = ConnectObject.CreateObject();
		// Asks the server to reset the user, identified by the stored userid.
		connector.Init(ConnectObject.ConnectType.INIT_USER);
		connector.SetTypeFormData("userid", UserData.instance.userInfo.userId);

		// The message is passed as the dialog text, and the callback carries out the local wipe.
		OptionController.StartOptionConnect(connector
			,
			delegate() {
				// Re-enables the row, then deletes every PlayerPrefs key and quits the app.
				container.SetHitEnable(true);

				// 全てのデータ(PlayerPrefsの値)を削除する.
				PlayerPrefs.DeleteAll();

				// ゲーム終了.
				Application.Quit();
			},
			"初期化しました。\nアプリを終了します。"
		);
	}

	/// <summary>
	/// 【DEBUG】レビューテスト：タイトル背景初期値.
	/// </summary>
	public static int OnDebugSetTitleBgSelectIndex() {
		// Returns the stored month index as is, as the select row's start index.
		return GlobalData.instance.titleBgMonth;
	}
	/// <summary>
	/// 【DEBUG】レビューテスト 実行.
	/// </summary>
	/// <param name="container">Container.</param>
	/// <param name="selectIndex">Select index.</param>
	public static void OnDebugTitleBgSelect(OptionListBaseContainer container, int selectIndex) {
		// Shifts the chosen index back one month with wraparound: index 3 stores 2, and index 0
		// gives (0 + 11) % 12, which stores 11.
		GlobalData.instance.titleBgMonth = (selectIndex + 12 - 1) % 12;
	}

	/// <summary>
	/// 【DEBUG】レビューテスト 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugReview(OptionListBaseContainer container) {
		// Logs only in debug builds.
		if( Debug.isDebugBuild == true) {
			Debug.Log("OnDebugReview");
		}

		// A request is made only while the server flag REVIEW is ON; otherwise a message dialog is
		// shown instead.
		if(FlagData.instance.CheckServerFlg(Constants.ServerFlgTrgID.REVIEW) == Constants.FlagState.ON) {
			// 通信前.
			ConnectObject	connector = ConnectObject.CreateObject();
			// Review write request with trgid set to 1.
			connector.Init(ConnectObject.ConnectType.WRITE_REVIEW);
			connector.SetTypeFormData("trgid", 1);

			// The message is shown as the dialog text, and the callback only re-enables the row.
			OptionController.StartOptionConnect(connector
			// 通信成功時.
				,
				delegate() {
					// Makes the row usable again once the request finishes.
					container.SetHitEnable(true);
				},
				// ダイアログ文言.
				"レビューしました"
			);
		} else {
			// ダイアログ文言.
			OptionController.ShowOptionMsgDialog("既にレビューした状態です。");

		}

	}

	/// <summary>
	/// 【DEBUG】チケット追加 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugAddTicket(OptionListBaseContainer container) {
		// Logs only in debug builds.
		if( Debug.isDebugBuild == true) {
			Debug.Log("OnDebugAddTicket");
		}

		// 通信前.
		ConnectObject	connector = ConnectObject.CreateObject();
		// Ticket add request for the stored userid, with no dialog text.
		connector.Init(ConnectObject.ConnectType.DEBUG_ADD_TICKET);
		connector.SetTypeFormData("userid", UserData.instance.userInfo.userId);

		// Callback only re-enables the row.
		OptionController.StartOptionConnect(connector
		// 通信成功時.
			,
			delegate() {
				// Same re-enable as the other request-based handlers.
				container.SetHitEnable(true);
			},
			// ダイアログ文言.
			string.Empty
		);
	}
	
	/// <summary>
	/// 【DEBUG】チケット削除 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugDelTicket(OptionListBaseContainer container) {
		// Logs only in debug builds.
		if (Debug.isDebugBuild == true) {
			Debug.Log("OnDebugDelTicket");
		}
		
		// 通信前.
		ConnectObject	connector = ConnectObject.CreateObject();
		// Ticket delete request for the stored userid.
		connector.Init(ConnectObject.ConnectType.DEBUG_DELETE_TICKET);
		connector.SetTypeFormData("userid", UserData.instance.userInfo.userId);
		
		// Empty dialog text; the callback only re-enables the row.
		OptionController.StartOptionConnect(connector
		                                    // 通信成功時.
		                                    ,
		                                    delegate() {
			// Makes the row usable again once the request finishes.
			container.SetHitEnable(true);
		},
		// ダイアログ文言.
		                                    string.Empty
		                                    );
	}

	/// <summary>
	/// 【DEBUG】ログ送信 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugSendLog(OptionListBaseContainer container) {
		// Mails the text from DebugProgressInfo.GetString as the body; the row's touch is not
		// re-enabled here.
		Util.MailTo( "debug@game.example", "【花札VS】DebugProgressInfoDialog", DebugProgressInfo.instance.GetString());
	}

	/// <summary>
	/// 【DEBUG】ライフ消費（03） 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugPurchaseConsumeLife03(OptionListBaseContainer container) {
		// Hands a fixed product id to OptionController to consume.
		OptionController.OnDebugPurchaseConsume("jp.zensatra.hfvs.life03");
	}
	
	/// <summary>
	/// 【DEBUG】ライフ消費（15） 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugPurchaseConsumeLife15(OptionListBaseContainer container) {
		// Same as the 03 row, with the id for the 15 variant.
		OptionController.OnDebugPurchaseConsume("jp.zensatra.hfvs.life15");
	}
	
	/// <summary>
	/// 【DEBUG】ライフ消費（30） 実行.
	/// </summary>
	/// <param name="container">OptionListExecContainer.</param>
	public static void OnDebugPurchaseConsumeLife30(OptionListBaseContainer container) {
		// Same as the 03 row, with the id for the 30 variant.
		OptionController.OnDebugPurchaseConsume("jp.zensatra.hfvs.life30");
	}
}
