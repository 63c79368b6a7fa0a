// Stand-in for the Facebook sign-in SDK (Facebook.Unity): the service is not rebuilt. A login succeeds
// only with the token and user id given by the environment variables FACEBOOK_TOKEN and
// FACEBOOK_USER_ID, else it is cancelled. Shares and app invites are recorded, not posted.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		/// <summary>What one ShareLink call was given.</summary>
		public class SharedLink
		{
			public Uri contentUrl;
			public string title;
			public string description;
			public Uri photoUrl;
		}

		/// <summary>Every ShareLink call, oldest first (tests may clear it).</summary>
		public static readonly List<SharedLink> SharedLinks = new List<SharedLink>();

		/// <summary>True once a login has succeeded, until LogOut.</summary>
		public static bool IsLoggedIn { get; private set; }

		/// <summary>The SDK needs no set-up here: it reports ready at once. It never shows its own
		/// UI, so onHideUnity is never called.</summary>
		public static void Init(Action onInitComplete, Action<bool> onHideUnity)
		{
			if (onInitComplete != null) {
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			string token = Environment.GetEnvironmentVariable("FACEBOOK_TOKEN");
			string userId = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID");
			FacebookResult result = new FacebookResult();
			if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(userId)) {
				AccessToken.CurrentAccessToken = new AccessToken(token, userId);
				IsLoggedIn = true;
			} else {
				result.Cancelled = true;
			}
			if (callback != null) {
				callback(result);
			}
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IResult> callback)
		{
			SharedLinks.Add(new SharedLink {
				contentUrl = contentURL,
				title = contentTitle,
				description = contentDescription,
				photoUrl = photoURL
			});
			if (callback != null) {
				callback(new FacebookResult());
			}
		}

		public static class Mobile
		{
			/// <summary>What one AppInvite call was given.</summary>
			public class AppInviteCall
			{
				public Uri appLinkUrl;
				public Uri previewImageUrl;
			}

			/// <summary>Every AppInvite call, oldest first (tests may clear it).</summary>
			public static readonly List<AppInviteCall> AppInvites = new List<AppInviteCall>();

			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<IResult> callback)
			{
				AppInvites.Add(new AppInviteCall { appLinkUrl = appLinkUrl, previewImageUrl = previewImageUrl });
				if (callback != null) {
					callback(new FacebookResult());
				}
			}
		}
	}
}
