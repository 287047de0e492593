// Stand-in for the Google Analytics plugin: Google.analytics is never null; the tracker records every
// page view and event as a line in Events (the example's "analytics" command prints them) and prints
// nothing by itself.
using System.Collections.Generic;

public static class Google
{
	public static readonly GoogleAnalytics analytics = new GoogleAnalytics();
}

public class GoogleAnalytics
{
	public readonly List<string> Events = new List<string>();

	public void logPageView(string page)
	{
		Events.Add("page: " + page);
	}

	public void logEvent(string category, string action, string label)
	{
		Events.Add("event: " + category + " / " + action + " / " + label);
	}

	public void logEvent(string page, string category, string action, string label, int value)
	{
		Events.Add("event: " + page + " / " + category + " / " + action + " / " + label + " / " + value);
	}
}
