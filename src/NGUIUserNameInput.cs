/*
 * Wraps a name entry field built from a prefab. Awake takes the UIInput on the same object, and
 * Init sets the starting text and registers a submit handler. Each submit plays the select sound
 * and hands the entered text to the caller's action.
 */
using System;
using UnityEngine;
public class NGUIUserNameInput : MonoBehaviour {

    [SerializeField] private UISprite bgSp;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UISprite nameSp;

	private UIInput uiInput = null;
	private Action<string> onInputFinish = null;

	private void Awake(){
		this.uiInput = this.gameObject.GetComponent<UIInput>();
	}

	/// <summary>
	/// Logs only in debug builds; without a callback it does nothing else, not even the sound.
	/// </summary>
	private void OnInputFinish(){
		if (Debug.isDebugBuild == true) {
			Debug.Log("OnInputFinish text:" + uiInput.value);
		}
		if (this.onInputFinish != null) {
			SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);
			this.onInputFinish(uiInput.value);
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(string startName,Action<string> onInputFinish = null)
	{
		this.onInputFinish = onInputFinish;

		uiInput.value = startName;
		// The handler is added to onSubmit, so it runs when the field is submitted rather than on
		// every edit.
		EventDelegate.Add(this.uiInput.onSubmit,OnInputFinish);
		SetDepth();
	}

	/// <summary>
	/// Background, label and sprite take three consecutive depths; the next free one is returned.
	/// </summary>
	public int SetDepth(int depth = 0){
		this.bgSp.depth = depth++;
		this.nameLabel.depth = depth++;
		this.nameSp.depth = depth++;

		return depth;
	}

	public void SetClickActionEnable(bool enable){
		this.gameObject.GetComponent<Collider>().enabled = enable;
	}

	public void SetName(string setName){
		this.uiInput.value = setName;
	}

    /// <summary>
    /// NGUIUserNameInputのオブジェクトを生成する
    /// </summary>
    /// <returns>The object.</returns>
    /// <param name="parentObj">Parent object.</param>
    public static NGUIUserNameInput CreateObject(GameObject parentObj)
    {
        string path = "Prefabs/Common/NGUIUserNameInput";
        // Instantiates the prefab, then reparents it while keeping the prefab's own local
        // transform.
        GameObject resourceObj = Instantiate(Resources.Load(path), Vector3.zero, parentObj.transform.localRotation) as GameObject;
        var script = resourceObj.GetComponent<NGUIUserNameInput>();
        //---------------------
        //<--transform保持-->
        //---------------------
        Vector3 pos = resourceObj.transform.localPosition;
        Quaternion rotate = resourceObj.transform.localRotation;
        Vector3 scale = resourceObj.transform.localScale;

        //---------------------
        //<--親ヒエラルキーに設置-->
        //---------------------
        resourceObj.transform.parent = parentObj.transform;
        resourceObj.transform.localPosition = pos;
        resourceObj.transform.localRotation = rotate;
        resourceObj.transform.localScale = scale;

        return script;
    }
}
