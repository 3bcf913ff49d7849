/*
 * Builds the shop buttons from Billing's price list at start and hands each tap to Billing to buy
 * that product.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The coins shop: button CoinsButton&lt;i&gt; shows the coins of Billing's product i and buys it.
/// </summary>
public class CoinsPanelMono : MonoBehaviour
{
    void Start()
    {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
        // Each index i needs a child named CoinsButton<i>, for example CoinsButton0 for the first
        // product.
        for (int i = 0; i < Billing.PRICES.Count; i++)
        {
            // product is declared inside the loop, so each listener captures its own id, not the
            // last one.
            string product = Billing.getInstance().getProductIDByIndex(i);
            Button button = transform.Find("CoinsButton" + i).GetComponent<Button>();
            button.GetComponentInChildren<Text>().text = Billing.getInstance().getNumCoinsByProduct(product).ToString();
            button.onClick.AddListener(() => Billing.getInstance().purchaseCoins(product));
        }
    }

    void onClose(Image img)
    {
        transform.parent.gameObject.SetActive(false);
    }
}
