/*
 * Drives the board's animations and mini-game panels for game events. PawnMovement is a coroutine
 * that steps a pawn one cell at a time around a 40-cell ring, yielding once per step, and can
 * lower the jail when the pawn arrives. Dice and card animations restart by clearing and then
 * reassigning an animator controller, picked by the dice value and by whether the 3D or 2D view is
 * active. Wheel and revolver inputs are sent with sendGame, and playerWheeled and playerShooted
 * play a given result on the panels. The remaining methods enable only chosen lands for tornado or
 * Olympics selection, and look up players and owned property cards.
 */
using System.Collections;
using System.Collections.Generic;
using Oblalin.Client;
using Oblalin.Model;
using System;
using ArabicSupport;
using UnityEngine;
using FireSocket.Packets;
using Oblalin.Server;
using UnityEngine.UI;
using TextAlignment = ArabicSupport.TextAlignment;

public partial class MonopolyScene : OblalinMonoBehaviour
{
	//Last packet debug info;
	private static string lastAddedPacket = string.Empty;

	public static bool isDesktopFullsScreen = false;

	public static bool seatOutPending = false;
	
	
	public static bool pendingOverride = false;
	public static int pendingWatchResult = 0;
	public static string pendingAdminMessage = string.Empty;
	public static List<Achievement> achievementsToShow = new List<Achievement>();
	
	/// <summary>
	/// Runs as a coroutine, so callers must start it with StartCoroutine. The optional delay runs
	/// before anything moves.
	/// </summary>
	public IEnumerator PawnMovement(PlayerVO player, int currentIndex, int moveToIndex, bool isBackward = false, bool isJail = false, float delaySecs = 0)
	{
		if (delaySecs > 0)
		{
			yield return new WaitForSeconds(delaySecs);
		}
		string pawnID = player.pawnID != string.Empty ? player.pawnID : player.colorID;
		// Forward distance on the 40-cell ring. For example, 38 to 2 gives 40 - 38 + 2 = 4. Equal
		// indexes give 40, a full lap. The same forward count is used even when isBackward is set.
		int numSquares = moveToIndex <= currentIndex
			? 40 - currentIndex + moveToIndex
			: moveToIndex - currentIndex;
		Debug.Log("NUM SQUARES " + numSquares);
		// Long forward moves use the faster step time and no hop. A backward move is fast only
		// when its target is cell 10.
		bool isFast = (!isBackward && numSquares > _model.SPEED_MOVE_AFTER_X) || (isBackward && moveToIndex == 10);
		float time = (!isFast) ? .22f : 0.15f;

		if (!playerPawns.ContainsKey(pawnID))
		{
			Utils.trace("[ERROR] PLAYER PAWN NOT FOUND #3 pawnID::" + pawnID);
		}
		GameObject pawn = playerPawns[pawnID];
		Vector3 offset = pawnOffsets[player.colorID];

		if (moveToIndex == 10 && isJail)
		{
			SoundUtils.instance.playSound(SoundUtils.SIRENE);
			AchievementsManager.getInstance().gotoJail();
		}

		// Snaps the pawn onto its start cell, so the first tween begins from an exact position and
		// not from wherever the pawn was left.
		pawn.transform.position = cells[currentIndex].transform.position + offset;
		int currInx = currentIndex;
        int numIters = 0;
        WaitForSeconds wait = new WaitForSeconds(time);
    	// Animate to destination
		while (currInx != moveToIndex)
		{
			if (isBackward)
			{
				// Backward wrap: from cell 0 the pawn goes to 39.
				currInx = currInx <= 0 ? 39 : currInx - 1;
			}
			else
			{
				// Forward wrap: from cell 39 the pawn goes to 0.
				currInx = (currInx + 1) % 40;
			}
			Vector3 start = pawn.transform.position;
			Vector3 end = cells[currInx].transform.position + offset;
			Vector3 mid = (start + end)/2f;
			// Slow steps lift the midpoint to make a hop. The 3D board raises it on z and the 2D
			// board on y.
			if (!isFast && is3DView)
			{
				mid.z = mid.z + 0.7f;
			}
			else if (!isFast && !is3DView)
			{
				mid.y = mid.y + 0.7f;
			}
			Vector3[] path = {start, mid, end};
			iTween.MoveTo(pawn, iTween.Hash("path", path, "delay", 0, "time", time, "easetype", iTween.EaseType.easeInOutSine));
			if (!isFast)
			{
				SoundUtils.instance.playSound(SoundUtils.MOVE);
			}
			// The wait equals the tween time, so each step starts after the previous tween has
			// finished.
			yield return wait;
            numIters++;
			// A normal move needs at most 40 steps. This cap stops the loop if currInx never
			// reaches moveToIndex.
			if (numIters > 42) {
				Debug.LogError("PAWN ANIMATION FREEZES!!! " + numIters + " currInx:" + currInx + " currentIndex:" + currentIndex + " moveToIndex:" + moveToIndex);
				break;
			}
		}

		Debug.Log("Pawn Movement Finished");
		// The jail drops only after the pawn has landed on cell 10 because of a jail move.
		if (!jailDown && moveToIndex == 10 && isJail)
		{
			playJailCellDown();
		}
	}

