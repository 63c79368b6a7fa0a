// Stand-in for the Facebook sign-in SDK (Facebook.Unity): the outcome of a login.
namespace Facebook.Unity
{
	public interface ILoginResult : IResult
	{
	}
}
