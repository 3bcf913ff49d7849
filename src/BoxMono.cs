using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One land of the board ("land&lt;i&gt;"). A greyed-out land (disabled) takes no clicks; otherwise a
/// tap, not a drag of the board, goes to onBoxClick with the land's index.
/// </summary>
public class BoxMono : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool disabled = false;
	public int landID;
	public System.Action<int> onBoxClick;

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (disabled)
		{
			return;
		}
		if (Mathf.Abs(eventData.delta.x) <= 5 && Mathf.Abs(eventData.delta.y) <= 5 && onBoxClick != null)
		{
			onBoxClick(landID);
		}
	}
}
