/*
 * Shows the user's icon, editable name, life count and life recovery timer on the title screen.
 * CreateObject instantiates the prefab and Init then reads UserData and GlobalData, creates the
 * four child widgets, positions them and assigns their depths. Update refreshes the shared ticket
 * recovery time every frame while the object is active. SetDepth, SetDialogDepth,
 * SetClickActionEnable, SetName and StartLifeLightUp forward to the children, so Init must run
 * before any of them.
 */
using UnityEngine;
using System.Collections;

public class TitleUserInfoViewer : MonoBehaviour
{
    /// <summary>
    /// Set in the prefab; SetDepth gives it the lowest depth so it is drawn under every child.
    /// </summary>
    [SerializeField]
    private UISprite bgSp = null;

    private NGUISetUserIcon userIcon = null;
    private NGUIUserNameInput userNameInput = null;
    private CommonNGUILifeViewer lifeViewer = null;
    private CommonNGUILifeTimeViewer lifeTimeViewer = null;

    private string userName = string.Empty;

    private static readonly Vector3 USER_ICON_POS = new Vector3(-150,0,0);
    private static readonly Vector3 USER_NAME_INPUT_POS = new Vector3(66,36,0);
    private static readonly Vector3 LIFE_VIEWER_POS = new Vector3(66,-40,0);
    private static readonly Vector3 LIFE_TIMER_VIEWER_POS = new Vector3(68,-2,0);

    /// <summary>
    /// Runs on every frame from creation onward, before Init as well, because it touches only
    /// UserData.
    /// </summary>
    void Update()
    {
        UserData.instance.userTicketData.UpdateRecoveryTime();
    }

    public void Init(UIPanel uiPanel, System.Action onIconStart, System.Action onIconFinish, int dialogDepth, System.Action<string> onInputFinish)
    {
        // Read once here; later changes reach the widget through SetName.
        userName = UserData.instance.userInfo.userName;

        // アイコン
        userIcon = NGUISetUserIcon.CreateObject(this.gameObject);
        // dialogDepth is passed at creation and applied again through SetDialogDepth at the end of
        // Init.
        userIcon.Init(uiPanel, onIconStart, onIconFinish,dialogDepth);
        userIcon.transform.localPosition = USER_ICON_POS;

        // 名前入力部
        userNameInput = NGUIUserNameInput.CreateObject(this.gameObject);
		userNameInput.Init(userName, onInputFinish);
        userNameInput.transform.localPosition = USER_NAME_INPUT_POS;

        // ライフ表示部
        int ticketNum = UserData.instance.userTicketData.hasTicketNum;
        int ticketNumMax = GlobalData.instance.serverConstantsData.ticketRecoveryMax;
        lifeViewer = CommonNGUILifeViewer.CreateObject(this.gameObject);
        lifeViewer.Init(ticketNum,ticketNumMax);
        lifeViewer.SetWidth(300,300.0f/408.0f);
        lifeViewer.transform.localPosition = LIFE_VIEWER_POS;

        // ライフ回復時間表示部
        lifeTimeViewer = CommonNGUILifeTimeViewer.CreateObject(this.gameObject);
        lifeTimeViewer.Init();
        lifeTimeViewer.transform.localPosition = LIFE_TIMER_VIEWER_POS;
        int restTime = GlobalData.instance.serverConstantsData.ticketRecoveryTime - (UserData.instance.userTicketData.serverTime - UserData.instance.userTicketData.prevRecoverTime);

        SetDepth();
        SetDialogDepth(dialogDepth);
    }

    /// <summary>
    /// Post-increment gives the background the given depth and starts the children one higher; with
    /// 0, bgSp gets 0 and lifeTimeViewer starts at 1, followed by the life, name and icon widgets
    /// in that order.
    /// </summary>
    public int SetDepth(int depth=0)
    {
        bgSp.depth = depth++;
        depth = lifeTimeViewer.SetDepth(depth);
        depth = lifeViewer.SetDepth(depth);
        depth = userNameInput.SetDepth(depth);
        depth = userIcon.SetDepth(depth);

        return depth;
    }
    /// <summary>
    /// A separate range from the widget depths; only the icon has a dialog to place.
    /// </summary>
    public int SetDialogDepth(int depth=10)
    {
        depth = userIcon.SetDialogDepth(depth);
        return depth;
    }
    /// <summary>
    /// Only the icon and name input take clicks; the life widgets are not affected.
    /// </summary>
    public void SetClickActionEnable(bool enabled)
    {
        userIcon.SetClickActionEnable(enabled);
        userNameInput.SetClickActionEnable(enabled);
    }

    public IEnumerator StartLifeLightUp()
    {
        yield return StartCoroutine(lifeViewer.StartLightUp(0.1f));
    }
    public void SetName(string setName)
    {
        userNameInput.SetName(setName);
    }

    /// <summary>
    /// Loads the prefab from Resources and keeps its own local transform after parenting; the
    /// result is null if the prefab root has no TitleUserInfoViewer.
    /// </summary>
    public static TitleUserInfoViewer CreateObject(GameObject parentObj)
    {
        string path = "Prefabs/Title/TitleUserInfoViewer";
        GameObject resultObj = (GameObject)Object.Instantiate(Resources.Load(path),Vector3.zero,parentObj.transform.localRotation);

        Vector3 objLocalPosition = resultObj.transform.localPosition;
        Quaternion objLocalRotation = resultObj.transform.localRotation;
        Vector3 objLocalScale = resultObj.transform.localScale;
        resultObj.transform.parent = parentObj.transform;
        resultObj.transform.localPosition = objLocalPosition;
        resultObj.transform.localRotation = objLocalRotation;
        resultObj.transform.localScale = objLocalScale;

        return resultObj.GetComponent<TitleUserInfoViewer>();
    }
}
