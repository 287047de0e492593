// Stand-in for the ChartBoost Android plugin (interstitial ads): cacheInterstitial keeps one blank
// interstitial; showInterstitial prints that it is shown and uses it up.
public static class ChartBoostAndroid
{
	static bool _cached;

	public static void init(string appId, string appSignature)
	{
	}

	public static void cacheInterstitial()
	{
		_cached = true;
	}

	public static bool hasCachedInterstitial()
	{
		return _cached;
	}

	public static void showInterstitial()
	{
		UnityEngine.Engine.Print(_cached ? "chartboost: interstitial shown" : "chartboost: nothing cached");
		_cached = false;
	}
}
