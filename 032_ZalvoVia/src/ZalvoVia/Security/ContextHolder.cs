using System;

using TorveNor.ServiceLayer.Utilities;

using System.Web;
using System.Linq;
using TorveNor.ServiceLayer.Services;

namespace ZalvoVia.Security
{
	public static class ContextHolder
	{
		public const string IMPERSONATION_CONTEXT = "IMPERSONATION_CONTEXT";


		/// <summary>
		/// Get the Decisions User Context for the current flow of execution
		/// This will be overridden if IMPERSONATION_CONTEXT exists
		/// </summary>
		public static AbstractUserContext GetCurrentUserContext()
		{
			// first lets try to an impersonation context 
			AbstractUserContext context;
			// A session-held impersonation context replaces the normal user context for every
			// request in this session until StopImpersonation clears it.
			if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session[IMPERSONATION_CONTEXT] != null)
			{
				context = HttpContext.Current.Session[IMPERSONATION_CONTEXT] as AbstractUserContext;
			}
			else // then lets use the user context holder to get things like a web user context
			{
				context = UserContextHolder.GetCurrentUserContext();

			}

			if (context != null)
			{
				string displayTypeString = null;
				if (HttpContext.Current != null)
				{
					// I put this in here because I couldn't figure out a good place to set this.UserContext globally... this means that it's
					// running several times per request, is slightly inefficient, but isn't... terrible? Who cares?
					context.BrowserUserAgent = HttpContext.Current.Request.UserAgent;
				    if (HttpContext.Current.Request.QueryString["ContextDisplayType"] != null)
				    {
				        displayTypeString = HttpContext.Current.Request["ContextDisplayType"];
				    }

					HttpCookie cookie = HttpContext.Current.Request.Cookies["ContextDisplayType"];
					HttpCookie loginCookie = HttpContext.Current.Request.Cookies["LoginPageContextDisplayType"];
					if (cookie != null)
					{
						if (String.IsNullOrEmpty(displayTypeString))
						{
							displayTypeString = cookie.Value;
						}
						else // set the cookie with the query string
						{
							ForceMode forceMode = ForceMode.Html;
							// A query-string Full request is downgraded to Html when the login
							// page last chose Html; this only runs when a ContextDisplayType
							// cookie already exists.
							if (displayTypeString == Folder.DisplayType.Full.ToString("d") && loginCookie != null &&
								loginCookie.Value == Folder.DisplayType.Html.ToString("d"))
							{
								displayTypeString = Folder.DisplayType.Html.ToString("d");

							}
							// force no-sl always wins.
							if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["ForceNoSL"]) &&
								HttpContext.Current.Request["ForceNoSL"] == "true")
							{
								forceMode = ForceMode.NoSL;
								displayTypeString = Folder.DisplayType.Html.ToString("d");
							}
							else
							{
								Folder.DisplayType temp = Folder.DisplayType.Html;
								// An unparsable value leaves temp as the type's default, not Html,
								// since TryParse overwrites the out value; forceMode then stays
								// Html unless that default is Mobile or Tablet.
								Enum.TryParse<Folder.DisplayType>(displayTypeString, out temp);
								if (temp == Folder.DisplayType.Html)
									forceMode = ForceMode.Html;
								else if (temp == Folder.DisplayType.Mobile)
									forceMode = ForceMode.Mobile;
                                else if (temp == Folder.DisplayType.Tablet)
                                    forceMode = ForceMode.Tablet;

                            }
                            // Force_format is kept only in session, never in a cookie, and is read
                            // back by GetCurrentUserForceMode.
                            if (HttpContext.Current.Session != null)
							{
								// we only want this in session for now...
								HttpContext.Current.Session["Force_format"] = forceMode;
							}
						}

					}

					// this cookie indicates that we've seen this user in this session.
					// since sessions in asp.net are shared between different apps and side portals, sometimes non-existent cookies are there because we're within session.
					if (HttpContext.Current.Session != null)
					{
						// ASP.NET sessions are shared across apps and side portals, so this marker
						// tells later requests the user was already seen in this session; checking
						// AllKeys avoids adding it twice when this runs several times per request.
						if (!HttpContext.Current.Response.Cookies.AllKeys.Contains("InSession"))
							HttpContext.Current.Response.Cookies.Add(new HttpCookie("InSession", "true"));
					}
				}


				// pick up the client event session id sent by the client
				string headerVal = HttpContext.Current != null ? HttpContext.Current.Request.Headers["JS-Client-Event-Session-Id"] : null;
				if (!string.IsNullOrWhiteSpace(headerVal))
				{
					context.ClientEventSessionId = headerVal;
				}



