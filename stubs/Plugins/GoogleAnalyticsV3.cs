// Stand-in for the Google Analytics v3 Unity plugin's component: prints each hit instead of sending it.
using System;
using UnityEngine;

/// <summary>
/// Each Log method in this stub only writes one line to standard output, while the plugin's methods
/// build a hit and send it to Google Analytics.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogScreen(string title)
	{
		Console.WriteLine("GoogleAnalyticsV3.LogScreen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Console.WriteLine(FormattableString.Invariant($"GoogleAnalyticsV3.LogEvent {eventCategory} {eventAction} {eventLabel} {value}"));
	}

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		Console.WriteLine(FormattableString.Invariant($"GoogleAnalyticsV3.LogTiming {timingCategory} {timingInterval} {timingName} {timingLabel}"));
	}

	public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		Console.WriteLine("GoogleAnalyticsV3.LogSocial " + socialNetwork + " " + socialAction + " " + socialTarget);
	}

	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		Console.WriteLine(FormattableString.Invariant($"GoogleAnalyticsV3.LogTransaction {transID} {affiliation} {revenue} {tax} {shipping} {currencyCode}"));
	}

	public void LogItem(string transID, string name, string SKU, string category, double price, long quantity, string currencyCode)
	{
		Console.WriteLine(FormattableString.Invariant($"GoogleAnalyticsV3.LogItem {transID} {name} {SKU} {category} {price} {quantity} {currencyCode}"));
	}
}
