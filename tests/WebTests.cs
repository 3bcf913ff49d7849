using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Oblalin.Client;
using Oblalin.Server;
using Servers;
using SimpleLongJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The game's singletons and the engine are shared by all tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What a stand-in server prints, kept line by line.</summary>
public class ServerLog : TextWriter
{
	/// <summary>
	/// Every read and write locks the list. find returns the newest line containing the part, or
	/// null when no line does.
	/// </summary>
	private List<string> lines = new List<string>();
	/// <summary>
	/// TextWriter declares Encoding abstract, so it must be supplied. Lines are recorded only
	/// through WriteLine(string).
	/// </summary>
	public override Encoding Encoding { get { return Encoding.UTF8; } }
	public override void WriteLine(string line) { lock (lines) lines.Add(line); }
	public string find(string part) { lock (lines) return lines.LastOrDefault(l => l.Contains(part)); }
}

/// <summary>
/// Before Config is first read, points the game at the stand-in web server (BGO_HOST), started here on a
/// free port for every test of this assembly.
/// </summary>
public static class StandIns
{
	public static readonly ServerLog WebLog = new ServerLog();

	[ModuleInitializer]
	internal static void start()
	{
		// Binding port 0 makes the OS pick a free port. The listener is stopped at once so the
		// WebServer can bind that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Environment.SetEnvironmentVariable("BGO_HOST", "http://127.0.0.1:" + port);
		// An existing PLAYERPREFS_FILE is kept. Otherwise a temp file named after the port is used
		// and deleted when the process exits.
		if (Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") == null)
		{
			string prefs = Path.Combine(Path.GetTempPath(), "test-playerprefs-" + port + ".json");
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => File.Delete(prefs);
		}
		// The "user" setting is the account the OnlineScene login test signs in with. Its password
		// holds a slash, a question mark and a hash.
		new WebServer(port, WebLog) { settings = { ["user"] = "Ann Lee:pa/ss?#1" } }.Start();
	}

	/// <summary>Runs frames about as often as the engine would, until done (by default at most about five seconds).</summary>
	public static bool framesUntil(Func<bool> done, int frames = 500)
	{
		// Each pass runs one frame and sleeps 10 ms, so the default 500 passes last about five
		// seconds. done is checked once more after the loop, so a condition met on the last frame
		// still counts.
		for (int i = 0; i < frames && !done(); i++)
		{
			Engine.Frame();
			Thread.Sleep(10);
		}
		return done();
	}
}

[Collection("Engine")]
public class WebTests
{
	private ModelLocator model = ModelLocator.getInstance();

	public WebTests()
	{
		// Prefs and coins are cleared so that the balances and achievements of one test do not
		// carry over into the next.
		PlayerPrefs.DeleteAll();
		model.numCoins = 0;
		// Its Awake makes it model.currentMonoScene, whose coroutines carry the web requests.
		new GameObject("Scripts").AddComponent<OblalinMonoBehaviour>();
	}

	private string request(string url, params string[] fields)
	{
		WWWClient client = new WWWClient(model.currentMonoScene, url);
		// fields come in name, value pairs. For example, "userID", "7", "reload", "0" adds two
		// fields.
		for (int i = 0; i < fields.Length; i += 2) client.AddData(fields[i], fields[i + 1]);
		// text stays null until OnDone runs, and framesUntil waits for that. The assert fails if
		// no answer comes within about five seconds.
		string text = null;
		client.OnDone = www => text = www.text;
		client.Request();
		Assert.True(StandIns.framesUntil(() => text != null));
		return text;
	}

	private int balance(int userID)
	{
		// A reload of 0 only reads the server's balance, whose reply is parsed as a bare integer.
		return int.Parse(request(Config.RELOAD_COINS_URL, "userID", userID.ToString(), "reload", "0"));
	}

	// CoinsPanel/YellowPanel as the scenes hold it, with its script started: a labelled button per product.
	private GameObject coinsPanel()
	{
		GameObject panel = new GameObject("YellowPanel");
		panel.transform.SetParent(new GameObject("CoinsPanel").transform);
		new GameObject("CloseImage").AddComponent<Image>().transform.SetParent(panel.transform);
		for (int i = 0; i < Billing.PRICES.Count; i++)
		{
			GameObject button = new GameObject("CoinsButton" + i);
			button.AddComponent<Button>().transform.SetParent(panel.transform);
			new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
		}
		panel.AddComponent<CoinsPanelMono>();
		// One frame lets CoinsPanelMono start and label the buttons before the test reads them.
		Engine.Frame();
		return panel;
	}

