// Stand-in for the Unity engine's uGUI (UnityEngine.UI) and event system (UnityEngine.EventSystems), as the ad banner view uses them.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		protected virtual void OnEnable() { current = this; }
		protected virtual void OnDisable() { if (current == this) current = null; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : EventSystems.UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => gameObject.AddComponent<RectTransform>();
		public virtual void SetNativeSize() { }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public override void SetNativeSize()
		{
			var t = sprite?.texture;
			// Uses the whole texture's size, whereas Unity uses the sprite's own rect, which can
			// be smaller within an atlas.
			if (t != null) rectTransform.sizeDelta = new Vector2(t.width, t.height);
		}
	}

	public class Selectable : EventSystems.UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable { }
}
