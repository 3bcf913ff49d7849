using System.Collections;
using UnityEngine;

/// <summary>
/// One web request, run as a coroutine of the MonoBehaviour given: a form POST when AddData was
/// called, a GET otherwise. OnDone gets the answer, OnFail a failed request, OnDisposed is called
/// instead when the request outlives Timeout seconds (0 waits without limit). Handlers and Timeout
/// may be set after Request(), since they are first read a frame later.
/// </summary>
public class WWWClient
{
	public delegate void FinishedDelegate(WWW www);
	public delegate void DisposedDelegate();

	public FinishedDelegate OnDone;
	public FinishedDelegate OnFail;
	public DisposedDelegate OnDisposed;
	public float Timeout;

	private MonoBehaviour owner;
	private string url;
	private WWWForm form;

	public WWWClient(MonoBehaviour owner, string url)
	{
		this.owner = owner;
		this.url = url;
	}

	public void AddData(string key, string value)
	{
		if (form == null) form = new WWWForm();
		form.AddField(key, value);
	}

	public void Request()
	{
		owner.StartCoroutine(Run());
	}

	private IEnumerator Run()
	{
		WWW www = (form == null) ? new WWW(url) : new WWW(url, form);
		float started = Time.time;
		do
		{
			yield return null;
			if (!www.isDone && Timeout > 0 && Time.time - started > Timeout)
			{
				www.Dispose();
				if (OnDisposed != null) OnDisposed();
				yield break;
			}
		} while (!www.isDone);

		if (www.error != null)
		{
			if (OnFail != null) OnFail(www);
		}
		else if (OnDone != null)
		{
			OnDone(www);
		}
	}
}
