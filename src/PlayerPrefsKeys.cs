/*
 * PlayerPrefs keys (always used through ToString()), so the names are saved data: do not rename them.
 */
public enum PlayerPrefsKeys
{
	IsMute,
	GoTo,
	LastPlayedDate,
	ConsecutiveDays,
	DoneRating,
	IsLikingGaldaTro,
	BoughtNuts,
	CanOfferMagnet,
	WorldUnlocked,
	BestAgility,
	BestNuts,
	BestEfficiency,
	BestTotalScore,
	BestClock,
	GoldenNutA,
	GoldenNutB,
	GoldenNutC,
	Skipped
}
