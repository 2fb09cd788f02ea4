// Stand-in for the analytics plug-in: events are only logged, nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV3
{
	public static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[Analytics stand-in] " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}
}
