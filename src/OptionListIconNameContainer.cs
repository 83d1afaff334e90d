/*
 * Option-list row for changing the player's icon and name. _Init makes the row draggable within
 * the scroll view and gives it a BoxCollider. Then, only when OptionController.GetOptionUIPanel
 * returns a panel, it creates an NGUISetUserIcon and an NGUIUserNameInput prefilled with
 * UserData's current user name. Icon start and end events and name input flow through the private
 * On* methods to three optional delegates set by _SetParam, each receiving this container. Without
 * a panel, userIcon and userName stay null: _SetHitEnable skips them, and SetName needs them to
 * have been created.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * ゲーム内オプションコンテナ アイコンと名前
 * */
public class OptionListIconNameContainer : OptionListBaseContainer {
    /***********************************
	 * delegate
	 * **********************************/
    public delegate void DelegateOnStartIcon(OptionListBaseContainer container);

    public delegate void DelegateOnEndIcon(OptionListBaseContainer container);

    public delegate void DelegateOnNameInput(string newName, OptionListBaseContainer container);

    /***********************************
	 * enum
	 * **********************************/
    public enum ParamKey {
        DELEGATE_ON_START_ICON,
        DELEGATE_ON_END_ICON,
        DELEGATE_ON_NAME_INPUT
    }
	
    /***********************************
	 * member
	 * **********************************/
    // delegate
    private DelegateOnStartIcon onStartIcon;

    private DelegateOnEndIcon onEndIcon;

    private DelegateOnNameInput onName;

    // オブジェクト
    private NGUISetUserIcon userIcon;

    private NGUIUserNameInput userName;

    /***********************************
	 * on 
	 * **********************************/
    /*
     * アイコン変更開始
     */
    private void OnExecStartIcon() {
        if (onStartIcon != null) {
            onStartIcon(this);
        }
    }

    /*
     * アイコン変更終了
     */
    private void OnExecEndIcon() {
        if (onEndIcon != null) {
            onEndIcon(this);
        }
    }

    /*
     * ユーザー名変更実行
     */
    private void OnExecNameInput(string newName) {
        if (onName != null) {
            onName(newName, this);
        }
    }

	/***********************************
	 * method
	 * **********************************/
    /*
	 * init
	 */
	public override void Init(UIScrollView uiScrollView, bool helpCreateFlg = true, bool titleCreateFlg = true) {
		// Forwards all arguments unchanged to the base class; both creation flags default to true.
		base.Init(uiScrollView, helpCreateFlg, titleCreateFlg);
	}

    /*
     * init
     */
    protected override void _Init() {
        // An existing UIDragScrollView on the prefab is reused; one is added only when absent.
        uiDragScrollView = base.gameObject.GetComponent<UIDragScrollView>();
        if (uiDragScrollView == null) {
            uiDragScrollView = base.gameObject.AddComponent<UIDragScrollView>();
        }
		uiDragScrollView.scrollView = uiScrollView;
      	
		// ドラッグのためにコライダー追加
		BoxCollider boxCol = base.gameObject.GetComponent<BoxCollider>();
		if (boxCol == null) {
			boxCol = base.gameObject.AddComponent<BoxCollider>();
     	}

        // Depth counter: the background takes 0 when present, so the icon starts at 1, or at 0
        // without a background.
        int baseDepth = 0;

		if (bgSp != null) {
			this.bgSp.height = HEIGHT;
			this.bgSp.depth = baseDepth++;
		}

        // Everything below depends on the panel; with no panel the row keeps only its background
        // and collider.
        UIPanel panel = OptionController.GetOptionUIPanel();
        if (panel != null) {
            userIcon = NGUISetUserIcon.CreateObject(base.gameObject);
            // The icon receives the panel plus two callbacks that report the start and end of an
            // icon change through this row.
            userIcon.Init(panel, () => {
                this.OnExecStartIcon();
            }, () => {
                this.OnExecEndIcon();
            });
            userIcon.gameObject.transform.localPosition = new Vector3(-130, 6, 0);
            userIcon.gameObject.transform.localScale = Vector3.one * 0.65f;
            // The counter advances past the depths the icon used, as returned by its SetDepth.
            baseDepth = userIcon.SetDepth(baseDepth);
            // The icon dialog is set to depth ICON_DIALOG_DEPTH so it draws over the option list rows.
            userIcon.SetDialogDepth(OptionController.ICON_DIALOG_DEPTH);

            userName = NGUIUserNameInput.CreateObject(base.gameObject);
            // The name field starts from the user name in UserData, and each submitted name goes
            // to OnExecNameInput.
            userName.Init(UserData.instance.userInfo.userName, (string newName) => {
                OnExecNameInput(newName);
            });
            userName.gameObject.transform.localPosition = Vector3.right * 80;
            userName.gameObject.transform.localScale = Vector3.one * 1.0f;
        }
    }

    /*
	 * set param
	 */
    protected override void _SetParam(Dictionary<System.Object, System.Object> dicParam) {
        // Each of the three keys is read on its own; a missing key clears that delegate, and a
        // value of the wrong type makes the cast throw InvalidCastException.
        if (dicParam.ContainsKey(OptionListIconNameContainer.ParamKey.DELEGATE_ON_START_ICON)) {
            this.onStartIcon = (DelegateOnStartIcon)dicParam[OptionListIconNameContainer.ParamKey.DELEGATE_ON_START_ICON];
        } else {
            this.onStartIcon = null;
        }

        if (dicParam.ContainsKey(OptionListIconNameContainer.ParamKey.DELEGATE_ON_END_ICON)) {
            this.onEndIcon = (DelegateOnEndIcon)dicParam[OptionListIconNameContainer.ParamKey.DELEGATE_ON_END_ICON];
        } else {
            this.onEndIcon = null;
        }

        if (dicParam.ContainsKey(OptionListIconNameContainer.ParamKey.DELEGATE_ON_NAME_INPUT)) {
            this.onName = (DelegateOnNameInput)dicParam[OptionListIconNameContainer.ParamKey.DELEGATE_ON_NAME_INPUT];
        } else {
            this.onName = null;
        }
    }


    /*
	 * set hit
	 */
    protected override void _SetHitEnable(bool enabled) {
        // Both children can be null when no option panel existed during _Init.
        if (userIcon != null) {
            userIcon.SetClickActionEnable(enabled);
        }
        if (userName != null) {
            userName.SetClickActionEnable(enabled);
        }
    }

    /*
	 * ユーザー名設定
	 */
    public void SetName(string setName) {
        // userName is not null-checked here, so this needs _Init to have created the name input.
        userName.SetName(setName);
    }

	/***********************************
	 * static method
	 * **********************************/

    public static OptionListIconNameContainer CreateObject(GameObject parentObj) {
        string resourcePath = "Prefabs/Option/Container/OptionListIconNameContainer";
        // Local position, rotation and scale are saved before parenting and restored after, as in
        // the other CreateObject methods.
        GameObject createObject = Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation) as GameObject;

        Vector3 setPos = createObject.transform.localPosition;
        Quaternion setRotate = createObject.transform.localRotation;
        Vector3 setScale = createObject.transform.localScale;

        createObject.transform.parent = parentObj.transform;
        createObject.transform.localPosition = setPos;
        createObject.transform.localRotation = setRotate;
        createObject.transform.localScale = setScale;

        return createObject.GetComponent<OptionListIconNameContainer>();
    }
}
