/*
 * Sends GET or POST requests with Unity's WWW and returns the WWW at once. A coroutine on this
 * behaviour waits for the request and logs its text or error.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HTTP : MonoBehaviour
{
	void Start ()
	{
	}

	public WWW GET (string url)
	{
		WWW www = new WWW (url);
		StartCoroutine (WaitForRequest (www));
		return www;
	}

	/// <summary>
	/// Each dictionary entry becomes one form field. A null dictionary throws when the loop starts.
	/// </summary>
	public WWW POST (string url, Dictionary<string,string> post)
	{
		WWWForm form = new WWWForm ();
		foreach (KeyValuePair<string,string> post_arg in post) {
			form.AddField (post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW (url, form);
		
		StartCoroutine (WaitForRequest (www));
		return www;
	}

	private IEnumerator WaitForRequest (WWW www)
	{
		yield return www;
		
		// check for errors
		if (www.error == null) {
			Debug.Log ("WWW Ok!: " + www.text);
		} else {
			Debug.Log ("WWW Error: " + www.error);    
		}     

	}
}
