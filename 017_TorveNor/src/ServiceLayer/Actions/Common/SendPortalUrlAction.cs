/*
 * Defines a portal URL action that also sends email. Its constructors set the Silverlight and MVC
 * handlers and an IsRelative flag that defaults to true. Process builds a mail message addressed
 * from the current account's email to SimpleEmail.To and hands it to MailHelper. It adds the text
 * and HTML bodies only when they are not empty.
 */
using System;
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using Rebex.Mail;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Notification;
using TorveNor.Data.DataTypes;
using System.CodeDom.Compiler;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class SendPortalUrlAction : PortalUrlAction
	{
		#region Constructors

		public SendPortalUrlAction(string name, string description, string category, string relativeUrl)
            : base(name, description, category, relativeUrl)
		{
			this.SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SendPortalUrlActionHandler");
			this.MvcActionHandler = new MvcActionHandler("SendPortalUrlActionHandler", true);
		}

		public SendPortalUrlAction(string name, string description, string category, string url, bool isRelative)
			: this(name, description, category, url)
		{
			this.IsRelative = isRelative;
		}

		#endregion Constructors

		#region Properties
		#region IsRelative

        /// <summary>
        /// The default is true, so the four-argument constructor treats the URL as relative; the
        /// five-argument one overrides it.
        /// </summary>
        private bool isRelative = true;
		[DataMember]
		public bool IsRelative
		{
			get { return isRelative; }
			set { isRelative = value; }
		}

		#endregion IsRelative

		#region LinkName

		[DataMember]
		public string LinkName { get; set; }

		#endregion LinkName
		#endregion Properties

		#region Methods

		public void Process( AbstractUserContext context, SimpleEmail email )
		{
			if( context == null )
			{
				throw new ArgumentNullException( "context" );
			}
			
			// The sender address comes from the context's account, so a context without an account
			// fails before anything is built.
			Account account = context.GetAccount();

			if( account == null )
			{
				throw new LoggedException( "account cannot be null" );
			}
			
			MailMessage message = new MailMessage();
			
			// A null or empty To address fails before any address is added to the message.
			if( String.IsNullOrEmpty( email.To ) )
			{
				throw new LoggedException( "<To> Address must be specified" );
			}
			
			message.From.Add( account.EmailAddress );
			message.To.Add( email.To );
			message.Subject = email.Subject;

			// Empty bodies are skipped, leaving that part of the message unset.
			if (!String.IsNullOrEmpty(email.TextBody))
			{
				message.BodyText = email.TextBody;
			}
			if (!String.IsNullOrEmpty(email.HtmlBody))
			{
				message.BodyHtml = email.HtmlBody;
			}		

			// Sending is left to MailHelper; Process returns nothing.
			MailHelper.SendEmailMessage( message );
		}

		#endregion Methods
	}
}
