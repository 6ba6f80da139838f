using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's clock: the server time (unix seconds) fetched once by Connect and moved on by the
/// real time since, so the device clock cannot open sales or events early. Before Connect the
/// device time is used. It also remembers the day of the last login bonus check.
/// </summary>
public class DateTimeManager : SingletonMonoBehaviour<DateTimeManager>
{
	private bool isReady;

	private int serverTime;

	/// <summary>
	/// Time.realtimeSinceStartup when serverTime was received.
	/// </summary>
	private float receivedTime;

	/// <summary>
	/// Whether the server time is known.
	/// </summary>
	public bool IsReady {
		get { return isReady; }
	}

	/// <summary>
	/// Day of the month (device clock) of the last answered login bonus check; 0 before any.
	/// </summary>
	public int LastLoginBonusDay {
		get;
		set;
	}

	/// <summary>
	/// Whether the login bonus was already checked today, so the check is not sent again.
	/// </summary>
	public bool IsLoginCheckOK {
		get { return LastLoginBonusDay == DateTime.Now.Day; }
	}

	public int DeviceTime {
		get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	public int TimeStamp {
		get {
			if (!isReady) {
				return DeviceTime;
			}
			return serverTime + (int)(Time.realtimeSinceStartup - receivedTime);
		}
	}

	/// <summary>
	/// Fetches the server time. The reply holds it in contents.time; a reply without it is an error.
	/// </summary>
	public void Connect(Action<string> onFinishedAction, Action<string> onFailedAction)
	{
		SingletonMonoBehaviour<APIManager>.Instance.RequestDateTime((string result) => {
			Dictionary<string, object> json = Serializer.Deserialize(result) as Dictionary<string, object>;
			Dictionary<string, object> contents = (json != null && json.ContainsKey("contents")) ? json["contents"] as Dictionary<string, object> : null;
			int time;
			if (contents == null || !contents.ContainsKey("time") || !int.TryParse(contents["time"].ToString(), out time)) {
				if (onFailedAction != null) {
					onFailedAction(result);
				}
				return;
			}
			serverTime = time;
			receivedTime = Time.realtimeSinceStartup;
			isReady = true;
			if (onFinishedAction != null) {
				onFinishedAction(result);
			}
		}, onFailedAction);
	}

	/// <summary>
	/// Whether now lies within start..end (both included). day 0..6 (Sunday..Saturday, local time)
	/// limits it further to that day of the week; a negative day means every day.
	/// </summary>
	public bool IsPeriod(int start, int end, int day = -1)
	{
		int now = TimeStamp;
		if (now < start || now > end) {
			return false;
		}
		return day < 0 || (int)UnixTimeToDateTime(now).DayOfWeek == day;
	}

	/// <summary>
	/// Local time.
	/// </summary>
	public DateTime UnixTimeToDateTime(int unixTime)
	{
		return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
	}
}
