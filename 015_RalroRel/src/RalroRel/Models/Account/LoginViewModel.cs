using System.ComponentModel.DataAnnotations;

namespace RalroRel.Models.Account
{
	/// <summary>
	/// Sign-in form; Email and Password are both required by validation.
	/// </summary>
	public class LoginViewModel
	{
		[Required(ErrorMessage = "Username required")]
		[Display(Name = "Username")]
		public string Email { get; set; }

		[Required(ErrorMessage = "Password required")]
		[DataType(DataType.Password)]
		[Display(Name = "Password")]
		public string Password { get; set; }

		[Display(Name = "Remember me:")]
		public bool RememberMe { get; set; }

		public string ReturnUrl { get; set; }

		/// <summary>
		/// The message of a failed sign in, shown on the login page.
		/// </summary>
		public string Error { get; set; }

		/// <summary>
		/// The page was opened to sign in with another account than the signed-in one.
		/// </summary>
		public bool SignInWithDifferentAccount { get; set; }

		public string ContactUsUrl { get; set; }
		public string HelpUrl { get; set; }
		public bool HideForgotPassword { get; set; }
		public bool ShowRememberMe { get; set; }
		public bool CanRegister { get; set; }
		public bool LoginAsGuest { get; set; }
		public bool EnableGuestAccount { get; set; }

		/// <summary>
		/// Windows (Chrome) single sign on is used for Active Directory accounts.
		/// </summary>
		public bool UseChromSSO { get; set; }

		/// <summary>
		/// The login page may sign in on its own (Active Directory auto sign in).
		/// </summary>
		public bool AllowAutoSignIn { get; set; }

		/// <summary>
		/// The login page may sign in through the single sign on handler on its own; false in the
		/// last stage of signing out.
		/// </summary>
		public bool AutoSsoSignIn { get; set; }
	}
}
