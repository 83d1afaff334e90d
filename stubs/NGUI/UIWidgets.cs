// Stands in for NGUI (widgets): UIRoot, UIWidget and its kinds, UIPanel, UIAtlas.
// Only what src/ uses, written from its callers. Widgets keep what is set on them; nothing is drawn.
using UnityEngine;

/// The UI root. Width and Height are the game's fixed virtual screen, 640 x 1136 (the 640-wide
/// layout on a 640x1136 screen; BootController places its button by UIRoot.Height 1136).
public class UIRoot : MonoBehaviour
{
	public static readonly int Width = 640;
	public static readonly int Height = 1136;
}

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	int mWidth = 100, mHeight = 100;
	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;
	/// When set, the BoxCollider on the same object follows the widget's size.
	public bool autoResizeBoxCollider;

	public int width { get { return mWidth; } set { mWidth = value; ResizeCollider(); } }
	public int height { get { return mHeight; } set { mHeight = value; ResizeCollider(); } }
	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	void ResizeCollider()
	{
		if (!autoResizeBoxCollider) return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null) box.size = new Vector3(mWidth, mHeight, 0f);
	}

	/// Would size the widget to its image; images are blank here, so the size stays as set.
	public void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	public Type type = Type.Simple;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = string.Empty;
	public int fontSize = 16;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
}

/// A panel without clipping: it covers the whole UI root unless a size is set.
public class UIPanel : MonoBehaviour
{
	float mWidth = -1f, mHeight = -1f;
	public float width { get { return mWidth < 0f ? UIRoot.Width : mWidth; } set { mWidth = value; } }
	public float height { get { return mHeight < 0f ? UIRoot.Height : mHeight; } set { mHeight = value; } }

	public Vector2 GetViewSize() { return new Vector2(width, height); }
}

/// A sprite atlas; the sprites themselves are not kept.
public class UIAtlas : MonoBehaviour { }
