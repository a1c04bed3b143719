/*
 * Holds string constants for the MVC host: the names of request parameters and of one header, plus
 * the identifiers of the built-in guest user and group. Because they are const, their values are
 * compiled into each caller, so changing one means rebuilding every assembly that uses it.
 */
using System;

namespace ZalvoVia.MVC.Host
{
	public class MVCAppConstants
	{
		public const String SESSION_ID_PARAM = "SessionID";

		public const String INSTANCE_NAME_PARAM = "InstanceName";

		public const String SECURED_USERKEY_PARAM = "SecuredUserKey";

		public const String GUEST_PARAM = "Guest";

		public const String GUEST_USER_ID = "GUEST"; // this is the built-in user.

		public const String GUEST_ACCOUNT_ID = "GUEST ACCOUNT"; // this is the built-in group.

		public const string USER_ID_PARAM = "UserId";
		public const string PASSWORD_PARAM = "Password";
		public const string NAMED_SESSION_PARAM = "NamedSession";
		public const string AUTH_ID_PARAM = "AuthID";
        public const string JS_CLIENT_EVENT_SESSION_ID = "JS-Client-Event-Session-Id";
        public const string STUDIO_LOGIN = "ForceStudio";
        public const string STUDIO_LOGIN_HEADER_PARM = "Force-Studio";
    }
}
