using UnityEngine;
using UnityEngine.EventSystems;
using Oblalin.Client;
using Elnovex;
using UnityEngine.UI;

public class BoardItemMono : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public System.Action<string> onBoardItemClick;
	public string boardID {get;set;}

	void Start () {
	
	}
	
	public void OnPointerDown (PointerEventData eventData) {
	}

	public void OnPointerUp (PointerEventData eventData) {
		// Treats the release as a click only when the finger moved at most 5 pixels horizontally
		// since the press, so swiping the list does not pick a board.
		if(Mathf.Abs(eventData.position.x-eventData.pressPosition.x)<=5) {
			if(this.onBoardItemClick==null) {
				Utils.trace("[ERROR] cant find onBoardItemClick for "+boardID); return;
			}
			this.onBoardItemClick(boardID);
		}
	}
}
