/*
 * Outcomes of checking a two-factor token. Each carries its user-facing message in a Description
 * attribute, and only Success has no error text.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Accounts
{
	public enum TwoFactorAuthenticationResults
	{
		[Description("Authentication Token not found. Please try logging in again.")]
		TokenNotFound,
		[Description("Authentication Token Expired.")]
		Expired,
		[Description("There was an error validating the associated email address. Please try logging in again.")]
		EmailMismatch,
		[Description("Token entered does not match.")]
		IncorrectToken,
		[Description("Success.")]
		Success
	}
}
