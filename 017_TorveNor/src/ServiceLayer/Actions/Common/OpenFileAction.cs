/*
 * Declares a DownloadFileAction variant that opens the file instead. Its constructors accept
 * either a FileReference or a FileData service method, with an optional category. Each constructor
 * sets the CLI, Silverlight and MVC handlers by the name OpenFileActionHandler.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Web;
using System.CodeDom.Compiler;

using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class OpenFileAction : DownloadFileAction
	{
		#region Constructors

		/// <summary>
		/// The FileReference overload has no category and passes true as the final base argument,
		/// which the FileData constructors do not.
		/// </summary>
		public OpenFileAction( string name, string description, InvokeServiceMethodWithReturn<FileReference> invokeServiceMethod ) :
            base(name, description, null, invokeServiceMethod, null, true)
		{
			// The cliHandler field initializer has already run by this point, so the handler is
			// never null here.
			this.CLIActionHandler = cliHandler;

			this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("OpenFileActionHandler");
			this.MvcActionHandler = new MvcActionHandler("OpenFileActionHandler", true);
		}
		/// <summary>
		/// This overload chains with a null category into the four-argument FileData constructor.
		/// </summary>
		public OpenFileAction( string name, string description, InvokeServiceMethodWithReturn<FileData> invokeServiceMethod )
			: this( name, description, null, invokeServiceMethod ) { }

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Each instance builds its own CLI handler by type name.
		/// </summary>
		readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.OpenFileActionHandler");

		#endregion Properties

		/// <summary>
		/// This constructor repeats the handler setup because it calls the base constructor
		/// directly instead of chaining.
		/// </summary>
		public OpenFileAction( string name, string description, string category, InvokeServiceMethodWithReturn<FileData> invokeServiceMethod ) :
			base( name, description, category, invokeServiceMethod, null )
		{
			this.CLIActionHandler = cliHandler;

			this.SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName( "OpenFileActionHandler" );
			this.MvcActionHandler = new MvcActionHandler("OpenFileActionHandler", true);
		}
	}
}
