/*
 * Shows the current win-streak count on a label as the number followed by "連勝中", or clears the
 * label when the count is not positive. chainFlg records whether a streak is currently shown.
 * CreateObject loads the viewer prefab from Resources, attaches it to a parent without disturbing
 * its local transform, and returns the component.
 */
#pragma warning disable 618
using UnityEngine;

public class GameWinningChainViewer : GameUserPlayInfoBaseViewer
{
    public bool chainFlg { get; private set; }

    /// <summary>
    /// このオブジェクトの初期化を行います
    /// </summary>
    /// <param name="playerType">プレイヤーの種類</param>
    public override void Init(GameController.PlayerType playerType)
    {
        // viewIndex is assigned before base.Init runs.
        viewIndex = 1;

        // 連勝中かどうかのフラグ
        chainFlg = false;

        base.Init(playerType);
    }

    /// <summary>
    /// 設定値をセットします
    /// </summary>
    /// <param name="num">セットする値</param>
    public void SetNumValue(int num)
    {
        // 0より大きい場合は連勝中
        chainFlg = (num > 0);
        // Any count of 0 or below counts as no streak, so -1 clears the label just as 0 does.
        if (chainFlg)
        {
            viewLabel.SetParam(CommonNGUILabel.ParamType.TEXT, num + "連勝中");
        }
        // 設定値が0の場合は値を消します
        else
        {
            ClearNumValue();
        }
    }

    /// <summary>
    /// 設定値を消去します
    /// </summary>
    public void ClearNumValue()
    {
        viewLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Empty);
    }

    public static GameWinningChainViewer CreateObject(GameObject parentObj, bool active = false)
    {
        string prefabPath = "Prefabs/Game/GameWinningChainViewer";
        // The prefab is spawned at the world origin with the parent's local rotation, and the
        // transform it ends up with is saved just below.
        GameObject gameObj = (GameObject)Object.Instantiate(Resources.Load(prefabPath), Vector3.zero, parentObj.transform.localRotation);

        Vector3 posTemp = gameObj.transform.localPosition;
        Quaternion rotTemp = gameObj.transform.localRotation;
        Vector3 scaleTemp = gameObj.transform.localScale;
        // Setting transform.parent keeps the world pose, so the saved local values are written
        // back to keep the same local position, rotation and scale under the new parent.
        gameObj.transform.parent = parentObj.transform;
        gameObj.transform.localPosition = posTemp;
        gameObj.transform.localRotation = rotTemp;
        gameObj.transform.localScale = scaleTemp;
        gameObj.SetActive(active);

        return gameObj.GetComponent<GameWinningChainViewer>();
    }

}
