/*
 * GuestParameter obtains a session for a new guest user context from AccountUtilities and returns
 * its session value, or null when no session comes back. SessionIdParameter throws
 * NotSupportedException whenever it is asked for a key.
 */
using TorveNor.ServiceLayer.Utilities;
using RalroRel.Utilities;
using System;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;

namespace RalroRel.Models.Account
{
	public class GuestParameter:IAuthenticationParameter
	{
		private readonly AccountUtilities accountUtilities;

		public GuestParameter(AccountUtilities accountUtilities)
		{
			this.accountUtilities = accountUtilities;
		}

		public string GetAuthenticationKey()
		{
			return accountUtilities.GetSessionForUserContext(new GuestUserContext(), true)?.SessionValue;
		}
	}

    public class SessionIdParameter : IAuthenticationParameter
    {
        public string GetAuthenticationKey()
        {
            throw new NotSupportedException();
        }
    }
}
