/*
 * Fills a player's inventory panel. invalidate sets the title to the username and rebuilds the
 * Holder list with one property item per card; the close image hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin.Model;

/// <summary>
/// The properties of one player, opened from the player's panel.
/// </summary>
public class InventoryMono : MonoBehaviour
{
	void Start()
	{
		Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
	}

	public void invalidate(CardVO[] playerProperties, PlayerVO player)
	{
		transform.Find("TitleText").GetComponent<Text>().text = player.username;

		Transform holder = transform.Find("Holder");
		// Every old item is destroyed before the new ones are added, so repeated calls do not
		// stack lists.
		for (int i = holder.childCount - 1; i >= 0; i--)
		{
			Destroy(holder.GetChild(i).gameObject);
		}
		foreach (CardVO card in playerProperties)
		{
			GameObject item = ModelLocator.getInstance().view.addPropertyItem(holder, card, true);
			// addPropertyItem shows the card's trade selection mark; it has no meaning in this
			// list, so it is hidden.
			item.transform.Find("SelectedImage").gameObject.SetActive(false);
		}
	}

	void onClose(Image img)
	{
		gameObject.SetActive(false);
	}
}
