/*
 * Build settings and service ids. Every id, key and URL is a neutral placeholder. The switches are on so that
 * every path of the game runs (the stand-in services answer plainly).
 */
public static class Constants
{
	public const bool CanShowAds = true;
	public const bool CanBuyNuts = true;
	public const bool CanShowRating = true;
	public const bool IsLowPerformance = false;

	public const string DisplayName = "Example Game";
	public const string Url = "https://example.com/game";
	public const string RateUrl = "market://details?id=example";
	public const string SwampUrl = "https://example.com/swamp";
	public const string SoccerUrl = "https://example.com/soccer";

	public const string ChartBoostAppID = "example-chartboost-app-id";
	public const string ChartBoostAppSignature = "example-chartboost-app-signature";
	public const string TapjoyAppID = "example-tapjoy-app-id";
	public const string TapjoyAppSecret = "example-tapjoy-app-secret";
	public const string AndroidPublickKey = "example-android-public-key";

	// Seconds a shield lasts.
	public const float ShieldTime = 5f;

	// Radius of a nut's magnet trigger: 2 units, plus half a unit for each MagnetArea point bought in the store.
	public static float MagnetRadius
	{
		get { return 2f + 0.5f * GameManager.SkillsManager[SkillType.MagnetArea].Points; }
	}

	// PlayerPrefs key of an item's count, e.g. "Item_Nut".
	public static string VirtualItemId(ItemType itemType)
	{
		return "Item_" + itemType;
	}

	// PlayerPrefs key of a skill's points, e.g. "Skill_MagnetArea".
	public static string VirtualSkillId(SkillType skillType)
	{
		return "Skill_" + skillType;
	}
}
