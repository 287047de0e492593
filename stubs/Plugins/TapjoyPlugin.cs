// Stand-in for the Tapjoy Android plugin (offer wall, featured app, display ads, tap points): the offer
// wall opens nothing and pays nothing; no ad is ever loaded (a featured app ad shows empty); the plugin
// never calls back by itself (the example can send the callbacks to the handler object by name). Tap
// points start at 0.
public static class TapjoyPlugin
{
	static int _tapPoints;

	public static string CallbackHandler { get; private set; }

	public static void EnableLogging(bool enable)
	{
	}

	public static void SetCallbackHandler(string handlerName)
	{
		CallbackHandler = handlerName;
	}

	public static void RequestTapjoyConnect(string appID, string secretKey)
	{
	}

	public static void SetEarnedPointsNotifier()
	{
	}

	public static void SetUserDefinedColorWithIntValue(int color)
	{
	}

	public static void GetFeaturedApp()
	{
	}

	public static void ShowFeaturedAppFullScreenAd()
	{
		UnityEngine.Engine.Print("tapjoy: featured app ad, none loaded");
	}

	public static void ShowDisplayAd()
	{
	}

	public static void ShowOffers()
	{
		UnityEngine.Engine.Print("tapjoy: offer wall");
	}

	public static void GetTapPoints()
	{
	}

	public static int QueryTapPoints()
	{
		return _tapPoints;
	}

	public static void SpendTapPoints(int points)
	{
		_tapPoints = System.Math.Max(0, _tapPoints - points);
	}
}