	[Fact]
	public void BuyingCoinsOnTheCoinsPanelCreditsThemOnlyOnceTheStorePays()
	{
		model.selfPlayerInfo.id = JSON.Parse(request(Config.GUEST_URL))["id"].AsInt;
		Button coins25 = coinsPanel().transform.Find("CoinsButton1").GetComponent<Button>();
		Assert.Equal("25", coins25.GetComponentInChildren<Text>().text);

		// The store fails by default, so this click must credit nothing, neither on the server nor
		// in model.numCoins.
		coins25.OnPointerClick(null);
		Assert.Equal(0, balance(model.selfPlayerInfo.id));
		Assert.Equal(0, model.numCoins);

		StoreStandIn.PurchasesSucceed = true;
		try
		{
			coins25.OnPointerClick(null);
			Assert.True(StandIns.framesUntil(() => model.numCoins == 25));
			Assert.Equal(25, balance(model.selfPlayerInfo.id));
		}
		finally
		{
			// PurchasesSucceed is static, so it is reset even when an assert fails, and later
			// tests again see a failing store.
			StoreStandIn.PurchasesSucceed = false;
		}
	}

	[Fact]
	public void WinningSoloGamesAgainstHardRobotsCompletesAchievementsAndPaysTheXPMilestone()
	{
		// The reply is comma-separated, and its fourth field is the new user's id.
		string[] answer = request(Config.REGISTER_FB_URL + "/id/3003/is_new_scoped_id/yep/gender/female/first_name/Eve/last_name/Doe").Split(',');
		int userID = int.Parse(answer[3]);
		PlayerPrefs.SetInt("online_player_id", userID);
		// Starting from 100 XP, the first win below brings XP to 700 and completes both
		// achievements, but pays no coins yet.
		PlayerPrefs.SetInt("xp", 100);
		Oblalin.Server.SinglePlayerServer.robotLevels = new int[] { 2, 2, 2 };
		AchievementsManager achievements = AchievementsManager.getInstance();

		achievements.gameStarted(ModelLocator.SINGLE_PLAYER, 4);
		achievements.gameOver(true, 2500);
		Assert.Equal(1, PlayerPrefs.GetInt("win_1_solo_vs_3_hard_robots"));
		Assert.Equal(1, PlayerPrefs.GetInt("win_4players_solo_in_20_min"));
		Assert.Equal(700, PlayerPrefs.GetInt("xp"));
		List<string> completed = null;
		achievements.requestAchievements(all => completed = all.Where(a => a.isCompleted()).Select(a => a.id).ToList());
		Assert.Equal(new[] { "win_1_solo_vs_3_hard_robots", "win_4players_solo_in_20_min" }, completed);
		Assert.Equal(0, balance(userID));

		// A second quick win adds no XP; the third win in a row completes win_3_solo_inarow, reaching 1000 XP
		// once: its 5 coins go to the server.
		for (int game = 2; game <= 4; game++)
		{
			achievements.gameStarted(ModelLocator.SINGLE_PLAYER, 4);
			achievements.gameOver(true, 2500);
			Assert.Equal(game == 2 ? 700 : 1000, PlayerPrefs.GetInt("xp"));
		}
		// coins_to_give drops back to 0 once the five coins have been sent, and then both the
		// model and the server show them.
		Assert.True(StandIns.framesUntil(() => PlayerPrefs.GetInt("coins_to_give", 0) == 0));
		Assert.Equal(5, model.numCoins);
		Assert.Equal(5, balance(userID));
	}

	[Fact]
	public void APassAndPlayWinAfterASoloGameCompletesNoAchievement()
	{
		Oblalin.Server.SinglePlayerServer.robotLevels = new int[] { 2, 2, 2 };
		// The later gameStarted sets the mode to pass and play, so the win that follows does not
		// count as a solo win.
		AchievementsManager.getInstance().gameStarted(ModelLocator.SINGLE_PLAYER, 4);
		AchievementsManager.getInstance().gameStarted(ModelLocator.PASS_TO_PLAYER, 4);
		AchievementsManager.getInstance().gameOver(true, 2500);
		Assert.Equal(0, PlayerPrefs.GetInt("win_1_solo_vs_3_hard_robots", 0));
	}

	[Fact]
	public void AProblemReportReachesTheServerWithItsFields()
	{
		model.selfPlayerInfo.nickname = "Reporter";
		model.roomLog = "room 7: roll_dices_request";

		model.reportProblem("dice stuck");

		Assert.True(StandIns.framesUntil(() => StandIns.WebLog.find("dice stuck") != null));
		string report = StandIns.WebLog.find("dice stuck");
		Assert.StartsWith("[web] Help/gameerr:", report);
		Assert.Contains("username=Reporter", report);
		Assert.Contains("version=" + Application.version, report);
		Assert.Contains("SERVER LOG:\n" + model.roomLog, report);
	}

