using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Elnovex;

/// <summary>
/// Base of the pawn, board and dice menus. Every item is a child carrying a BoardItemMono and named
/// after its id, with the children LockImage and SelectedImage. An item with a price in the model's
/// price table stays locked: no coins can be spent on it here, so a click on it opens the coins
/// shop (coinsMenuCallback) or, for a player who is not logged in, says where coins are used.
/// </summary>
public abstract class ItemsMenuMono : MonoBehaviour
{
    public bool isAnonymousUser;
    public Action coinsMenuCallback;

    protected ModelLocator _model = ModelLocator.getInstance();
    private BoardItemMono[] items;

    protected virtual void Awake()
    {
        items = GetComponentsInChildren<BoardItemMono>(true);
        foreach (BoardItemMono item in items)
        {
            item.boardID = item.name;
            item.onBoardItemClick = onBoardItemClick;
        }
    }

    void Start()
    {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
        invalidate();
    }

    public void onBoardItemClick(string itemID)
    {
        if (getPrice(itemID) > 0)
        {
            if (coinsMenuCallback != null)
            {
                onClose(null);
                coinsMenuCallback();
            }
            else if (isAnonymousUser)
            {
                PopupManager.instance.ShowPopup(Texts.inst.get("Play online to unlock it with coins"));
            }
            return;
        }
        select(itemID);
        invalidate();
    }

    protected abstract int getPrice(string itemID);

    protected abstract void select(string itemID);

    protected abstract bool isSelected(string itemID);

    /// <summary>
    /// Ids missing from the table are free.
    /// </summary>
    protected static int priceIn(Dictionary<string, int> prices, string itemID)
    {
        int price;
        return prices.TryGetValue(itemID, out price) ? price : 0;
    }

    protected void invalidate()
    {
        foreach (BoardItemMono item in items)
        {
            item.transform.Find("LockImage").gameObject.SetActive(getPrice(item.boardID) > 0);
            item.transform.Find("SelectedImage").gameObject.SetActive(isSelected(item.boardID));
        }
    }

    protected virtual void onClose(Image img)
    {
        gameObject.SetActive(false);
    }
}
