// Stand-in for the Facebook SDK for Unity (FB): Init completes; log-in answers not logged in (the user cancelled).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	sealed class LoginResult : ILoginResult
	{
	}

	public static class FB
	{
		/// <summary>
		/// Always false here, unlike the SDK once a user logs in.
		/// </summary>
		public static bool IsLoggedIn { get { return false; } }

		public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
			bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null,
			InitDelegate onInitComplete = null)
		{
			Debug.Log("[Facebook] initialized, app id " + appId);
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn("read", callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn("publish", callback);
		}

		static void LogIn(string kind, FacebookDelegate<ILoginResult> callback)
		{
			Debug.Log("[Facebook] log-in with " + kind + " permissions: not logged in (cancelled)");
			// Called at once with an empty result, unlike the SDK's dialog flow.
			if (callback != null) callback(new LoginResult());
		}
	}
}
