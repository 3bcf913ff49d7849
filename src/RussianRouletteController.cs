using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// The Russian roulette panel. The player whose turn it is loads chambers of the cylinder (tap a
/// chamber) and shoots or passes ("shoot" with the chambers as "1"/"0", e.g. "110000"); the server
/// draws the shot and shows it to everyone (player_shooted), which serverShoot plays.
/// </summary>
public class RussianRouletteController : MonoBehaviour
{
	// The server pays ROULETTE_WIN_AMOUNTS for 1 to 5 bullets, so one chamber always stays empty.
	private const int NUM_CHAMBERS = 6;
	private bool[] loaded = new bool[NUM_CHAMBERS];
	private bool canLoad = false;

	void Start()
	{
		for (int i = 0; i < NUM_CHAMBERS; i++)
		{
			int chamber = i;
			Utils.addEventListener(transform.Find("Cylinder/Chamber" + (i + 1)).GetComponent<Image>(), (img) => { onChamberClick(chamber); }, EventTriggerType.PointerClick);
		}
		transform.Find("ShootButton").GetComponent<Button>().onClick.AddListener(() => { onAction(true); });
		transform.Find("SkipButton").GetComponent<Button>().onClick.AddListener(() => { onAction(false); });
	}

	/// <summary>
	/// Empty cylinder and the buttons to load, shoot or pass.
	/// </summary>
	public void clear()
	{
		loaded = new bool[NUM_CHAMBERS];
		canLoad = true;
		showBullets();
		transform.Find("Cylinder").localEulerAngles = Vector3.zero;
		transform.Find("ResultText").GetComponent<Text>().text = string.Empty;
		transform.Find("ShootButton").gameObject.SetActive(true);
		transform.Find("SkipButton").gameObject.SetActive(true);
		transform.Find("ShootButton").GetComponent<Button>().interactable = false;
	}

	public void hideButtons()
	{
		canLoad = false;
		transform.Find("ShootButton").gameObject.SetActive(false);
		transform.Find("SkipButton").gameObject.SetActive(false);
	}

	private void onChamberClick(int chamber)
	{
		if (!canLoad)
		{
			return;
		}
		loaded[chamber] = !loaded[chamber];
		if (numLoaded() == NUM_CHAMBERS)
		{
			loaded[chamber] = false;
		}
		showBullets();
		// Shooting needs at least one bullet.
		transform.Find("ShootButton").GetComponent<Button>().interactable = numLoaded() > 0;
	}

	private void onAction(bool isShoot)
	{
		hideButtons();

		string bullets = string.Empty;
		foreach (bool chamber in loaded)
		{
			bullets += chamber ? "1" : "0";
		}
		ModelLocator.getInstance().view.onRevolverAction(isShoot, bullets);

		// Passing ends the turn with no shot to show.
		if (!isShoot)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the loaded chambers, spins the cylinder and fires: isDead means the shot hit.
	/// </summary>
	public void serverShoot(bool isDead, string numBullets)
	{
		for (int i = 0; i < NUM_CHAMBERS; i++)
		{
			loaded[i] = i < numBullets.Length && numBullets[i] == '1';
		}
		showBullets();

		SoundUtils.instance.playSound(SoundUtils.SHOT_IN, 0f, -1);
		iTween.RotateBy(transform.Find("Cylinder").gameObject, iTween.Hash("z", 2, "time", 2f, "easetype", "easeOutCubic"));
		StartCoroutine(ShowShot(isDead));
	}

	private IEnumerator ShowShot(bool isDead)
	{
		yield return new WaitForSeconds(2f);
		SoundUtils.instance.playSound(isDead ? SoundUtils.SHOOT_FIRE : SoundUtils.SHOOT_LUCK, 0f, -1);
		transform.Find("ResultText").GetComponent<Text>().text = isDead ? Texts.inst.get("BANG!") : Texts.inst.get("YOU WIN!");

		// The server settles the shot 7 seconds after it; the panel is put away before.
		yield return new WaitForSeconds(4f);
		gameObject.SetActive(false);
	}

	private int numLoaded()
	{
		int num = 0;
		foreach (bool chamber in loaded)
		{
			if (chamber) num++;
		}
		return num;
	}

	private void showBullets()
	{
		for (int i = 0; i < NUM_CHAMBERS; i++)
		{
			transform.Find("Cylinder/Chamber" + (i + 1) + "/Bullet").gameObject.SetActive(loaded[i]);
		}
	}
}
