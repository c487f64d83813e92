// Stand-in of NGUI: NGUIMath.CalculateRelativeWidgetBounds.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds, in the local space of <paramref name="trans"/>, of the active widgets under it (itself included).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in widgets)
		{
			if (!w.enabled) continue;
			Vector2 offset = w.pivotOffset;
			float x0 = -offset.x * w.width, y0 = -offset.y * w.height;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 p = new Vector3(i < 2 ? x0 : x0 + w.width, (i & 1) == 0 ? y0 : y0 + w.height, 0f);
				for (Transform t = w.transform; t != trans && t != null; t = t.parent)
				{
					p = t.localRotation * Vector3.Scale(t.localScale, p) + t.localPosition;
				}
				if (!any) { min = max = p; any = true; }
				else
				{
					min = new Vector3(System.MathF.Min(min.x, p.x), System.MathF.Min(min.y, p.y), System.MathF.Min(min.z, p.z));
					max = new Vector3(System.MathF.Max(max.x, p.x), System.MathF.Max(max.y, p.y), System.MathF.Max(max.z, p.z));
				}
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
