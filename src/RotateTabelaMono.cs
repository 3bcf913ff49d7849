/*
 * Turns this object about its Y axis over one second with iTween, to 166 degrees in hide and 24 in
 * show, and keeps its X and Z angles. setAlpha sets the same alpha on the first Image and the
 * first Text found on this object or its children.
 */
using UnityEngine;
using UnityEngine.UI;

class RotateTabelaMono : MonoBehaviour
{
	public RotateTabelaMono()
	{
	}

	public void hide() 
	{
		iTween.RotateTo(gameObject, iTween.Hash("rotation",  new Vector3(transform.rotation.eulerAngles.x, 166, transform.rotation.eulerAngles.z), "time", 1.0f));
	}

	public void show()
	{
		iTween.RotateTo(gameObject, iTween.Hash("rotation",  new Vector3(transform.rotation.eulerAngles.x, 24, transform.rotation.eulerAngles.z), "time", 1.0f));
	}

	public void ShowComplete()
	{
	}

	public void HideComplete()
	{
		Debug.Log ("Hide complete");
	}

	public void setAlpha(float newAlpha)
	{
		Image img = GetComponentInChildren<Image> ();
		img.color = new Color (img.color.r, img.color.g, img.color.b, newAlpha);
		
		Text t = GetComponentInChildren<Text> ();
		t.color = new Color (t.color.r, t.color.g, t.color.b, newAlpha);
	}
}
