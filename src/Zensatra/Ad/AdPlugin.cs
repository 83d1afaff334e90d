/*
 * Abstract contract for a banner provider that callers drive: configure it with SetParameter, then
 * create a banner at a Position, show or hide it, reload it, and destroy it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensatra.Ad
{
public abstract class AdPlugin : MonoBehaviour {

	public enum Position
	{
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	public abstract void SetParameter(List<object> parameter);
	public abstract void CreateBanner(Position position);
	public abstract void DestroyBanner();
	public abstract void SetVisible(bool visible);
	public abstract void Reload();
}
}
