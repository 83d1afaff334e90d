/*
 * Option-list row holding a single button labelled with CommonNGUIButton.ImageIndex.JIKKOU. _Init
 * creates the button and routes its click to OnClickExecButton. OnClickExecButton passes this
 * container to the DelegateOnExec stored by _SetParam, and _SetHitEnable toggles whether the
 * button can be clicked.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * ゲーム内オプションコンテナ 実行ボタン
 * */
public class OptionListExecContainer : OptionListBaseContainer {
    /***********************************
	 * delegate
	 * **********************************/
    public delegate void DelegateOnExec(OptionListBaseContainer container);

    /***********************************
	 * enum
	 * **********************************/
    public enum ParamKey {
        DELEGATE
    }

    /***********************************
	 * member
	 * **********************************/
    // ボタン
    private CommonNGUIButton execButton;

    // action
    private DelegateOnExec onExec;

    /***********************************
	 * on click
	 * **********************************/
    private void OnClickExecButton() {
        // A click does nothing while no DELEGATE callback is stored.
        if (onExec != null) {
            onExec(this);
        }
    }

    /***********************************
	 * method
	 * **********************************/
    /*
	 * init
	 */
    protected override void _Init() {
        // execボタン
        execButton = CommonNGUIButton.CreateObject(base.gameObject);
        execButton.SetLabel(CommonNGUIButton.ImageIndex.JIKKOU);
        execButton.SetSeType(SoundManager.SeType.SELECT);
        // The button sits 150 units right of the row's centre at 60% scale.
        execButton.gameObject.transform.localPosition = Vector3.right * 150;
        execButton.gameObject.transform.localScale = Vector3.one * 0.6f;
        execButton.SetDepth(1);

        execButton.SetClickAction(() => {
            OnClickExecButton();
        });
    }


    /*
	 * set param
	 */
    protected override void _SetParam(Dictionary<System.Object, System.Object> dicParam) {
        // A dictionary without DELEGATE clears any earlier callback; a value that is not a
        // DelegateOnExec makes the cast throw InvalidCastException.
        if (dicParam.ContainsKey(OptionListExecContainer.ParamKey.DELEGATE)) {
            this.onExec = (DelegateOnExec)dicParam[OptionListExecContainer.ParamKey.DELEGATE];
        } else {
            this.onExec = null;
        }
    }

    /*
	 * set hit
	 */
    protected override void _SetHitEnable(bool enabled) {
        // execButton is null until _Init has run, so the call is skipped before then.
        if (execButton != null) {
            execButton.SetClickActionEnable(enabled);
        }
    }

    /***********************************
	 * static method
	 * **********************************/

    public static OptionListExecContainer CreateObject(GameObject parentObj) {
        string resourcePath = "Prefabs/Option/Container/OptionListExecContainer";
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

        return createObject.GetComponent<OptionListExecContainer>();
    }

}
