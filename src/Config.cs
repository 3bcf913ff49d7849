/// <summary>
/// Holds client settings as static fields that are all computed once, when the class is first used.
/// HOST_URL comes from an environment variable. BGO_HOST, WEB_URL and NOTIFICATION_SERVER are built
/// from it, or from a default host when it is unset. The endpoint addresses are then concatenated
/// from WEB_URL. Static initializers run in textual order, so WEB_URL and OS must stay declared
/// above the fields that use them. Assigning WEB_URL or OS at runtime does not change addresses
/// that were already built.
/// </summary>
public class Config{
	// Environment variable BGO_HOST, e.g. "http://127.0.0.1:8080", replaces the host and scheme of every address.
	static string HOST_URL = System.Environment.GetEnvironmentVariable("BGO_HOST");
	/// <summary>
	/// The variable must hold an absolute URI, or the Uri constructor throws during type
	/// initialization. Only the host part is kept, so for a value with a port, BGO_HOST has no port
	/// while WEB_URL keeps it.
	/// </summary>
	public static string BGO_HOST = HOST_URL == null ? "playhub.example" : new System.Uri(HOST_URL).Host;
	/// <summary>
	/// When the variable is set, its text is used exactly as given, with its own scheme and port.
	/// Otherwise the address is https on the default host.
	/// </summary>
	public static string WEB_URL = HOST_URL ?? "https://" + BGO_HOST;
	/// <summary>
	/// With the variable unset, this is http on BGO_HOST with port 8080. With it set, it is the
	/// same string as WEB_URL, with no 8080 added.
	/// </summary>
	public static string NOTIFICATION_SERVER = HOST_URL ?? "http://" + BGO_HOST + ":8080";

	/// <summary>
	/// Read only by the REGISTER_* initializers. With "android", their final segment reads
	/// "android_monopoli".
	/// </summary>
	public static string OS = "android";
	public static bool ENABLE_IAP = true;
	public static bool ALWAYS_SHOW_ADS = true;
	public static string ANDROID_STORE = "google";
	public static string PRESELECTED_LANG = string.Empty;
	public static string GAME_ID = "monopoli";
	public static int FOR_SALE_PANEL_TIMEOUT = 10;
	public static int ROLL_TIMEOUT=10;
	public static int AUCTION_TIMEOUT_SECONDS = 10;
	public static string RELOAD_COINS_URL = WEB_URL + "/Users/mobilecoins";
	/// <summary>
	/// Ends with '/', so it works as a prefix that takes one more path segment. The same holds for
	/// the rules, rankings, profile, upload and promo addresses.
	/// </summary>
	public static string STATS_URL = WEB_URL + "/Users/user/mobile/true/nickname/";
	public static string TERMS_URL = WEB_URL + "/Help/terms";
	public static string RULES_URL = WEB_URL + "/Help/mobilemonopolihelp/v2/true/lang/";
	public static string SUGGEST_URL = WEB_URL + "/Help/gameerr";
	public static string TOP100_URL = WEB_URL + "/Games/top100/game/monopoli";
	public static string RANKINGS_URL = WEB_URL + "/Games/topperiod/game/monopoli/period/";
	public static string PROFILE_URL= WEB_URL + "/Users/user/userID/";
	/// <summary>
	/// Fixed at startup from OS and WEB_URL. Changing either later leaves this string as it was.
	/// </summary>
	public static string REGISTER_URL= WEB_URL + "/Auth/registermobile/aff/"+OS+"_monopoli";
	public static string REGISTER_FB_URL= WEB_URL + "/Auth/registermobilefacebook/aff/"+OS+"_monopoli";
	public static string REGISTER_STEAM_URL=WEB_URL + "/Auth/registersteam/aff/"+OS+"_monopoli";
	public static string LOGIN_URL= WEB_URL + "/Auth/loginmobile";
	public static string GET_STEAM_FRIENDS_URL= WEB_URL + "/Auth/steamfriendsonrento";
	public static string FORGOT_URL= WEB_URL + "/Auth/mobileforgot";
	public static string AVATARS_URL = WEB_URL + "/avatars/";
	public static string UPLOAD_AVATAR_URL = WEB_URL + "/Users/upload-picture/userID/";
	public static string PASSWORD_URL= WEB_URL + "/Auth/changepassmobile";
	public static string GUEST_URL= WEB_URL + "/Auth/guestmobilelogin";
	public static string CHANGE_NICK_URL= WEB_URL + "/Users/changemobileusername";
	public static string PROMO_COINS_URL= WEB_URL + "/Users/promocoins/playerID/";
	public static int RECONNECT_TIME = 8000;
	public static string TEXTS_URL = WEB_URL + "/Games/translations";
	public static string INFO_EDIT_URL = WEB_URL + "/Users/mobileedit";
	public static string REPORT_BUG_URL = WEB_URL + "/Help";
	public static string ERROR_URL = WEB_URL + "/Help/reporterror";