	/// <summary>
	/// Guarded by jailDown, so repeated calls do not replay the sound or the tween. Lowering moves
	/// the jail to local z 6.7.
	/// </summary>
	void playJailCellDown()
	{
		if (!jailDown)
		{
			SoundUtils.instance.playSound(SoundUtils.JAIL_DOWN, 0, 0.5f);
			iTween.MoveTo(jail,
				iTween.Hash("position", new Vector3(jail.transform.localPosition.x, jail.transform.localPosition.y, 6.7f),
					"time", 1f,
					"islocal", true,
					"easetype", "easeOutBounce"));
			jailDown = true;
		}
	}

	/// <summary>
	/// Raises the jail back to local z 120 and clears jailDown, so a later jail move can lower it
	/// again.
	/// </summary>
	public void playJailCellUp()
	{
		if (jailDown)
		{
			SoundUtils.instance.playSound(SoundUtils.JAIL_UP, 0, 0.5f);
			iTween.MoveTo(jail,
				iTween.Hash("position", new Vector3(jail.transform.localPosition.x, jail.transform.localPosition.y, 120f),
					"time", 0.6f,
					"islocal", true,
					"easetype", "easeInQuart"));

			jailDown = false;
		}
	}

	/// <summary>
	/// Dice values are 1 to 6 and select a controller at index value - 1. For example, a 6 uses
	/// diceControllers[5]. The third die is only required and shown when isSpeedDice is set.
	/// </summary>
	public void playDices(int dice1Val, int dice2Val, string diceID, int dice3Val = 0)
	{
        if (dice1 == null || dice2 == null || dice1Animator == null || dice2Animator == null
            || (dice3 == null && isSpeedDice))
        {
            Utils.trace("[ERROR] Some dice/controller is null");
            return;
        }

        if (dice1Val == 0 || dice2Val == 0 || (dice3Val == 0 && isSpeedDice))
        {
            Utils.trace("[ERROR] Some dice is 0. dice1Val:" + dice1Val + " dice2Val: " + dice2Val);
            return;
        }
       
		    
		dice1.SetActive(true);
		dice2.SetActive(true);

	    if (isSpeedDice)
	    {
	        dice3.SetActive(true);
	        dice3.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/SpeedDice");
	    }

	    // Dice materials are cached by diceID. If adding one throws, the key stays absent, so the
	    // dice keep their current material and the next call tries again.
	    if (!diceMaterials.ContainsKey(diceID))
	    {
	        try
	        {
	            diceMaterials.Add(diceID, Resources.Load<Material>("Materials/" + diceID));
	        }
	        catch (Exception)
	        {
	            Utils.trace("[ERROR] Unable to load dice material: " + diceID);
	        }
	    }
	    if (diceMaterials.ContainsKey(diceID))
	    {
	        dice1.GetComponent<Renderer>().material = diceMaterials[diceID];
	        dice2.GetComponent<Renderer>().material = diceMaterials[diceID];
	    }

	    // Setting the controller to null first makes the animation restart even when the same
	    // controller is assigned again.
	    dice1Animator.runtimeAnimatorController = null;
	    dice2Animator.runtimeAnimatorController = null;
	    dice3Animator.runtimeAnimatorController = null;
        dice1Animator.runtimeAnimatorController = (!is3DView) ? diceControllers2D[dice1Val-1] : diceControllers[dice1Val-1];
	    dice2Animator.runtimeAnimatorController = (!is3DView) ? diceControllers2D[dice2Val-1] : diceControllers[dice2Val-1];
	    if (isSpeedDice)
	    {
	        dice3Animator.runtimeAnimatorController = (!is3DView) ? diceControllers2D[dice3Val - 1] : diceControllers[dice3Val - 1];
	    }
    }

	public void playLuckCard(string text)
	{
	    Debug.Log("#playLuckCard");
	    // The card text is written into the child at TextCanvas/Text before the animation
	    // restarts.
	    var textObj = luckCardAnimator.transform.Find("TextCanvas/Text").GetComponent<Text>();
	    textObj.text = text;

        luckCardAnimator.runtimeAnimatorController = null;
	    luckCardAnimator.runtimeAnimatorController = (!is3DView) ? luckCardController2D : luckCardController;
	}

