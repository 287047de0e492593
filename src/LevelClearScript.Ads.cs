/*
 * The ad part of LevelClearScript: every Step-th level clear shows an ad, taking turns between
 * ChartBoost and Tapjoy.
 */
public partial class LevelClearScript
{
	private void ShowAds()
	{
		if (PlayedTimes % Step != 0)
			return;

		if ((PlayedTimes / Step) % 2 == 1)
			CallChartBoost();
		else
			CallTapJoy();
	}
}
