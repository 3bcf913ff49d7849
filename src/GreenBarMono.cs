using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Time bar: start(secs) fills the image from empty to full in secs; clear() stops it empty.
/// </summary>
public class GreenBarMono : MonoBehaviour
{
	private float duration;
	private float startTime;
	private bool running = false;

	public void start(float secs)
	{
		duration = secs;
		startTime = Time.time;
		running = true;
		GetComponent<Image>().fillAmount = 0f;
	}

	public void clear()
	{
		running = false;
		GetComponent<Image>().fillAmount = 0f;
	}

	void Update()
	{
		if (!running)
		{
			return;
		}
		float part = (Time.time - startTime) / duration;
		GetComponent<Image>().fillAmount = System.Math.Min(part, 1f);
		if (part >= 1f)
		{
			running = false;
		}
	}
}
