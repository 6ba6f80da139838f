using System;

/// <summary>
/// Build settings of the game, for its Android build (Google Play). Every address lies under the
/// game server, whose root comes from the GAME_SERVER_URL setting.
/// </summary>
public class App
{
	/// <summary>Root of the game server, always ending in "/".</summary>
	public static string SERVER_PATH
	{
		get {
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url)) {
				url = "http://127.0.0.1:8080/";
			}
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	/// <summary>Event banners: TOP_EVENT_PATH + MEvent.EventImage.</summary>
	public static string TOP_EVENT_PATH { get { return SERVER_PATH + "event/"; } }

	/// <summary>Support page, opened from the account-frozen dialog.</summary>
	public static string CUSTOMER_SUPPORT_URL { get { return SERVER_PATH + "support/"; } }

	/// <summary>The app's download page, opened when a newer version is required.</summary>
	public static string WEB_PAGE { get { return SERVER_PATH + "app/"; } }

	/// <summary>Sent as app_key with every request.</summary>
	public static readonly string Key = "privatemodel";

	/// <summary>Sent as _pf with every request: "g" for the Google (Android) build.</summary>
	public static readonly string Platform = "g";

	/// <summary>Sent as _ver with every request.</summary>
	public static readonly string VERSION = "1.0.0";

	/// <summary>A release build: no request logging, analytics on.</summary>
	public static readonly bool IS_STAGING = false;

	/// <summary>The bundled master database is copied again when the saved version is lower.</summary>
	public static readonly int DB_VERSION = 1;

	/// <summary>Key of the master database.</summary>
	public static readonly string KaPtermga = "privatemodel-md";

	/// <summary>The app's code at the ad-tracking service.</summary>
	public static readonly string AACode = "privatemodel";

	/// <summary>Bit of this build in a master row's os column.</summary>
	private const int OS_ANDROID = 2;

	/// <summary>
	/// Whether a master row is for this build: os 0 is every platform, otherwise a set of bits
	/// (1 iOS, 2 Android).
	/// </summary>
	public static bool IsPlatformEnable(int os)
	{
		return os == 0 || (os & OS_ANDROID) != 0;
	}
}
