/*
 * Tapjoy bridge that survives scene changes and sets itself up only on Android. Start connects,
 * registers the CallJavaCode object by name as the callback handler, and requests a featured app
 * when ads are allowed. The plugin then invokes the public methods by name. Most callbacks only
 * log. CurrencyEarned turns earned points into nuts, spends the same points, refreshes the store
 * and queues a reward pop-up. The ad callbacks set GameManager flags or show the banner.
 */
using System;
using UnityEngine;

public class CallJavaCode : MonoBehaviour 
{	
	bool hideBanner = false;
	
	void Start()
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		// Done before the plugin calls that follow.
		JavaVM.AttachCurrentThread();
		
		// set debug flag
        TapjoyPlugin.EnableLogging( true );
		
        // set callback
        TapjoyPlugin.SetCallbackHandler( "CallJavaCode" );
			
		//Connect with Tapjoy
		TapjoyPlugin.RequestTapjoyConnect(Constants.TapjoyAppID, Constants.TapjoyAppSecret);			
		TapjoyPlugin.SetEarnedPointsNotifier();
		TapjoyPlugin.SetUserDefinedColorWithIntValue (21913);
		if (Constants.CanShowAds){
			TapjoyPlugin.GetFeaturedApp();
		}
	}
	
    // use this for initialization
    void Awake()
    {	
        // avoid destroying this game object when scene changes
        DontDestroyOnLoad (gameObject);
    }
	
	public void TapPointsLoaded(string message)
	{
		Debug.Log("TapPointsLoaded: " + message);
		Debug.Log("Total TapPoints: " + TapjoyPlugin.QueryTapPoints());
	}
	
	public void TapPointsLoadedError(string message)
	{
		Debug.Log("TapPointsLoadedError: " + message);
	}
	
	public void TapPointsSpent(string message)
	{
		Debug.Log("TapPointsSpent: " + message);
		Debug.Log("Total TapPoints: " + TapjoyPlugin.QueryTapPoints());
	}
	
	public void TapPointsSpendError(string message)
	{
		Debug.Log("TapPointsSpendError: " + message);
	}
	
	public void TapPointsAwarded(string message)
	{
		Debug.Log("TapPointsAwarded: " + message);
		Debug.Log("Total TapPoints: " + TapjoyPlugin.QueryTapPoints());
	}
	
	public void TapPointsAwardError(string message)
	{
		Debug.Log("TapPointsAwardError: " + message);
	}
	
	public void CurrencyEarned(string message)
	{
		// Earned currency is credited only while a store script exists; otherwise the callback
		// does nothing.
		if( GameManager.StoreScript != null )
		{
			GameManager.FX_Achievement.Play();
			
			// The message is the earned amount as integer text; for example, "50" adds 50 nuts,
			// and spending 50 tap points below brings the Tapjoy balance back down by the same
			// amount.
			int points = int.Parse(message);
			GameManager.ItemsManager[ItemType.Nut].Add(points);
			
			System.Action doBack = delegate () 
			{
				GameManager.FX_ButtonForward.Play();
			};
			
			TapjoyPlugin.SpendTapPoints(points);
		
			GameManager.StoreScript.RefreshValues();
			
			string content = string.Format(Strings.Get(StringsKeys.TapjoyPrizeContent), points);
			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.TapjoyPrizeTitle), content,
				StringsKeys.Ok, doBack, delegate () {}));

			Debug.Log("dir_currencyEarned: " + message);
			Google.analytics.logEvent("TapJoy", "CurrencyEarned", message);
		}
	}
	
	public void FeaturedAppLoaded(string message)
	{
		GameManager.TapJoyFeaturedAdLoaded = true;
	}
	
	public void FeaturedAppError(string message)
	{
		// The error flag is set alongside clearing the loaded flag, so the two are never both true
		// after an error.
		GameManager.TapJoyFeaturedAdLoaded = false;
		GameManager.TapJoyFeaturedAdError = true;
		Debug.Log("FeaturedAppError: " + message);
	}
	
	public void DisplayAdLoaded(string message)
	{
		Debug.Log("DisplayAdLoaded: " + message);
		if (!hideBanner){
			TapjoyPlugin.ShowDisplayAd();
		}
	}
	
	public void DisplayAdError(string message)
	{
		Debug.Log("DisplayAdError: " + message);
	}
	
	public void VideoReady(string message)
	{
		Debug.Log("VideoReady: " + message);
	}
	
	public void VideoError(string message)
	{
		Debug.Log("VideoError: " + message);
	}
	
	public void VideoComplete(string message)
	{
		Debug.Log("VideoComplete: " + message);
	}
	
	public void VirtualGoodsDownloadListener(string message)
	{
		Debug.Log("VirtualGoodsDownloadListener: " + message);
	}	
}
