using UnityEngine;

using UnityEngine.EventSystems;
using Oblalin.Model;



/// <summary>
/// A tap toggles the card's trade-selection mark.
/// </summary>
public class PropertyMono : MonoBehaviour ,  IPointerDownHandler , IPointerUpHandler 
{
	public bool tutorialDisabled = false;
	private GameObject mark;
    public CardVO card
    {
        get;
        set;
    }
    public bool isLeft
    {
        get;
        set;
    }

    void Start()
    {
        mark = transform.gameObject.transform.Find("SelectedImage").gameObject;
        // The mark on right-side cards is mirrored by a 180-degree turn around Y.
        if(!isLeft)
            mark.transform.Rotate(0, 180, 0);
    }

	public void OnPointerDown (PointerEventData eventData)
	{
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{

		if(tutorialDisabled)
		{
			return;
		}
		// It only counts as a tap if vertical movement since the press is at most 4. Larger moves count as drags.
		// Taps work only while the trade panel is enabled and not showing an offer.
		if(System.Math.Abs(eventData.position.y - eventData.pressPosition.y) <= 4 && TradePanel.panelEnabled && !TradePanel.panelIsOffer){
			if(mark != null) {
				mark.SetActive(!mark.activeSelf);
			}
			if(card != null)
				card.tradeSelected = (mark.activeSelf);
		}

	}
}
