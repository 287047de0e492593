// Stand-in for the ChartBoost Android plugin (interstitial ads): nothing is ever cached, so there is
// never an interstitial to show.
public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature)
	{
	}

	public static void cacheInterstitial()
	{
	}

	public static bool hasCachedInterstitial()
	{
		return false;
	}

	public static void showInterstitial()
	{
		UnityEngine.Engine.Print("chartboost: nothing cached");
	}
}
