/*
 * The close image hides the panel's parent, and the coin text changes only when updateCoins is
 * called, which reads ModelLocator's numCoins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// In-game extras panel; shows the player's coins.
/// </summary>
public class ExtrasPanelMono : MonoBehaviour
{
    void Start()
    {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
    }

    public void updateCoins()
    {
        transform.Find("CoinsText").GetComponent<Text>().text = ModelLocator.getInstance().numCoins.ToString();
    }

    void onClose(Image img)
    {
        // Hides the parent container, not only this object.
        transform.parent.gameObject.SetActive(false);
    }
}
