using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// The wheel of fortune panel. The player whose turn it is holds the spin button: the longer the
/// hold, the stronger the spin (percents, sent with "wheel"). The server picks the field and sends
/// it to everyone (player_wheeled), and spin turns the wheel to it.
/// </summary>
public class WheelOfFortuneController : MonoBehaviour
{
	// 16 fields, as the server's WHEEL_OF_FORTUNE_INDEX_MAP; field i lies i * 22.5 degrees
	// counter-clockwise from the pointer when the wheel is at rest.
	private const float FIELD_ANGLE = 360f / 16f;
	public float spinSecs = 8f;
	private float pressTime;
	private bool pressed = false;

	void Start()
	{
		Button spinButton = transform.Find("SpinButton").GetComponent<Button>();
		Utils.addEventListener(spinButton, onSpinDown, EventTriggerType.PointerDown);
		Utils.addEventListener(spinButton, onSpinUp, EventTriggerType.PointerUp);
	}

	/// <summary>
	/// Wheel back at rest; canSpin shows the spin button (the local player is asked to spin).
	/// </summary>
	public void reset(bool canSpin)
	{
		transform.Find("Wheel").localEulerAngles = Vector3.zero;
		transform.Find("SpinButton").gameObject.SetActive(canSpin);
		pressed = false;
	}

	private void onSpinDown(Button target)
	{
		pressTime = Time.time;
		pressed = true;
	}

	/// <summary>
	/// Held 2 seconds or longer is full strength (100).
	/// </summary>
	private void onSpinUp(Button target)
	{
		if (!pressed)
		{
			return;
		}
		pressed = false;
		target.gameObject.SetActive(false);

		int percents = System.Math.Clamp((int)((Time.time - pressTime) * 50f), 1, 100);
		ModelLocator.getInstance().view.onWheelSpin(percents);
	}

	/// <summary>
	/// Turns the wheel clockwise 2 to 6 full rounds, by strength, and stops it with field index
	/// under the pointer.
	/// </summary>
	public void spin(int percents, int index)
	{
		GameObject wheel = transform.Find("Wheel").gameObject;
		transform.Find("SpinButton").gameObject.SetActive(false);
		wheel.transform.localEulerAngles = Vector3.zero;

		float rounds = 2 + percents / 25 + index * FIELD_ANGLE / 360f;
		SoundUtils.instance.playSound(SoundUtils.TRAC_WHEEL, 0f, -1);
		iTween.RotateBy(wheel, iTween.Hash("z", -rounds, "time", spinSecs, "easetype", "easeOutCubic"));
		StartCoroutine(ShowResultAfter(spinSecs));
	}

	private IEnumerator ShowResultAfter(float secs)
	{
		yield return new WaitForSeconds(secs);
		SoundUtils.instance.playSound(SoundUtils.WHEEL_RESULT, 0f, -1);

		// The server applies the field 11 seconds after the spin; the wheel is put away before.
		yield return new WaitForSeconds(2f);
		gameObject.SetActive(false);
	}
}
