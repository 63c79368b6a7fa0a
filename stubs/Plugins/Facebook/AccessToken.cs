// Stand-in for the Facebook sign-in SDK (Facebook.Unity): the token of the signed-in user.
namespace Facebook.Unity
{
	public class AccessToken
	{
		/// <summary>Null until a login succeeds, and again after FB.LogOut.</summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }

		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}
}