	public static int GAME_PORT = 16100;
	public static string SECURITY_HASH_STRING = "<SECURITY_HASH_STRING>";
	public static int ELAPSE_SECONDS_THRESHOLD = 10;
	public static int TURN_SOUND_THRESHOLD = 180;
	public static int CHAT_MESSAGE_MAX = 200;
	public static int CHAT_BALOON_HIDE_TIMEOUT_MS = 3500;

	public static int AD_WIDTH = 640;	
	public static int AD_HEIGHT = 100;
	public static int THUMB_WIDTH = 64;	
	public static int THUMB_HEIGHT = 64;
	public static int AVATAR_WIDTH = 256;	
	public static int AVATAR_HEIGHT = 256;
	public static int SEEK_ROOM_TIMEOUT_MS = 30000;
	public static string YOUTUBE_GAMEPLAY = "https://youtu.be/_Sir7iz_Yss";
	public static int CHAT_LIMIT_MESSAGES = 50;
	public static int CHAT_MSG_MAX_LENGTH = 200;

	public static int ANNOUNCES_HIDE_SECS = 12;

	public static string FACEBOOK_APP_ID="<FACEBOOK_APP_ID>";
	public static string FACEBOOK_DESKTOP_LOGIN_URL = WEB_URL+"/Facebook/loginregisterdesktopapp";
	public static string FACEBOOK_DESKTOP_GET_TOKEN_URL=WEB_URL+"/Facebook/desktopappgettoken";
	/// <summary>
	/// Copies the WEB_URL value at initialization time, not a live reference to it.
	/// </summary>
	public static string FACEBOOK_APP_ORIGIN = Config.WEB_URL;
	public static string[] FACEBOOK_PERMISSIONS = new string[] { "email", "public_profile", "user_friends" };

	public static string AD_ID="<AD_ID>";
	public static string AD_ID_IOS = "<AD_ID_IOS>";
	public static string AD_VIDEO_ID_ANDROID = "<AD_VIDEO_ID_ANDROID>";
	public static string AD_VIDEO_ID_IOS="<AD_VIDEO_ID_IOS>";
	public static string ADINCUBE_KEY="<ADINCUBE_KEY>";
	public static string ADINCUBE_IOS_KEY="<ADINCUBE_IOS_KEY>";
	public static string ADMOB_UNIT_ID="<ADMOB_UNIT_ID>";

	public static string GOOGLE_LICENSE_KEY="<GOOGLE_LICENSE_KEY>";

	public static string FLURRY_ANDROID_API_KEY = "<FLURRY_ANDROID_API_KEY>";
	public static string FLURRY_IOS_API_KEY="<FLURRY_IOS_API_KEY>";

	/// <summary>
	/// These links use store-specific URI schemes opened by the device. The _WEB variants below are
	/// https pages for use where those schemes are not handled.
	/// </summary>
	public static string GOOGLE_PLAY_URL="market://details?id=air.bg.lan.Monopoli";
	public static string APPLE_STORE_URL="http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=1231737310&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8";
	public static string AMAZON_STORE_URL="amzn://apps/android?asin=B00QQMHAP4";
	public static string SAMSUNG_STORE_URL="samsungapps://ProductDetail/air.bg.lan.Monopoli";
	public static string WINDOWS_STORE_URL="ms-windows-store://pdp/?ProductId=9nblggh4x4gn";
	public static string APPLE_OSX_STORE_URL="http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=1132217230&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8";
	public static string STEAM_STORE_URL="http://store.steampowered.com/app/663390/Oblalin_Fortune__Multiplayer_Board_Game/";

	public static string GOOGLE_PLAY_URL_WEB="https://play.google.com/store/apps/details?id=air.bg.lan.Monopoli";
	public static string APPLE_STORE_URL_WEB="https://itunes.apple.com/us/app/oblalin-fortune-dice-board-game/id1231737310?ls=1&mt=8";
	public static string WINDOWS_STORE_URL_WEB="https://www.microsoft.com/store/apps/9nblggh4x4gn";
}
