// Stand-in for Firebase Analytics (FirebaseAnalytics): records what it is given in public static lists and logs a line.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics
	{
		// One logged event: name and, if given, its one parameter.
		public sealed class LoggedEvent
		{
			public string Name;
			public string ParameterName;
			public object ParameterValue;

			public override string ToString()
			{
				return ParameterName == null ? Name : Name + " (" + ParameterName + "=" + ParameterValue + ")";
			}
		}

		// What the app has sent; tests read these (all writes lock Events: Firebase may be called from a worker thread).
		public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();
		public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
		public static readonly List<string> Screens = new List<string>();
		public static string UserId;
		public static bool CollectionEnabled = true;

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			lock (Events) CollectionEnabled = enabled;
			Debug.Log("[Firebase] analytics collection " + (enabled ? "enabled" : "disabled"));
		}

		public static void SetUserId(string userId)
		{
			lock (Events) UserId = userId;
			Debug.Log("[Firebase] user id: " + userId);
		}

		public static void SetUserProperty(string name, string property)
		{
			lock (Events) UserProperties[name] = property;
			Debug.Log("[Firebase] user property " + name + " = " + property);
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			lock (Events) Screens.Add(screenName + "/" + screenClass);
			Debug.Log("[Firebase] screen " + screenName + " (" + screenClass + ")");
		}

		public static void LogEvent(string name)
		{
			Record(new LoggedEvent { Name = name });
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Record(new LoggedEvent { Name = name, ParameterName = parameterName, ParameterValue = parameterValue });
		}

		public static void LogEvent(string name, string parameterName, int parameterValue)
		{
			Record(new LoggedEvent { Name = name, ParameterName = parameterName, ParameterValue = parameterValue });
		}

		public static void LogEvent(string name, string parameterName, double parameterValue)
		{
			Record(new LoggedEvent { Name = name, ParameterName = parameterName, ParameterValue = parameterValue });
		}

		// Events are sent only while collection is enabled.
		static void Record(LoggedEvent e)
		{
			bool sent;
			lock (Events)
			{
				sent = CollectionEnabled;
				if (sent) Events.Add(e);
			}
			Debug.Log("[Firebase] event " + e + (sent ? "" : " dropped: collection disabled"));
		}
	}
}
