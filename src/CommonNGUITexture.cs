/*
 * Wraps one NGUI texture widget: Init sets the texture at native size and a depth, the setters
 * adjust size, alpha and color, and Fade tweens the alpha. CreateObject instantiates the prefab
 * under a parent and, unlike the sprite factories, leaves its active state as the prefab has it.
 */
using UnityEngine;

public class CommonNGUITexture : MonoBehaviour
{
    [SerializeField]
    UITexture uiTex = null;

    public void Init(Texture2D tex, int depth)
    {
        SetTex(tex);
        SetDepth(depth);
    }

    /// <summary>
    /// Returns the next free depth, one above the one used.
    /// </summary>
    public int SetDepth(int depth = 0)
    {
        uiTex.depth = depth++;
        return depth;
    }

    public void SetTex(Texture2D tex)
    {
        // Resizes the widget to the texture, so SetSize has to be called afterwards to override
        // it.
        uiTex.mainTexture = tex;
        uiTex.MakePixelPerfect();
    }

    public void SetSize(int width, int height)
    {
        uiTex.width = width;
        uiTex.height = height;
    }

    public void SetAlpha(float alpha)
    {
        uiTex.alpha = alpha;
    }

    public void SetColor(Color color)
    {
        uiTex.color = color;
    }

    /// <summary>
    /// Fades from the current alpha to alpha.
    /// </summary>
    public void Fade(float alpha, float time = 0.3f)
    {
        MyTween tween = MyTween.Add(uiTex.gameObject, time, 0, MyTween.Loop.ONCE);
        tween.FadeUIWidget(alpha);
    }

    public static CommonNGUITexture CreateObject(GameObject parentObj)
    {   
        string resourcePath = "Prefabs/Common/CommonNGUITexture";
        GameObject commonTexObject = (GameObject)Instantiate(Resources.Load(resourcePath), Vector3.zero, parentObj.transform.localRotation);

        Vector3 pos = commonTexObject.transform.localPosition;
        Quaternion rot = commonTexObject.transform.localRotation;
        Vector3 scale = commonTexObject.transform.localScale;

        commonTexObject.transform.parent = parentObj.transform;

        commonTexObject.transform.localPosition = pos;
        commonTexObject.transform.localRotation = rot;
        commonTexObject.transform.localScale = scale;

        return commonTexObject.GetComponent<CommonNGUITexture>();
    }
}
