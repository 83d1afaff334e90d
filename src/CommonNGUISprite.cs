/*
 * Wraps one NGUI sprite, keeping the last atlas given so that a sprite cleared by an empty name
 * can be shown again by name alone. CreateObject instantiates it under a parent; Init sets the
 * image and depth, and Fade and the setters adjust it later.
 */
using UnityEngine;

public class CommonNGUISprite : MonoBehaviour
{
    [SerializeField]
    UISprite sp = null;

    /// <summary>
    /// Last atlas passed to SetImage, reused when the sprite's atlas was cleared.
    /// </summary>
    UIAtlas atlas = null;

    public int width
    {
        // 0 when no sprite is assigned.
        get { return sp != null ? sp.width : 0; }
    }

    public int height
    {
        get { return sp != null ? sp.height : 0; }
    }

    public void Init(string atlasName, string spName)
    {
        UIAtlas atlas = HanafudaUtil.LoadResourceAtlas(atlasName);
        Init(atlas, spName);
    }

    public void Init(UIAtlas atlas, string spName)
    {
        SetImage(atlas, spName);

        SetDepth();
    }

    /// <summary>
    /// An empty name clears the atlas so nothing is drawn; otherwise the cached atlas is restored
    /// if needed, and the name is set and sized to native pixels only when an atlas is present.
    /// </summary>
    public void SetImage(string spName)
    {
        if (string.IsNullOrEmpty(spName))
        {
            sp.atlas = null;
        }
        else
        {
            if (sp.atlas == null)
                sp.atlas = atlas;

            if (sp.atlas != null)
            {
                sp.spriteName = spName;
                sp.MakePixelPerfect();
            }
        }
    }

    public void SetImage(UIAtlas atlas, string spName)
    {
        this.atlas = atlas;

        sp.atlas = atlas;

        SetImage(spName);
    }

    public void SetImageSize(int width, int height)
    {
        sp.width = width;
        sp.height = height;
    }

    public void SetSpriteType(UISprite.Type spType)
    {
        sp.type = spType;
    }

    /// <summary>
    /// Returns the next free depth, one above the one used.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        sp.depth = depth++;
        return depth;
    }

    public void SetPivot(UIWidget.Pivot pivot)
    {
        sp.pivot = pivot;
        // Resets local position so the new pivot places the sprite at the object's origin.
        sp.transform.localPosition = Vector3.zero;
    }

    public bool isSetAtlas()
    {
        return sp.atlas != null;
    }

    public string GetSpName()
    {
        return sp.spriteName;
    }

    public void SetColor(Color color)
    {
        sp.color = color;
    }

    public Color GetColor()
    {
        return sp.color;
    }

    /// <summary>
    /// Fades from the current alpha.
    /// </summary>
    public void Fade(float endAlpha, float time)
    {
        Fade(sp.alpha, endAlpha, time);
    }

    public void Fade(float startAlpha, float endAlpha, float time)
    {
        MyTween tween = MyTween.Add(sp.gameObject, time, 0, MyTween.Loop.ONCE);
        tween.FadeUIWidget(startAlpha, endAlpha);
    }


    /// <summary>
    /// Local transform is saved and restored because changing the parent keeps the world transform.
    /// </summary>
    public static CommonNGUISprite CreateObject(GameObject parentObj, bool activeFlg = false)
    {   
        string resourcePath = "Prefabs/Common/CommonNGUISprite";
        GameObject commonDialogObject = (GameObject)Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = commonDialogObject.transform.localPosition;
        Quaternion rot = commonDialogObject.transform.localRotation;
        Vector3 scale = commonDialogObject.transform.localScale;

        commonDialogObject.transform.parent = parentObj.transform;

        commonDialogObject.transform.localPosition = pos;
        commonDialogObject.transform.localRotation = rot;
        commonDialogObject.transform.localScale = scale;

        commonDialogObject.SetActive(activeFlg);

        return commonDialogObject.GetComponent<CommonNGUISprite>();
    }
}
