// Stand-in for the Facebook sign-in SDK (Facebook.Unity): the outcome handed to a callback.
namespace Facebook.Unity
{
	public interface IResult
	{
		/// <summary>Null when the call went through.</summary>
		string Error { get; }
		/// <summary>True when the user (here: the missing token setting) called it off.</summary>
		bool Cancelled { get; }
	}
}
