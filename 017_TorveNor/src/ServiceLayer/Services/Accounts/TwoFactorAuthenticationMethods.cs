/*
 * Channels for two-factor codes; Email reuses its own name as its Description.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Accounts
{
	public enum TwoFactorAuthenticationMethods
	{
		[Description(nameof(Email))]
		Email,
		[Description("Text Message")]
		TextMessage
	}
}
