/// <summary>
/// Board menu: its items are boards (ids of ModelLocator.boardPrices) and city-name sets (ids of
/// ModelLocator.namePrices). The board is kept for this run only; the name set is remembered.
/// </summary>
public class BoardsMenuMono : ItemsMenuMono
{
    public void show()
    {
        invalidate();
    }

    protected override int getPrice(string itemID)
    {
        return _model.boardPrices.ContainsKey(itemID) ? priceIn(_model.boardPrices, itemID) : priceIn(_model.namePrices, itemID);
    }

    protected override void select(string itemID)
    {
        if (_model.boardPrices.ContainsKey(itemID))
        {
            _model.gameType = itemID;
            return;
        }
        _model.nameType = itemID;
        UnityEngine.PlayerPrefs.SetString("current_name_type", itemID);
    }

    protected override bool isSelected(string itemID)
    {
        return itemID == _model.gameType || itemID == _model.nameType;
    }
}
