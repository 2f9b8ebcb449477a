// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds; login succeeds as the test user FB.TestUser names ("id:name", env FB_TEST_USER), else is cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { }

	class Result : ILoginResult, IGraphResult
	{
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public AccessToken AccessToken { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
		public DateTime ExpirationTime { get; internal set; }
		public IEnumerable<string> Permissions { get; internal set; }
	}

	public static class FB
	{
		public static string TestUser = Environment.GetEnvironmentVariable("FB_TEST_USER");
		static string name;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			UnityEngine.Debug.Log("facebook: initialized");
			onInitComplete?.Invoke();
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void ActivateApp() { UnityEngine.Debug.Log("facebook: app activated"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// No login dialog opens here, unlike the SDK: the result is built at once from
			// TestUser and the callback runs before this method returns.
			var result = new Result();
			if (string.IsNullOrEmpty(TestUser))
				Engine.Out.WriteLine("facebook: login cancelled");
			else
			{
				int colon = TestUser.IndexOf(':');
				string id = colon < 0 ? TestUser : TestUser.Substring(0, colon);
				name = colon < 0 ? TestUser : TestUser.Substring(colon + 1);
				result.AccessToken = AccessToken.CurrentAccessToken = new AccessToken
				{
					UserId = id, TokenString = "token-" + id, ExpirationTime = new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc),
					Permissions = new List<string>(permissions)
				};
				Engine.Out.WriteLine("facebook: logged in as " + id + " (" + name + ")");
			}
			callback?.Invoke(result);
		}

		// Answers "/me..." with the signed-in user's id and name.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			var result = new Result();
			// Any other query, or /me while logged out, gives an empty dictionary; method and
			// formData are ignored, unlike a real Graph request.
			if (query.StartsWith("/me") && IsLoggedIn)
				result.ResultDictionary = new Dictionary<string, object> { { "id", AccessToken.CurrentAccessToken.UserId }, { "name", name } };
			callback?.Invoke(result);
		}
	}
}
