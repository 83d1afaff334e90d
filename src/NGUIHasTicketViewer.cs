/*
 * Shows the user's ticket count as a right-aligned label over a prefab background and name sprite.
 * Init reads the count once from UserData, so the text does not refresh on its own later;
 * CreateObject instantiates and parents the prefab first.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIHasTicketViewer : MonoBehaviour
{
	// ----------------------------------------
	// パラメータ定義
	// 所持数表示フォーマット
	private const string paramFormat = "{0}枚";

	// 文言のパラメータ定義
	private static readonly Dictionary<CommonNGUILabel.ParamType, object> LABEL_PARAM = new Dictionary<CommonNGUILabel.ParamType, object> {
		{CommonNGUILabel.ParamType.PIVOT, UIWidget.Pivot.Right},
		{CommonNGUILabel.ParamType.POS, new Vector3(63f, 0f, 0f)},
		{CommonNGUILabel.ParamType.COLOR, Color.white},
		{CommonNGUILabel.ParamType.SIZE, 24},
		{CommonNGUILabel.ParamType.WIDTH, 54},
		{CommonNGUILabel.ParamType.HEIGHT, 30},
	};

	// ----------------------------------------
	// serializeField
	// 背景スプライト
	[SerializeField]
	private UISprite bgSp;

	// 表示名のスプライト
	[SerializeField]
	private UISprite nameSp;

	// ----------------------------------------
	// メンバ変数
	// 所持数表示ラベル
	private CommonNGUILabel label;

	// ----------------------------------------
	// publicメソッド
	// 初期化
	public void Init()
	{
		// 所持数の取得
		int hasNum = UserData.instance.userTicketData.hasTicketNum;

		// 所持数表示ラベル
		this.label = CommonNGUILabel.CreateObject(this.gameObject);
		this.label.SetParam(LABEL_PARAM);
		// LABEL_PARAM is applied before the text, which is set separately because it depends on
		// the count; e.g. 5 tickets gives "5枚".
		this.label.SetParam(CommonNGUILabel.ParamType.TEXT, string.Format(paramFormat, hasNum));

		// 深度
		this.SetDepth();
	}

	// 深度の設定
	public int SetDepth(int depth = 0)
	{
		// Post-increment gives each widget the current value and then advances it: from 0, bg gets
		// 0, name 1 and label 2, and 3 is returned for the next caller.
		this.bgSp.depth = depth++;
		this.nameSp.depth = depth++;
		this.label.SetParam(CommonNGUILabel.ParamType.DEPTH, depth++);
		return depth;
	}

	// 作成
	public static NGUIHasTicketViewer CreateObject(GameObject parentObj, bool activeFlg = true)
	{
		string prefabPath = "Prefabs/Common/NGUIHasTicketViewer";
		GameObject resultObj = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject, Vector3.zero, parentObj.transform.localRotation) as GameObject;
		Vector3 prefabPos = resultObj.transform.localPosition;
		Quaternion prefabRot = resultObj.transform.localRotation;
		Vector3 prefabScale = resultObj.transform.localScale;
		// Saved local values are restored after reparenting because assigning transform.parent
		// keeps world position.
		resultObj.transform.parent = parentObj.transform;
		resultObj.transform.localPosition = prefabPos;
		resultObj.transform.localRotation = prefabRot;
		resultObj.transform.localScale = prefabScale;
		resultObj.SetActive(activeFlg);

		return resultObj.GetComponent<NGUIHasTicketViewer>();
	}
}
