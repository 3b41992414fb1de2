// Stand-in for Firebase Analytics (FirebaseAnalytics): logs a line for what it is given; events are dropped while collection is disabled.
using UnityEngine;

namespace Firebase.Analytics
{
	public sealed class FirebaseAnalytics
	{
		static readonly object s_lock = new object(); // Firebase may be called from a worker thread
		static bool s_collectionEnabled = true;

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			lock (s_lock) s_collectionEnabled = enabled;
			Debug.Log("[Firebase] analytics collection " + (enabled ? "enabled" : "disabled"));
		}

		public static void SetUserId(string userId)
		{
			Debug.Log("[Firebase] user id: " + userId);
		}

		public static void SetUserProperty(string name, string property)
		{
			Debug.Log("[Firebase] user property " + name + " = " + property);
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			Debug.Log("[Firebase] screen " + screenName + " (" + screenClass + ")");
		}

		public static void LogEvent(string name)
		{
			Record(name);
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Record(name + " (" + parameterName + "=" + parameterValue + ")");
		}

		public static void LogEvent(string name, string parameterName, int parameterValue)
		{
			Record(name + " (" + parameterName + "=" + parameterValue + ")");
		}

		public static void LogEvent(string name, string parameterName, double parameterValue)
		{
			Record(name + " (" + parameterName + "=" + parameterValue + ")");
		}

		/// <summary>
		/// This only logs. Firebase Analytics queues events for upload, but here nothing is stored
		/// or sent, and the dropped note only mirrors the collection flag.
		/// </summary>
		static void Record(string e)
		{
			bool sent;
			lock (s_lock) sent = s_collectionEnabled;
			Debug.Log("[Firebase] event " + e + (sent ? "" : " dropped: collection disabled"));
		}
	}
}
