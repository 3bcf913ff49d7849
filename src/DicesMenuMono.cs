using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dice menu. It sits on the DicesMenu child of the panel the scenes open, so closing hides that
/// panel.
/// </summary>
public class DicesMenuMono : ItemsMenuMono
{
    protected override int getPrice(string diceID)
    {
        return priceIn(_model.dicesPrices, diceID);
    }

    protected override void select(string diceID)
    {
        _model.selectedDice = diceID;
        PlayerPrefs.SetString("selectedDice", diceID);
    }

    protected override bool isSelected(string diceID)
    {
        return _model.selectedDice == diceID;
    }

    protected override void onClose(Image img)
    {
        transform.parent.gameObject.SetActive(false);
    }
}
