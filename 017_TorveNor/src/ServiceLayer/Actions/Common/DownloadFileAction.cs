/*
 * Provides file downloads through one of three server callbacks: a single-entity file, a
 * multi-entity file or a file reference. Each constructor stores one callback together with the
 * file description, attaches the CLI, Silverlight and MVC handlers, and sets RefreshScope to None.
 * The caller must use the method that matches the callback. The two ProcessMultiple overloads
 * return FileData after passing the callback result through
 * CheckAndChangeValue.ChangeToClientValue, while ProcessFileReference returns the reference
 * directly.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.FileReference;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class DownloadFileAction : BaseActionType
    {
        #region FIELDS

        /// <summary>
        /// Description serialized as FileInfo; the three callbacks below are not serialized.
        /// </summary>
        FileInfoData fileInfo;
        /// <summary>
        /// At most one of these three is assigned, depending on the constructor used; the other two
        /// stay null.
        /// </summary>
        readonly InvokeServiceMethodWithReturn< FileData> invokeServiceMethod;
        readonly InvokeMultipleServiceMethodWithReturn<FileData> invokeMultipleServiceMethod;
        readonly InvokeServiceMethodWithReturn<FileReference> invokeServiceMethodForFileReference;
        #endregion

        #region CONSTRUCTORS

        public DownloadFileAction(
            string name, string description, InvokeMultipleServiceMethodWithReturn<FileData> invokeMultipleServiceMethod,
            FileInfoData fileInfo)
            : this(name, description, null, invokeMultipleServiceMethod, fileInfo)
        { }

        private readonly TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler cliHandler = new TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler("Decisions.CLI.Host.Actions.Common.DownloadFileActionHandler");

        public DownloadFileAction(
            string name, string description, string category, InvokeMultipleServiceMethodWithReturn<FileData> invokeMultipleServiceMethod,
            FileInfoData fileInfo)
            : base(name, description, category)
        {
            this.fileInfo = fileInfo;
            this.invokeMultipleServiceMethod = invokeMultipleServiceMethod;

            base.CLIActionHandler = cliHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DownloadFileActionHandler");
            MvcActionHandler = new MvcActionHandler("DownloadFileActionHandler", false);
            RefreshScope = ActionRefreshScope.None;
        }

        /// <summary>
        /// File-reference form: the delegate, though named invokeMultipleServiceMethod, is stored
        /// as the reference callback that ProcessFileReference uses.
        /// </summary>
        public DownloadFileAction(
            string name, string description, string category, InvokeServiceMethodWithReturn<
                FileReference> invokeMultipleServiceMethod, FileInfoData fileInfo, bool useFileReference)
            : base(name, description, category)
        {
            this.fileInfo = fileInfo;
            this.invokeServiceMethodForFileReference = invokeMultipleServiceMethod;

            base.CLIActionHandler = cliHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DownloadFileActionHandler");
            MvcActionHandler = new MvcActionHandler("DownloadFileActionHandler", false);
            RefreshScope = ActionRefreshScope.None;
        }

        public DownloadFileAction(
            string name, string description, InvokeServiceMethodWithReturn<FileData> invokeServiceMethod,
            FileInfoData fileInfo)
            : this(name, description, null, invokeServiceMethod, fileInfo)
        { }

        /// <summary>
        /// Single-entity form; its callback is the one read by ProcessMultiple(context, entityID).
        /// </summary>
        public DownloadFileAction(
            string name, string description, string category, InvokeServiceMethodWithReturn<FileData> invokeServiceMethod,
            FileInfoData fileInfo)
            : base(name, description, category)
        {
            this.fileInfo = fileInfo;
            this.invokeServiceMethod = invokeServiceMethod;

            base.CLIActionHandler = cliHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DownloadFileActionHandler");
            MvcActionHandler = new MvcActionHandler("DownloadFileActionHandler", false);
            RefreshScope = ActionRefreshScope.None;
        }

        #endregion

        #region PROPERTIES

        [DataMember]
        public FileInfoData FileInfo
        {
            get { return fileInfo; }
            set { fileInfo = value; }
        }

        /// <summary>
        /// No constructor sets this, so it is false unless assigned afterwards.
        /// </summary>
        [DataMember]
        public bool SuggestFileName { get; set; }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Needs the single-entity callback, which only the
        /// InvokeServiceMethodWithReturn&lt;FileData&gt; constructors assign. The as cast yields
        /// null when the converted value is not FileData.
        /// </summary>
        public FileData ProcessMultiple(AbstractUserContext context, string entityID)
        {
            return CheckAndChangeValue.ChangeToClientValue(invokeServiceMethod(context, entityID)) as FileData;
        }

        /// <summary>
        /// Needs the multi-entity callback and passes the whole EntityAction array to it in one
        /// call.
        /// </summary>
        public FileData ProcessMultiple(AbstractUserContext context, EntityAction[] entities )
        {
            return CheckAndChangeValue.ChangeToClientValue(invokeMultipleServiceMethod(context,entities)) as FileData;
        }

        /// <summary>
        /// Returns null rather than throwing when the action was built without a reference
        /// callback.
        /// </summary>
        public FileReference ProcessFileReference(AbstractUserContext context, string entityID)
        {
            if (invokeServiceMethodForFileReference != null)
            {
                return invokeServiceMethodForFileReference(context, entityID);
            }

            return null;
        }

        #endregion
    }
}
