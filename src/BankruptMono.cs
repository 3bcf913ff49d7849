/*
 * Slides this object to z = -5 with an elastic ease after a 2-second delay, then deactivates it.
 */
using UnityEngine;

class BankruptMono : MonoBehaviour {
	public void Bankrupt() {
		iTween.MoveTo(base.gameObject, iTween.Hash("oncomplete", "MoveComplete", "easetype", "easeInElastic", "position", new Vector3(base.transform.position.x, base.transform.position.y, -5f), "time", 2.2f, "delay", 2f));
	}

	public void MoveComplete() {
		base.gameObject.SetActive(false);
	}
}
