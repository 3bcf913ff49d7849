/*
 * Produces dice rolls for the game. Random rolls come from a System.Random seeded from a new
 * Guid's hash on each call. Scripted tutorial rolls are kept per client ID, with a cursor in
 * tutorialDiceIndexes that getNextTutorialDices advances and resetTutorial restores to the
 * defaults. Whenever a script is missing or used up, a random roll is returned instead. DicePair
 * holds up to three dice, and the third is 0 when there is no speed die.
 */
using UnityEngine;
using System.Collections.Generic;

public class RollGenerator {

	/// <summary>
	/// Scripted rolls by client ID, returned in list order. Client 9 gets four pairs, -1 gets two
	/// and -2 gets three.
	/// </summary>
	private static Dictionary<int, List<DicePair>> tutorialDices = new Dictionary<int, List<DicePair>>() {
		{ 9, new List<DicePair> { new DicePair(5, 3), new DicePair(1, 6), new DicePair(6, 3), new DicePair(5, 2)}},
		{-1, new List<DicePair> { new DicePair(6, 3), new DicePair(4, 6),}},
		{-2, new List<DicePair> { new DicePair(2, 5), new DicePair(5, 6), new DicePair(6, 3)}},
	};

	private static readonly Dictionary<int, int> DEFAULT_TUTORIAL_DICE_INDEXES = new Dictionary<int, int> {
		{ 9, 0},
		{-1, 0},
		{-2, 0}
	};

	/// <summary>
	/// This is a copy, so resetting and advancing never change the defaults.
	/// </summary>
	public static Dictionary<int, int> tutorialDiceIndexes = new Dictionary<int, int>(DEFAULT_TUTORIAL_DICE_INDEXES);

	public static DicePair rollDices(int exclude = 0, bool speedDice = false) {

		DicePair dicePair = new DicePair ();

		System.Random randomGen = new System.Random (System.Guid.NewGuid ().GetHashCode ());

		dicePair.dice1 			= randomGen.Next(1, 7);
		
		// Four values are drawn and discarded, so dice2 is the sixth value from the generator.
		randomGen.Next(1, 7);
		randomGen.Next(1, 7);
		randomGen.Next(1, 7);
		randomGen.Next(1, 7);

		dicePair.dice2 			= randomGen.Next(1, 7);

		dicePair.dice3 			= speedDice ? randomGen.Next(1, 7) : 0;


		// With a speed die, a double that shows a 2 on the speed die gets that die rerolled into
		// the range 3 to 6.
		if (dicePair.dice1 == dicePair.dice2 && dicePair.dice3 == 2) {
			dicePair.dice3 = randomGen.Next (3, 7);
		}


		int sum = dicePair.dice1 + dicePair.dice2;


		// When exclude is positive and the sum hits it, dice2 is redrawn up to 10 times until it
		// differs. If it never differs, dice2 is lowered by one, wrapping 1 to 6. Example: exclude
		// 7 with 3 and 4 turns the 4 into 3, giving a sum of 6. dice1 stays the same, so the sum
		// always ends up different from exclude.
		if (exclude > 0) {
			if (sum == exclude) {

				int originalDice = dicePair.dice2;

				for (int attempt = 0; attempt < 10; attempt++) {
					dicePair.dice2 = randomGen.Next (1, 7);
					if (originalDice != dicePair.dice2) {
						break;
					}
				}

				if (originalDice == dicePair.dice2) {
					dicePair.dice2--;
					if (dicePair.dice2 < 1) {
						dicePair.dice2 = 6;
					}
				}
			}
		}

		return dicePair;
	}

	public static void resetTutorial() {
		foreach (KeyValuePair<int, int> entry in DEFAULT_TUTORIAL_DICE_INDEXES)
		{
			// Only the default keys are rewritten. Any other keys added to the public dictionary
			// keep their values.
			tutorialDiceIndexes [entry.Key] = entry.Value;
		}
	}

	/// <summary>
	/// A scripted pair ignores exclude and has no speed die. The list element itself is returned,
	/// so changing it changes the script.
	/// </summary>
	public static DicePair getNextTutorialDices(int clientID, int exclude) {

		if (!tutorialDiceIndexes.ContainsKey (clientID)) {
			Debug.LogWarning ("No dice index for " + clientID);
			return rollDices(exclude);
		}

		int index = tutorialDiceIndexes [clientID];

		if (!tutorialDices.ContainsKey (clientID)) {
			Debug.LogWarning ("No dice for " + clientID);
			return rollDices(exclude);
		}

		List<DicePair> tutorialClientDices = tutorialDices [clientID];

		if (index >= tutorialClientDices.Count) {
			// Once client 9 has used its four pairs, its index is 4, and every later call rolls
			// randomly without a warning.
			return rollDices(exclude);
		}

		tutorialDiceIndexes [clientID]++;
		return tutorialClientDices[index];
	}
}

public class DicePair {

	public int dice1;
	public int dice2;
	public int dice3;

	public DicePair() {
	}

	public DicePair(int val1, int val2, int val3 = 0) {
		dice1 = val1;
		dice2 = val2;
		dice3 = val3;
	}
}
