/*
 * Checks the game's text table, scene parameters and the pawn and board menus, on the engine
 * shared by the "Engine" collection. Texts.inst and the model are singletons that keep what a test
 * leaves in them. The text test therefore ends by loading an empty English table, the scene test
 * clears pendingScene, and the menu test wipes PlayerPrefs and the model's pawn picks.
 */
using System.Collections.Generic;
using Oblalin.Client;
using Oblalin.Server;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TextsTests
{
	/// <summary>The calls of InitScene.onLangSelected("EN").</summary>
	private static void loadEnglish()
	{
		TextAsset textFile = Resources.Load<TextAsset>("Langs/EN");
		// A load with true starts the table afresh. The COMMON file is then added with false,
		// which only adds keys the language file did not already set.
		Texts.inst.Load(textFile.text, "EN", true);
		TextAsset f2 = Resources.Load<TextAsset>("Langs/COMMON");
		Texts.inst.Load(f2.text, "EN", false);
	}

	[Fact]
	public void LanguageFilesGiveEveryCardAndAchievementInEnglish()
	{
		loadEnglish();

		Assert.Equal("EN", Texts.inst.lang);
		Assert.True(Texts.inst.isEngABC);
		// get returns the key itself when it has no text (see the "No key here" check), so a
		// result that differs from the id proves the card has an English text.
		foreach (string card in SinglePlayerServer.Text.BASE_CHANCE_CARDS) Assert.NotEqual(card, Texts.inst.get(card));
		foreach (string card in SinglePlayerServer.Text.BASE_COMMUNITY_CARDS) Assert.NotEqual(card, Texts.inst.get(card));
		Assert.Equal("Build 5 hotels", Texts.inst.get("build_5_hotels"));
		// the board's lands, stations and companies, by the ids the panels name them with ("world" names)
		SinglePlayerController board = new SinglePlayerController(false, false, CommandHandler.getInstance(), 2, 1, 1500, false, false, false, false, false);
		// The controller is built only for its properties list. That is two players, one of them a
		// robot, with 1500 each.
		foreach (ServerProperty land in board.properties) Assert.NotEqual(land.id, Texts.inst.get(land.id));
	}

	[Fact]
	public void LoadKeepsFirstValueReplacesPlaceholdersAndMissingKeyShowsKey()
	{
		// "\\n" is a literal backslash-n in the text, which get turns into Environment.NewLine.
		// Both "\r\n" and "\n" end an entry, and the duplicate "same" keeps its first value.
		// Traced: "pay" with amount=50 gives "Pay 50 to [who]", a newline, then "now". [who] has
		// no value and stays as written.
		Texts.inst.Load("pay=Pay [amount] to [who]\\nnow\r\nsame=first\nsame=second", "DE", true);
		Texts.inst.Load("same=common\nother=x", "DE", false);

		Assert.Equal("Pay 50 to [who]" + System.Environment.NewLine + "now", Texts.inst.get("pay", new Dictionary<string, string> { { "amount", "50" } }));
		Assert.Equal("first", Texts.inst.get("same"));
		Assert.Equal("x", Texts.inst.get("other"));
		Assert.Equal("No key here", Texts.inst.get("No key here"));
		// Only an "EN" load sets isEngABC, so "DE" leaves it false.
		Assert.False(Texts.inst.isEngABC);

		Texts.inst.Load("x=y", "EN", true);
		// A load with true drops the whole earlier table, so "same" now falls back to its key.
		Assert.Equal("same", Texts.inst.get("same"));
		Texts.inst.Load(string.Empty, "EN", true);
	}

	[Fact]
	public void SceneParametersLastUntilTheNextLoad()
	{
		// Load records the scene in pendingScene and makes the dictionary the whole parameter set.
		// A name not in the set reads as an empty string, and setParam adds to the current set.
		Scenes.Load("MonopolyScene", new Dictionary<string, string> { { "isSinglePlayer", "true" } });
		Assert.Equal("MonopolyScene", OblalinMonoBehaviour.pendingScene);
		Assert.Equal("true", Scenes.getParam("isSinglePlayer"));
		Assert.Equal(string.Empty, Scenes.getParam("roomID"));
		Assert.False(Scenes.isParamSet("roomID"));
		Scenes.setParam("roomID", "7");
		Assert.Equal("7", Scenes.getParam("roomID"));

		// A load without parameters clears the earlier ones. A parameter set after it lasts only
		// until the next load.
		Scenes.Load("InitScene");
		Assert.False(Scenes.isParamSet("isSinglePlayer"));
		Assert.Equal(string.Empty, Scenes.getParam("isSinglePlayer"));
		Scenes.setParam("showAds", "true");
		Assert.True(Scenes.isParamSet("showAds"));

		// The trailing strings are read as name, value pairs.
		Scenes.Load("CastScene", "roomID", "12", "isWatch", "true");
		Assert.Equal("12", Scenes.getParam("roomID"));
		Assert.False(Scenes.isParamSet("showAds"));
		OblalinMonoBehaviour.pendingScene = string.Empty;
	}

	[Fact]
	public void MenuChoiceIsSavedAndLockedItemOpensCoinsShop()
	{
		PlayerPrefs.DeleteAll();
		ModelLocator model = ModelLocator.getInstance();
		model.gameType = "regular";
		model.nameType = "world";
		GameObject go = new GameObject("PawnsMenu");
		PawnsMenuMono pawns = go.AddComponent<PawnsMenuMono>();
		BoardsMenuMono boards = go.AddComponent<BoardsMenuMono>();
		go.SetActive(false);
		int shopOpened = 0;
		pawns.coinsMenuCallback = () => { shopOpened++; };
		boards.coinsMenuCallback = () => { shopOpened++; };

		// "ball" calls coinsMenuCallback instead of being chosen, so the pick stays
		// default_yellow. That is one of the three shop openings counted below.
		pawns.onBoardItemClick("default_yellow");
		pawns.onBoardItemClick("ball");
		Assert.Equal("default_yellow", PlayerPrefs.GetString("selectedPawn", string.Empty));
		Assert.Equal("default_yellow", model.selectedPawn);

		// Neither board is taken: gameType and nameType keep their values, nothing is saved, and
		// each click opens the shop once, for three in all.
		boards.onBoardItemClick("HelloweenBoard");
		boards.onBoardItemClick("europe");
		Assert.Equal("regular", model.gameType);
		Assert.Equal("world", model.nameType);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("current_name_type", string.Empty));
		Assert.Equal(3, shopOpened);

		boards.onBoardItemClick("world");
		Assert.Equal("world", PlayerPrefs.GetString("current_name_type", string.Empty));

		// Pass and play: the picks fill the seats in order, the oldest giving way past the limit.
		pawns.numSelectionsAllowed = 2;
		// With two seats, pink pushes out blue, the oldest pick. Picking green again then removes
		// it from the list.
		pawns.onBoardItemClick("blue");
		pawns.onBoardItemClick("green");
		pawns.onBoardItemClick("pink");
		Assert.Equal(new List<string> { "green", "pink" }, model.selectedPawnsPNP);
		pawns.onBoardItemClick("green");
		Assert.Equal(new List<string> { "pink" }, model.selectedPawnsPNP);

		model.selectedPawn = string.Empty;
		model.selectedPawnsPNP.Clear();
		Object.Destroy(go);
		PlayerPrefs.DeleteAll();
	}
}
