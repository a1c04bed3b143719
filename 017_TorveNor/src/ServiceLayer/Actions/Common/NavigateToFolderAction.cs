/*
 * Defines an action that navigates to a folder page. It holds a folder id, page name, navigation
 * type and page parameters. Url builds a portal address from the current user's display type.
 * FillActionHeader writes the same data into a NavigateActionHeader, which BuildActionHeader
 * supplies. For new-window navigation it also builds a query string that uses the chrome style
 * from portal settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Web;
using System.Runtime.Serialization;
using System.CodeDom.Compiler;

using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class NavigateToFolderAction : BaseActionType
	{
		#region Constructors

		public NavigateToFolderAction (string name, string description, string category, string folderId) :
			base( name, description, category )
		{
			this.FolderId = folderId;
			// The empty array keeps PageParameters non-null by default; FillActionHeader still
			// checks for null in case it is set later.
			this.PageParameters = new DataPair[] { };

			// Instance field initializers run before this body, so both handler fields are already
			// built here.
			this.CLIActionHandler = cliHandler;
			this.WebFormActionHandler = webHandler;
			this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName( "NavigateToFolderActionHandler" );
			this.MvcActionHandler = new MvcActionHandler("NavigateToFolderActionHandler", false);
		}

		public NavigateToFolderAction( string name, string description, string category, string folderID, bool isDefaultGridAction, string pageName ) :
			this( name, description, category, folderID )
		{
			this.IsDefaultGridAction = isDefaultGridAction;
			this.PageName = pageName;
		}

		readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.NavigateToFolderActionHandler");

		readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.NavigateToFolderActionHandler");

		#endregion Constructors

		#region Url

		[DataMember]
		public string Url
		{
            // The module segment depends on the current user context at read time. Only one
            // display type can match; an unmatched type leaves the segment empty and gives
            // "base//?folderid=…".
            get
            {
                string module = "";
                var userContext = UserContextHolder.GetCurrent();
                if (userContext.DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight)
                {
                    // With Silverlight display, a studio portal gives "studios" and any other
                    // portal gives "sl".
                    module = userContext.StudioPortal ? "studios" : "sl";
                }
                if (userContext.DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.Html || userContext.DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlWithSilverlight)
                {
                    // An Html user outside a studio portal with FolderId F1 and PageName P gets
                    // "{PortalBaseUrl}/h/?folderid=F1&pageName=P&Chrome=Off".
                    module = userContext.StudioPortal ? "studioh" : "h";
                }
				if (userContext.DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlMobile)
                {
					module = "M";
                }
				if (userContext.DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlTablet)
				{
					module = "T";
				}

                return string.Format("{0}/{1}/?folderid={2}&pageName={3}&Chrome=Off", Settings.GetSettings().PortalBaseUrl, module, this.FolderId, PageName);
            }
			// The empty setter lets the serializer assign Url without effect; the value is always
			// recomputed by the getter.
			set { }
		}

		#endregion Url

		[DataMember]
		public string FolderId { get; set; }

		[DataMember]
		public string PageName { get; set; }

        private NavigateType _navigationType;
        [DataMember]
        public NavigateType NavigationType
        {
            get { return _navigationType; }
            set
            {
                _navigationType = value;
                // Choosing NewWindow turns the MVC handler into a dialog; changing the type back
                // later does not reset IsDialog.
                if (this.MvcActionHandler != null && _navigationType == NavigateType.NewWindow)
                {
                    MvcActionHandler.IsDialog = true;
                }
            }
        }

        private ChromeSetting? newWindowStyle;
        /// <summary>
        /// The style is read from PortalSettings on first access and cached; it is not a
        /// DataMember, so it is not serialized.
        /// </summary>
        public ChromeSetting NewWindowStyle
        {
            get
            {
                if (!newWindowStyle.HasValue)
                    newWindowStyle = ModuleSettingsAccessor<PortalSettings>.GetSettings().NewWindowStyle;
                return newWindowStyle.Value;
            }
            set { this.newWindowStyle = value; }
        }

		[DataMember]
		public DataPair[] PageParameters { get; set; }

		/// <summary>
		/// Returning a NavigateActionHeader lets the type check in FillActionHeader succeed.
		/// </summary>
		protected override ActionHeader BuildActionHeader()
		{
			return new NavigateActionHeader();
		}

		protected override ActionHeader FillActionHeader(ActionHeader actionHeader)
		{
			base.FillActionHeader(actionHeader);
			// Ni joins folder, page and a mode code: NewWindow gives "1", Portal "2", anything
			// else "0", so FolderId F1 with PageName Home in a new window gives "F1|Home|1"; a
			// null PageName leaves an empty segment, as in "F1||0".
			if (actionHeader is NavigateActionHeader)
			{
				((NavigateActionHeader)actionHeader).Ni = string.Join("|", FolderId, PageName, NavigationType == NavigateType.NewWindow ? "1" : (NavigationType == NavigateType.Portal ? "2" : "0"));
				((NavigateActionHeader)actionHeader).PageParameters = PageParameters;
				// A header Url is built only for new-window navigation; other types leave it
				// untouched.
				if (NavigationType == NavigateType.NewWindow)
				{
					StringBuilder url = new StringBuilder();
					url.AppendFormat("?folderId={0}", FolderId);
					// Blank or whitespace page names are left out of the query.
					if (!string.IsNullOrWhiteSpace(PageName))
					{
						url.AppendFormat("&PageName={0}", System.Uri.EscapeUriString(PageName));
					}
					// The "G" format writes the enum member's name, as in "&Chrome=SomeStyle".
					url.AppendFormat("&Chrome={0}", NewWindowStyle.ToString("G"));
                    if (PageParameters != null)
                    {
                        foreach (DataPair pair in PageParameters)
                        {
                            // Each parameter becomes "&name=value", with both parts path-encoded.
                            // Values that are not strings are passed to the encoder as null.
                            url.AppendFormat("&{0}={1}", HttpUtility.UrlPathEncode(pair.Name), HttpUtility.UrlPathEncode(pair.OutputValue as string));
                        }
                    }

					((NavigateActionHeader)actionHeader).Url = url.ToString();
				}
			}

			return actionHeader;
		}
	}
}