	[Fact]
	public void PushRegistrationIsPostedOnceBothTheRegistrationIdAndThePlayerAreKnown()
	{
		UTNotifications.PushNotifications push = new GameObject("PushNotifications").AddComponent<UTNotifications.PushNotifications>();

		// Before init nothing is posted. The 30-frame wait only gives a post the chance to appear,
		// and its result is ignored.
		push.register(4242, false);
		StandIns.framesUntil(() => StandIns.WebLog.find("player_id=4242") != null, 30);
		Assert.Null(StandIns.WebLog.find("player_id=4242"));

		push.init();
		// After init the registration is posted and 4242 is saved as last_ut_playerid. Waiting on
		// that key ensures the log line is there.
		Assert.True(StandIns.framesUntil(() => PlayerPrefs.GetInt("last_ut_playerid", -99) == 4242));
		string registration = StandIns.WebLog.find("player_id=4242");
		Assert.StartsWith("[web] register:", registration);
		foreach (string field in new[] { "uid=", "provider=" + UTNotifications.Manager.ProviderName, "id=", "lang=" + Texts.inst.lang,
			"game_id=" + Config.GAME_ID, "is_guest=False", "client_version=" + Application.version })
			Assert.Contains(field, registration);
	}

	// OnlineScene's objects, its script on /Scripts started; the login fields hold these.
	private void onlineScene(string username, string password)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("OnlineScene");
		GameObject canvas = new GameObject("UI Canvas");
		new GameObject("WaitingCanvas").transform.SetParent(canvas.transform);
		new GameObject("PopupManager").transform.SetParent(canvas.transform);
		foreach (string name in new[] { "GuestButton", "LoginRegisterButton", "FacebookLoginButton", "BackButton", "ExitButton", "LoginButton", "RegisterButton" })
			new GameObject("Text").AddComponent<Text>().transform.SetParent(new GameObject(name).AddComponent<Button>().transform);
		foreach (string name in new[] { "UsernameErrorText", "PasswordErrorText", "UsernameText", "PasswordText", "LostPasswordText", "VersionText" })
			new GameObject(name).AddComponent<Text>();
		new GameObject("LogoImage").AddComponent<Image>();
		new GameObject("UnderlineImage").AddComponent<Image>();
		new GameObject("UsernameInput").AddComponent<InputField>().text = username;
		new GameObject("PasswordInput").AddComponent<InputField>().text = password;
		new GameObject("ButtonsCanvas").AddComponent<Canvas>();
		new GameObject("LoginCanvas");
		new GameObject("Scripts").AddComponent<OnlineScene>();
		// One frame starts OnlineScene on /Scripts, after all the objects it looks up by name
		// exist.
		Engine.Frame();
	}

	[Fact]
	public void LoggingInOnOnlineSceneWithSlashQuestionMarkAndHashInThePasswordReachesTheLobby()
	{
		onlineScene("Ann Lee", "pa/ss?#1");
		GameObject.Find("LoginButton").GetComponent<Button>().OnPointerClick(null);
		Assert.True(StandIns.framesUntil(() => Scenes.currentSceneName == "LoggedLobbyScene"));
		Assert.Equal("Ann Lee", model.selfPlayerInfo.nickname);
		Scenes.currentSceneName = "InitScene";
	}

	[Fact]
	public void AFailedGuestLoginGivesTheGuestButtonBack()
	{
		string guestURL = Config.GUEST_URL;
		// An unknown path makes the guest login fail. The button is disabled on the click and
		// enabled again once the failure comes back, and the URL is restored in finally.
		Config.GUEST_URL = Config.WEB_URL + "/Auth/unknown";
		try
		{
			onlineScene(string.Empty, string.Empty);
			Button guest = GameObject.Find("GuestButton").GetComponent<Button>();
			guest.OnPointerClick(null);
			Assert.False(guest.enabled);
			Assert.True(StandIns.framesUntil(() => guest.enabled));
		}
		finally
		{
			Config.GUEST_URL = guestURL;
			UnityEngine.SceneManagement.SceneManager.LoadScene("InitScene");
		}
	}

	[Fact]
	public void AFailedRequestGoesToOnFailAndOneOutlivingTimeoutToOnDisposed()
	{
		string outcome = null;
		WWWClient unknownUser = new WWWClient(model.currentMonoScene, Config.RELOAD_COINS_URL);
		// User 0 makes the reload fail. OnFail is set after Request and still runs, because the
		// answer is only handled in later frames.
		unknownUser.AddData("userID", "0");
		unknownUser.AddData("reload", "5");
		unknownUser.OnDone = www => outcome = "done";
		unknownUser.Request();
		unknownUser.OnFail = www => outcome = "failed";
		Assert.True(StandIns.framesUntil(() => outcome != null));
		Assert.Equal("failed", outcome);

		// The listener never reads or answers. After the 0.5 s Timeout the request ends in
		// OnDisposed, rather than OnDone or OnFail.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			outcome = null;
			WWWClient late = new WWWClient(model.currentMonoScene, "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
			late.OnDone = www => outcome = "done";
			late.Request();
			late.OnFail = www => outcome = "failed";
			late.OnDisposed = () => outcome = "disposed";
			late.Timeout = 0.5f;
			Assert.True(StandIns.framesUntil(() => outcome != null));
			Assert.Equal("disposed", outcome);
		}
		finally
		{
			silent.Stop();
		}
	}
}
