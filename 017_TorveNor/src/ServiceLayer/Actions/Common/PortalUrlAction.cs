/*
 * Defines the base for actions that act on a portal-relative URL. It stores the URL in a
 * serializable property and sets no handlers. Subclasses such as the open, copy and send actions
 * attach their own handlers.
 */
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Portal;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;
using System.CodeDom.Compiler;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class PortalUrlAction : BaseActionType
	{
		#region Properties
		#region RelativeUrl

		private string relativeUrl;
		[DataMember]
		public string RelativeUrl
		{
			get { return relativeUrl; }
			set { relativeUrl = value; }
		}

		#endregion
		#endregion

		#region Constructors
		public PortalUrlAction(string name, string description, string category, string relativeUrl)
            : base(name, description, category)
        {
            this.RelativeUrl = relativeUrl;
		}
		#endregion
	}
}
