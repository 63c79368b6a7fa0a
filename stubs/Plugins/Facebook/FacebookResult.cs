// Stand-in for the Facebook sign-in SDK (Facebook.Unity): the results this stand-in hands back.
namespace Facebook.Unity
{
	internal class FacebookResult : ILoginResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
	}
}