				// if we have an explicit display type based on the query string, we try to parse it, and set it in the UserContext.
				if (!String.IsNullOrEmpty(displayTypeString))
				{
					Folder.DisplayType tempDisplayType = Folder.DisplayType.Html;
					// A value that fails to parse still overwrites DisplayType with the type's
					// default.
					Enum.TryParse<TorveNor.ServiceLayer.Services.Folder.DisplayType>(displayTypeString, out tempDisplayType);
					context.DisplayType = tempDisplayType;
				}


                else
                {
                    // When no type came from the query string or cookie, Unknown is replaced with
                    // Html and the string is set so the cookie below gets written.
                    if (context.DisplayType == Folder.DisplayType.Unknown)
                    {
                        //we always need to set the display type.
                        context.DisplayType = Folder.DisplayType.Html;
                        displayTypeString = Folder.DisplayType.Html.ToString("d");
                    }
                }

                // can't force silverlight on browsers not supporting silverlight
                if (context != null && context.DisplayType == Folder.DisplayType.Full && !ZalvoVia.Mvc.Host.Helpers.Helpers.IsBrowserSupportSilverlight())
				{
					context.DisplayType = Folder.DisplayType.Html;
					displayTypeString = Folder.DisplayType.Html.ToString("d");
				}


                // Writes the cookie at most once per response, since this method can run several
                // times in one request; Secure follows the portal settings.
                if (!String.IsNullOrEmpty(displayTypeString) && HttpContext.Current != null && !HttpContext.Current.Response.Cookies.AllKeys.Contains("ContextDisplayType"))
				{
					var cookie = HttpContext.Current.Request.Cookies["ContextDisplayType"] ?? new HttpCookie("ContextDisplayType");
					cookie.Value = displayTypeString;
                    cookie.Secure = ZalvoVia.Mvc.Host.Helpers.ServerCache.GetPortalSettings().AddSecureCookie;
                    HttpContext.Current.Response.Cookies.Add(cookie);

				}

				// first check if we have forcestudio as a request header
				string forceStudioHeader = HttpContext.Current != null ? HttpContext.Current.Request.Headers["Force-Studio"] : null;
				// A Force-Studio header takes precedence over query string and session, and is not
				// stored. Convert.ToBoolean throws on a value other than true or false.
				if (!string.IsNullOrWhiteSpace(forceStudioHeader))
				{
					context.StudioPortal = Convert.ToBoolean(forceStudioHeader);
				}
				else if (HttpContext.Current != null) {
					if (HttpContext.Current.Session != null)
					{
						// lets figure out if we want to force the studio portal or not.
						if (HttpContext.Current.Request.QueryString["ForceStudio"] != null)
						{
							if (HttpContext.Current.Request.QueryString["ForceStudio"] == "true")
							{
								HttpContext.Current.Session["ForceStudio"] = true;
								if (!HttpContext.Current.Response.Cookies.AllKeys.Contains("ForceStudio"))
								{
									HttpContext.Current.Response.Cookies.Add(new HttpCookie("ForceStudio", "true"));
								}
							}
							else if (HttpContext.Current.Request.QueryString["ForceStudio"] == "false")
							{
								HttpContext.Current.Session["ForceStudio"] = false;
								if (!HttpContext.Current.Response.Cookies.AllKeys.Contains("ForceStudio"))
								{
									HttpContext.Current.Response.Cookies.Add(new HttpCookie("ForceStudio", "false"));
								}
							}
						}
					}
					if (HttpContext.Current.Session != null && HttpContext.Current.Session["ForceStudio"] != null)
					{
						// The session value persists the studio choice for later requests that
						// carry no ForceStudio parameter.
						context.StudioPortal = (bool)HttpContext.Current.Session["ForceStudio"];
					}
				}
			}

			return context;
		}


		/// <summary>
		/// Creates an impersonation user context for use in the Session so that all execution for that session now only has permissions for that user, and for the current session of execution.
		/// </summary>
		public static void SetImpersonationUserContext(ImpersonateUserContext impersonateUserContext)
		{
			if (HttpContext.Current != null && HttpContext.Current.Session != null)
				HttpContext.Current.Session[IMPERSONATION_CONTEXT] = impersonateUserContext;
		}

		public static void StopImpersonation()
		{
			if (HttpContext.Current != null && HttpContext.Current.Session != null)
				HttpContext.Current.Session[IMPERSONATION_CONTEXT] = null;
		}


		/// <summary>
		/// Gets the current User Context's force mode - used for forcing mobile or not mobile current view - if desired
		/// </summary>
		public static ForceMode? GetCurrentUserForceMode()
		{
			if (HttpContext.Current.Session != null && HttpContext.Current.Session["Force_format"] != null)
			{
				// The value is stored as a ForceMode and parsed back from its name; this throws if
				// HttpContext.Current is null.
				ForceMode mode =
					(ForceMode)Enum.Parse(typeof(ForceMode), HttpContext.Current.Session["Force_format"].ToString());
				return mode;
			}
			return null;
		}
	}
}
