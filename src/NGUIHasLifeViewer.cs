/*
 * Builds a small counter that shows a heart icon and a held / max number pair, then keeps the held
 * number in step with the user's ticket count every frame. CreateObject instantiates the prefab
 * under a parent, Init then builds the four child widgets, and SetDepth chains their draw depths.
 * Update relies on Init having already created hasNumSp.
 */
using UnityEngine;

public class NGUIHasLifeViewer : MonoBehaviour
{
	// ----------------------------------------
	// serializeField
	[SerializeField]
	private UISprite bgSp;

	// ----------------------------------------
	// パラメータ定義

	// ハートアイコンの座標
	private static readonly Vector3 LIFE_OBJ_POS = new Vector3(-56f, 2f, 0f);
	// 所持数の座標
	private static readonly Vector3 HAS_NUM_SP_POS = new Vector3(15f, 2f, 0f);
	// 最大所持数の座標
	private static readonly Vector3 MAX_NUM_SP_POS = new Vector3(40f, 2f, 0f);
	// スラッシュの座標
	private static readonly Vector3 SLASH_SP_POS = new Vector3(28f, 2f, 0f);

	// ----------------------------------------
	// メンバ変数
	private CommonNGUILifeObj lifeObj;
	private CommonNGUINumberSprite hasNumSp;
	private CommonNGUINumberSprite maxNumSp;
	private CommonNGUISprite slashSp;

	// ----------------------------------------
	// MonoBehaviourメソッド

	// Update is called once per frame
	void Update ()
	{
		// SetNumber is called only when the shown value differs from UserData's ticket count, so
		// the sprite changes only on a change; e.g. shown 3 and held 4 gives SetNumber(4).
		int naviTicketNum = this.hasNumSp.number;
		int ticketNum = UserData.instance.userTicketData.hasTicketNum;
		if (naviTicketNum != ticketNum)
		{
			this.hasNumSp.SetNumber(ticketNum);
		}
	}

	// ----------------------------------------
	// publicメソッド

	// 初期化
	public void Init(int hasNum, int maxNum)
	{
		// ハートアイコン
		this.lifeObj = CommonNGUILifeObj.CreateObject(this.gameObject);
		this.lifeObj.Init(0, false);
		this.lifeObj.transform.localPosition = LIFE_OBJ_POS;
		this.lifeObj.transform.localScale = Vector3.one * 0.5f;
		// スラッシュ
		this.slashSp = CommonNGUISprite.CreateObject(this.gameObject);
		this.slashSp.Init("UI", "num_slash");
		this.slashSp.transform.localPosition = SLASH_SP_POS;
		this.slashSp.transform.localScale = Vector3.one * 0.5f;
		// 所持数
		this.hasNumSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
		// The held number has a right pivot at x 15 and the max a left pivot at x 40, with the
		// slash at x 28 between them, so both numbers stay against the slash whatever their digit
		// count.
		this.hasNumSp.Init(hasNum, UIWidget.Pivot.Right, "UI");
		this.hasNumSp.transform.localPosition = HAS_NUM_SP_POS;
		this.hasNumSp.transform.localScale = Vector3.one * 0.5f;
		// 最大所持数
		this.maxNumSp = CommonNGUINumberSprite.CreateObject(this.gameObject);
		this.maxNumSp.Init(maxNum, UIWidget.Pivot.Left, "UI");
		this.maxNumSp.transform.localPosition = MAX_NUM_SP_POS;
		this.maxNumSp.transform.localScale = Vector3.one * 0.5f;

		// 深度
		this.SetDepth();
	}

	// 深度の設定
	public int SetDepth(int depth = 0)
	{
		// Each child's SetDepth takes the running depth and returns the value passed to the next,
		// so the icon, slash, held and max numbers stack in that order; the final value is
		// returned for the caller's next widgets.
		depth = this.lifeObj.SetDepth(depth);
		depth = this.slashSp.SetDepth(depth);
		depth = this.hasNumSp.SetDepth(depth);
		depth = this.maxNumSp.SetDepth(depth);
		return depth;
	}

	// 作成
	public static NGUIHasLifeViewer CreateObject(GameObject parentObj, bool activeFlg = true)
	{
		string prefabPath = "Prefabs/Common/Life/NGUIHasLifeViewer";
		GameObject resultObj = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject, Vector3.zero, parentObj.transform.localRotation) as GameObject;
		Vector3 prefabPos = resultObj.transform.localPosition;
		Quaternion prefabRot = resultObj.transform.localRotation;
		Vector3 prefabScale = resultObj.transform.localScale;
		// Assigning transform.parent keeps world position by default, so the prefab's local
		// position, rotation and scale are saved first and written back after reparenting.
		resultObj.transform.parent = parentObj.transform;
		resultObj.transform.localPosition = prefabPos;
		resultObj.transform.localRotation = prefabRot;
		resultObj.transform.localScale = prefabScale;
		resultObj.SetActive(activeFlg);

		return resultObj.GetComponent<NGUIHasLifeViewer>();
	}
}
