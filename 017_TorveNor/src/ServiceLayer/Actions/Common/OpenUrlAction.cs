/*
 * Defines an action that opens a URL with window size, chrome, relative-path and session flags.
 * Every constructor chains into the nine-argument one, which stores the values and attaches the
 * handlers. Unlisted arguments default to no category, height 300, width 400, no chrome, not
 * relative and no session.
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
	public class OpenUrlAction : BaseActionType
	{
		#region Constructors

        /// <summary>
        /// The defaults are passed as height 300 and width 400, in that order.
        /// </summary>
        public OpenUrlAction(string name, string description, string url)
			: this( name, description, null, url, 300, 400, false ) { }

        /// <summary>
        /// This overload sets the relative and session flags but keeps the default size and no
        /// chrome.
        /// </summary>
        public OpenUrlAction(string name, string description, string url, bool isRelative, bool includeSession)
			: this( name, description, null, url, isRelative, includeSession, 300, 400, false ) { }

        /// <summary>
        /// Callers that give a size and chrome get an absolute URL with no session flag.
        /// </summary>
        public OpenUrlAction(string name, string description, string category, string url, int height, int width, bool hasChrome)
			: this( name, description, category, url, false, false, height, width, hasChrome )
		{
		}

        public OpenUrlAction(string name, string description, string category, string url)
			: this( name, description, category, url, false, false, 300, 400, false ) { }

        /// <summary>
        /// This is the categorized form of the flag overload, with the same size defaults.
        /// </summary>
        public OpenUrlAction(string name, string description, string category, string url, bool isRelative, bool includeSession)
			: this( name, description, category, url, isRelative, includeSession, 300, 400, false ) { }


		/// <summary>
		/// The handler fields are created for each instance and are assigned in the constructor
		/// below.
		/// </summary>
		readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.OpenUrlActionHandler");

		readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.OpenUrlActionHandler");

		private readonly MvcActionHandler mvcHandler = new MvcActionHandler("OpenUrlActionHandler", false);

        /// <summary>
        /// All other constructors end here, so any new property must be set in this one.
        /// </summary>
        public OpenUrlAction(string name, string description, string category, string url, bool isRelative, bool includeSession, int height, int width, bool hasChrome)
			: base( name, description, category )
        {
            this.url = url;
            this.IsRelative = isRelative;
            this.IncludeSession = includeSession;
            this.Height = height;
            this.Width = width;
            this.HasChrome = hasChrome;

			this.CLIActionHandler = cliHandler;
			this.WebFormActionHandler = webHandler;

			this.SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName( "OpenUrlActionHandler" );
			this.MvcActionHandler = mvcHandler;
		}

		#endregion Constructors

		#region Properties
		#region IsRelative

		[DataMember]
		public bool IsRelative { get; set; }

		#endregion IsRelative

		#region IncludeSession

		[DataMember]
		public bool IncludeSession { get; set; }

		#endregion IncludeSession

		#region Url

		/// <summary>
		/// Url is a plain backing-field property; it is stored exactly as passed, with no checks.
		/// </summary>
		private string url;
		[DataMember]
		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		#endregion Url

		#region Height

		[DataMember]
		public int Height { get; set; }

		#endregion Height

		#region Width

		[DataMember]
		public int Width { get; set; }

		#endregion Width

		#region HasChrome

		[DataMember]
		public bool HasChrome { get; set; }

		#endregion HasChrome
		#endregion Properties
	}
}
