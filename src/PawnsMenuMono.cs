/// <summary>
/// Pawn menu. With numSelectionsAllowed above 1 (pass and play) the picked pawns go to the seats in
/// the order picked; a click on a picked pawn takes it back, and a pick beyond the limit drops the
/// oldest one.
/// </summary>
public class PawnsMenuMono : ItemsMenuMono
{
    public int numSelectionsAllowed = 1;

    protected override int getPrice(string pawnID)
    {
        return priceIn(_model.pawnsPrices, pawnID);
    }

    protected override void select(string pawnID)
    {
        if (numSelectionsAllowed > 1)
        {
            if (_model.selectedPawnsPNP.Remove(pawnID))
            {
                return;
            }
            if (_model.selectedPawnsPNP.Count >= numSelectionsAllowed)
            {
                _model.selectedPawnsPNP.RemoveAt(0);
            }
            _model.selectedPawnsPNP.Add(pawnID);
            return;
        }
        _model.selectedPawn = pawnID;
        UnityEngine.PlayerPrefs.SetString("selectedPawn", pawnID);
    }

    protected override bool isSelected(string pawnID)
    {
        return numSelectionsAllowed > 1 ? _model.selectedPawnsPNP.Contains(pawnID) : _model.selectedPawn == pawnID;
    }
}
