/*
 * Stateless static helpers for the host models. The main path turns an authentication id into a
 * user context. The id is hex or Base64 text holding an encrypted pair of user part and secret,
 * split by the first '|'. The other helpers read an enum member's Description attribute through
 * reflection and check an email address against a pattern.
 */
namespace ZalvoVia.Mvc.Host.Models
{
	using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using TorveNor;
    using TorveNor.ServiceLayer;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ExternalServiceReference;
    using TorveNor.ServiceLayer.Services.ReportGeneration;
    using TorveNor.ServiceLayer.Services.Context;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service.Comunication;
	using TorveNor.ServiceLayer.Utilities.DecisionTable;
    using TorveNor.ServiceLayer.Utilities.Security.Authentication;
    using ZalvoVia.Mvc.Host.Helpers;
    using TorveNor.ServiceLayer.Validation;
    using Welnotec.Core;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities.Caching;
    using ZalvoVia.Security;
    using System.Reflection;
	using System.Web;
    using System.Web.UI.WebControls;
    using TorveNor.ServiceLayer.Services.ContentManagement.DataTypes;
    using TorveNor.ServiceLayer.Services.Storage;
    using TorveNor.Design.Properties;
    using System.Web.ApplicationServices;
    using System.ServiceModel;
    using System.Net.WebSockets;
    using TorveNor.ServiceLayer.Services.MemberSecurity;

	public static class Helper
	{
		/// <summary>
		/// Gets the base URI.
		/// </summary>
		public static string GetBaseUri()
		{
			return ZalvoVia.Mvc.Host.Helpers.Helpers.GetBaseUri();
		}

		/// <summary>
		/// Description of an enumeration value
		/// </summary>
		public static string GetDescription(this System.Enum enumeration)
		{
			// Finds the member whose name equals the value's ToString and returns its Description,
			// or null if it has none. An undefined value has no such member, so First throws
			// InvalidOperationException.
			return enumeration.GetType().GetMember(enumeration.ToString()).First().GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().SingleOrDefault()?.Description;
		}

		/// <summary>
		/// Validate email address.
		/// </summary>
        /// <param name="input">input to be validated.</param>
		public static bool ValidateEmailAddress(string input)
		{
			// The pattern needs at least one label ending in a dot after the @, then a final label
			// of two or more characters, so a bare host such as x@localhost fails.
			Regex r = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,}$");
			return r.IsMatch(input);
		}

		/// <summary>
		/// Get User Context From AuthenticationId
		/// </summary>
		public static AbstractUserContext GetUserContextFromAuthId(string authId)
		{
			authId = authId.Replace(" ", "+"); // Probably some kind of a bug in url encoding. So restoring the + character which becomes a ' ' on url decode
			byte[] data = null;
			try
			{
				// Hex is tried first, and the text is read as Base64 only if that throws.
				data = EncryptionHelper.FromHexString(authId);
			}
			catch (Exception)
			{
				try
				{
					data = Convert.FromBase64String(authId);
				}
				catch (Exception err)
				{
					// If both decodings fail, the Base64 error is logged and data stays null,
					// which the next check turns into an exception.
					new Log("Encryption").LogError(null, err);
				}
			}

			if (data == null)
				throw new Exception("AuthId is invalid");

			EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.DefaultWithUntrustedKey);
			string decrypted = helper.DefaultDecryptString(data, SymetricalCryptographyTypes.Aes256);
			// Splits at the first '|' only, so 'u1|a|b' gives user 'u1' and password 'a|b'. Text
			// with no '|' yields a single part, and reading split[1] then throws
			// IndexOutOfRangeException.
			string[] split = decrypted.Split(new[] { '|' }, 2);
			string username = split[0].Trim();
			string password = split[1].Trim();

			// This marker selects a Windows login, with the second part used as the account name.
			if (username == "$$ACTIVEDIRECTORY$$")
			{
				return new WindowsLoginUserContext()
				{
					AccountName = password
				};
			}
			else
				return new PasswordCredentialsUserContext()
				{
					UserID = username,
					Password = password
				};
		}
	}
}
