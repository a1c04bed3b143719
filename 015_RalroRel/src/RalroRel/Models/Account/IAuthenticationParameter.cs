namespace RalroRel.Models.Account
{
	/// <summary>
	/// A way a request authenticates: it gives the authentication key (the session value) to sign in
	/// with, or null when it has none.
	/// </summary>
	public interface IAuthenticationParameter
	{
		string GetAuthenticationKey();
	}
}
