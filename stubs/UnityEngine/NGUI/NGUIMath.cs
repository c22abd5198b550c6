// Stands in for the NGUI toolkit: its math helpers.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// Turns a rectangle in pixels into texture coordinates (0..1, bottom-up).
	/// </summary>
	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		if (width == 0 || height == 0) return rect;
		return new Rect(rect.xMin / width, 1f - rect.yMax / height, rect.width / width, rect.height / height);
	}

	/// <summary>
	/// Bounds of every active widget at or below child, in root's local space. Each widget covers its
	/// relativeSize from its pivot, scaled by its transform.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;

			Transform wt = w.transform;
			Vector3[] corners = {
				new Vector3(x - size.x, y - size.y, 0f),
				new Vector3(x - size.x, y + size.y, 0f),
				new Vector3(x + size.x, y + size.y, 0f),
				new Vector3(x + size.x, y - size.y, 0f),
			};
			foreach (Vector3 c in corners)
			{
				Vector3 v = root.InverseTransformPoint(wt.TransformPoint(c));
				vMin = new Vector3(Mathf.Min(vMin.x, v.x), Mathf.Min(vMin.y, v.y), Mathf.Min(vMin.z, v.z));
				vMax = new Vector3(Mathf.Max(vMax.x, v.x), Mathf.Max(vMax.y, v.y), Mathf.Max(vMax.z, v.z));
			}
		}

		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}
}