	public void playChestCard(string text)
	{
	    Debug.Log("#playChestCard");
        var textObj = chestCardAnimator.transform.Find("TextCanvas/Text").GetComponent<Text>();
        textObj.text = text;

        chestCardAnimator.runtimeAnimatorController = null;
        chestCardAnimator.runtimeAnimatorController = (!is3DView) ? chestCardController2D : chestCardController;
	}

	public void hideDices()
	{
		dice1.SetActive(false);
		dice2.SetActive(false);
		dice3.SetActive(false);
		dice1Animator.runtimeAnimatorController = null;
		dice2Animator.runtimeAnimatorController = null;
		dice3Animator.runtimeAnimatorController = null;
	}

	public void onWheelSpin(int percents)
	{
        this.sendGame("wheel", new WheelRequest(percents));
    }

	public void onRevolverAction(bool isShoot, string shootRisk)
	{
        this.sendGame("shoot", new ShootRequest(isShoot, shootRisk));
    }

	public void playerWheeled(int index, int percents)
	{
		wheelOfFortunePanel.SetActive(true);
		wheelOfFortuneController.spin(percents, index);
	}

    public void playerShooted(bool isAlive, string numBullets)
    {
        russianRoulettePanel.SetActive(true);
        russianRouletteController.clear();
        russianRouletteController.hideButtons(); 
        russianRouletteController.serverShoot(!isAlive, numBullets);
    }

    /// <summary>
    /// Turns land indexes into object names. For example, 5 becomes "land5". Only those lands are
    /// left enabled.
    /// </summary>
    public void selectTornadoHit(int[] lands)
    {
        // Wheel of fortune and tornado cannot overlab thus, hide trade buttons
        tradeButtons.SetActive(false);
        disableLands();
        disableAllAction();
        var lands2 = new string[lands.Length];
	    for (int i = 0; i < lands.Length; i++)
	    {
	        lands2[i] = "land" + lands[i];
	    }
        // hitEnabled and hitOnLands record that a tornado target choice is pending and which lands
        // it may pick.
        hitOnLands = lands2;
        hitEnabled = true;
        enableSomeLands(lands2);
    }

	public void selectOlympics(int[] lands)
	{
		tradeButtons.SetActive(false);
		disableLands();
		disableAllAction();
        var lands2 = new string[lands.Length];
        for (int i = 0; i < lands.Length; i++)
        {
            lands2[i] = "land" + lands[i];
        }
	    // Olympics selection uses its own array and flag, kept apart from the tornado state.
	    olympicsOnLands = lands2;
	    olympicsSelectionEnabled = true;
		enableSomeLands(lands2);
	}

	public void showWheel()
	{
		wheelOfFortunePanel.SetActive(true);
		wheelOfFortuneController.reset(true);
	}

	public void showShoot()
	{
		Utils.trace("[INFO]shoot shown");
		russianRoulettePanel.SetActive(true);
		russianRouletteController.clear();
	}

	private void debug(string text)
	{
	}

	/// <summary>
	/// Linear search that returns the first player with a matching viewID. It returns null and logs
	/// an error if none matches.
	/// </summary>
	public PlayerVO getPlayerByViewID(string viewID)
	{
		for (int i = 0; i < players.Count; i++)
		{
			PlayerVO player = players[i];
			if (player.viewID == viewID)
			{
				return player;
			}
		}
		Utils.trace("[ERROR] PLAYER NOT FOUND WITH VIEW " + viewID);
		return null;
	}

    /// <summary>
    /// Returns a new array of the cards whose ownerID equals playerID. The array is empty if the
    /// player owns none.
    /// </summary>
    public CardVO[] getPlayerProperties(int playerID)
	{
	    var cards = new List<CardVO>();
	    foreach (var card in propertyCards)
	    {
	        if (card.ownerID == playerID)
	            cards.Add(card);
	    }
		return cards.ToArray();
	}

	/// <summary>
	/// Same search as getPlayerByViewID, matching on playerID instead.
	/// </summary>
	public PlayerVO getPlayerByID(int id)
	{
		for (int i = 0; i < players.Count; i++)
		{
			PlayerVO player = players[i];
			if (player.playerID == id)
			{
				return player;
			}
		}
		Utils.trace("[ERROR] PLAYER NOT FOUND " + id);
		return null;
	}

    /// <summary>
    /// Both an empty name type and "world" give an empty string. Any other value is returned
    /// unchanged.
    /// </summary>
    public string getNameType()
    {
		if (_model.nameType == string.Empty || _model.nameType == "world")
			return string.Empty;
        return _model.nameType;
    }
}
