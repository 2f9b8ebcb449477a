// Stand-in for the device's local-notification plugin (global LocalNotification): records and prints what is scheduled or cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public static readonly List<(int id, TimeSpan delay, string title, string message)> Scheduled = new List<(int, TimeSpan, string, string)>();

	public static void SendNotification(int id, TimeSpan delay, string title, string message)
	{
		Scheduled.Add((id, delay, title, message));
		Engine.Out.WriteLine("notification: scheduled #" + id + " in " + delay.TotalHours.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "h: " + title + " / " + message);
	}

	public static void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
		Engine.Out.WriteLine("notification: cancel all");
	}
}
