using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Chat balloon on a player's panel: FadeIn shows the message for a few seconds; a newer message
/// replaces it and restarts the time.
/// </summary>
public class ChatBaloonMono : MonoBehaviour
{
	public float showSecs = 4f;
	private int shownIndex = 0;

	public void FadeIn(string message)
	{
		gameObject.SetActive(true);
		GetComponentInChildren<Text>().text = message;
		shownIndex++;
		StartCoroutine(HideAfter(shownIndex));
	}

	private IEnumerator HideAfter(int index)
	{
		yield return new WaitForSeconds(showSecs);
		if (index == shownIndex)
		{
			gameObject.SetActive(false);
		}
	}
}
