/*
 * Once FadeIn starts it, Update raises the label every frame and moves the text alpha through
 * fade-in, hold and fade-out, then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short-lived label (the money particles): FadeIn shows it, it drifts up and fades out, then
/// destroys itself.
/// </summary>
public class FadeMono : MonoBehaviour
{
	public float fadeSecs = 0.3f;
	public float showSecs = 1.5f;
	public float riseSpeed = 30f;
	private float startTime;
	private bool fading = false;

	public void FadeIn()
	{
		startTime = Time.time;
		fading = true;
		setAlpha(0f);
	}

	void Update()
	{
		if (!fading)
		{
			return;
		}
		float elapsed = Time.time - startTime;
		// riseSpeed is in local units per second, scaled by the frame time.
		transform.localPosition += new Vector3(0f, riseSpeed * Time.deltaTime, 0f);

		// With the defaults, alpha rises from 0 to 1 over 0.3 s, holds until 1.8 s, falls to 0 by
		// 2.1 s, and then the object is destroyed.
		if (elapsed < fadeSecs)
		{
			setAlpha(elapsed / fadeSecs);
		}
		else if (elapsed < fadeSecs + showSecs)
		{
			setAlpha(1f);
		}
		else if (elapsed < showSecs + 2 * fadeSecs)
		{
			setAlpha(1f - (elapsed - fadeSecs - showSecs) / fadeSecs);
		}
		else
		{
			fading = false;
			Destroy(gameObject);
		}
	}

	private void setAlpha(float alpha)
	{
		Text text = GetComponentInChildren<Text>();
		text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
	}
}
