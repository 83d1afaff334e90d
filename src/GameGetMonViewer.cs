/*
 * Shows the amount a player has earned on the label of the base viewer. A factory instantiates its
 * prefab under a parent.
 */
using UnityEngine;

public class GameGetMonViewer : GameUserPlayInfoBaseViewer
{

    #region public functions

    /// <summary>
    /// viewIndex is set before base.Init, so the base sees index 0 during its setup.
    /// </summary>
    public override void Init(GameController.PlayerType playerType)
    {
        viewIndex = 0;
        base.Init(playerType);
    }

    /// <summary>
    /// For mon 12 the label reads 獲得文:12文.
    /// </summary>
    public void SetMonValue(int mon)
    {
        viewLabel.SetParam(CommonNGUILabel.ParamType.TEXT, "獲得文:" + mon + "文");
    }

    public void ClearMonValue()
    {
        viewLabel.SetParam(CommonNGUILabel.ParamType.TEXT, string.Empty);
    }

    #endregion

    #region public static functions

    /// <summary>
    /// Keeps the prefab's local transform under the new parent. Returns null if the prefab lacks
    /// this component.
    /// </summary>
    public static GameGetMonViewer CreateObject(GameObject parentObj, bool active = false)
    {
        string prefabPath = "Prefabs/Game/GameGetMonViewer";
        var resource = Resources.Load(prefabPath);
        var go = (GameObject)Instantiate(resource, Vector3.zero, parentObj.transform.localRotation);

        var pos = go.transform.localPosition;
        var rot = go.transform.localRotation;
        var scale = go.transform.localScale;

        go.transform.parent = parentObj.transform;
        go.transform.localPosition = pos;
        go.transform.localRotation = rot;
        go.transform.localScale = scale;

        go.SetActive(active);

        return go.GetComponent<GameGetMonViewer>();
    }

    #endregion
}
