/*
 * Declares a portal URL action that opens the relative URL. It adds window size, new-window and
 * chrome flags. Width defaults to 1024 and Height to 768. OpenInNewWindow and HasChrome stay false
 * unless set.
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
	public class OpenPortalUrlAction : PortalUrlAction
	{
		#region Constructors

		public OpenPortalUrlAction(string name, string description, string category, string relativeUrl)
            : base(name, description, category, relativeUrl)
		{
            // These sizes apply only until a caller sets Width or Height.
            this.Width = 1024;
            this.Height = 768;
            this.SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("OpenPortalUrlActionHandler");
			this.MvcActionHandler = new MvcActionHandler("OpenPortalUrlActionHandler", false);
		}

		#endregion Constructors
		#region Properties
		#region OpenInNewWindow

		/// <summary>
		/// The new-window and chrome flags are left at false by the constructor.
		/// </summary>
		[DataMember]
		public bool OpenInNewWindow { get; set; }

		#endregion

		#region Size

		[DataMember]
		public int Height { get; set; }

		[DataMember]
		public int Width { get; set; }

		#endregion Size

		[DataMember]
		public bool HasChrome { get; set; }
		#endregion Properties
	}
}
