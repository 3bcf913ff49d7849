using UnityEngine;

public class Blink : MonoBehaviour{
	// Interval to toggle between on/off states
	public float interval = 0.5f;
	// How long before we stop toggling the image on/off
	public float duration;
	// How long to wait before toggling the image the first time
	public float startDelay = 0.2f;

	public bool currentState=true;
	/// <summary>
	/// Image visibility applied in Start before any blinking.
	/// </summary>
	public bool defaultState=true;
	private float timeStarted;
	private bool started;

	public AudioClip clip;

// Use this for initialization
	void Start () {
		GetComponent<UnityEngine.UI.Image>().enabled=defaultState;
	}
	
	public void reset(){
	}

	public void StartBlink() {
		if(GetComponent<UnityEngine.UI.Image>() != null) {
			// Images toggle every interval seconds after startDelay; without an Image nothing
			// starts and Update hides nothing.
			InvokeRepeating("ToggleState", startDelay, interval);
			timeStarted = Time.time;
			started = true;
		}
	}
	
	public void ToggleState() {
		GetComponent<UnityEngine.UI.Image>().enabled = !GetComponent<UnityEngine.UI.Image>().enabled;
		if(clip) {
			AudioSource.PlayClipAtPoint(clip, Vector3.zero);
		}
	}

	void Update(){
		float elapsedTime = Time.time - timeStarted;
		// Zero duration blinks forever; otherwise it stops after duration seconds and leaves the
		// image hidden.
		if(started && duration != 0 && elapsedTime >= duration) {
			GetComponent<UnityEngine.UI.Image>().enabled = false;
			CancelInvoke();
		}
	}
}
