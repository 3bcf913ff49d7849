using UnityEngine;

/// <summary>
/// Size helpers for RectTransform: the size changes around the pivot, through the offsets, so it
/// works whatever the anchors are.
/// </summary>
public static class RectTransformExtensions
{
	public static Vector2 GetSize(this RectTransform trans)
	{
		return trans.rect.size;
	}

	public static void SetSize(this RectTransform trans, Vector2 newSize)
	{
		Vector2 deltaSize = newSize - trans.rect.size;
		trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
		trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
	}

	public static void SetHeight(this RectTransform trans, float newHeight)
	{
		SetSize(trans, new Vector2(trans.rect.size.x, newHeight));
	}
}
