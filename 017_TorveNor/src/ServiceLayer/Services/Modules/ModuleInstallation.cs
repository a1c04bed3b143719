/*
 * Holds module state as extension data on a folder. Each field is marked for the ORM, and each is
 * exposed through a DataMember property for data contract serialization. ModuleFolderBehavior
 * reads the IsInstalled and IsImported flags to choose the module actions, and it reads the name,
 * version and compile details to build its description. GetFromFolder is the checked way to fetch
 * this data, because it never returns null.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Modules
{
    /// <summary>
    /// Stores the installation data for a module.  This is stored on the folder itself.
    /// </summary>
    [DataContract]
    [ExtensionForType(typeof(Folder.Folder))]
    public class ModuleInstallation : AbstractEntityExtensionData
    {
        /// <summary>
        /// Exposed as PackageLastModified, so the field name and the property name differ.
        /// </summary>
        [ORMField]
        private DateTime lastModified;
        [ORMField]
        private long packageSize;
        [ORMField]
        private bool isInstalled;
        [ORMField]
        private bool isImported;
        [ORMField]
        private string moduleName;
        [ORMField]
        private string moduleDesc;
        [ORMField]
        private string version;
        /// <summary>
        /// Stays at DateTime.MinValue until assigned, and ModuleFolderBehavior hides the compile
        /// date while it does.
        /// </summary>
        [ORMField]
        private DateTime moduleCompiledOnDate;
        [ORMField]
        private string moduleCompiledOnServer;
        [ORMField]
        private string moduleUrl;
        [ORMField]
        private string moduleImageUrl;
        /// <summary>
        /// Leaves every field at its default: both flags false, strings null, dates
        /// DateTime.MinValue and size zero.
        /// </summary>
        public ModuleInstallation()
        { }
        /// <summary>
        /// Sets only the name and the imported flag, so IsInstalled starts false until set
        /// separately.
        /// </summary>
        public ModuleInstallation(string moduleName, bool isImported) 
        {
            this.moduleName = moduleName;
            this.isImported = isImported;
        }

        [DataMember]
        public bool IsInstalled
        {
            get { return isInstalled; }
            set { this.isInstalled = value; }
        }

        [DataMember]
        public bool IsImported
        {
            get { return isImported; }
            set { this.isImported = value; }
        }

        [DataMember]
        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }

        [DataMember]
        public string ModuleDesc
        {
            get { return moduleDesc; }
            set { moduleDesc = value; }
        }
        
        [DataMember]
        public DateTime PackageLastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }

        [DataMember]
        public long PackageSize
        {
            get { return packageSize; }
            set { packageSize = value; }
        }
        [DataMember]
        public string Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }
        [DataMember]
        public DateTime ModuleCompiledOnDate
        {
            get
            {
                return moduleCompiledOnDate;
            }

            set
            {
                moduleCompiledOnDate = value;
            }
        }
        [DataMember]
        public string ModuleCompiledOnServer
        {
            get
            {
                return moduleCompiledOnServer;
            }

            set
            {
                moduleCompiledOnServer = value;
            }
        }
        [DataMember]
        public string ModuleUrl
        {
            get
            {
                return moduleUrl;
            }

            set
            {
                moduleUrl = value;
            }
        }
        [DataMember]
        public string ModuleImageUrl
        {
            get
            {
                return moduleImageUrl;
            }

            set
            {
                moduleImageUrl = value;
            }
        }
        /// <summary>
        /// Always false, whatever the installation state.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Unlike GetExtensionData, whose null result callers check for, this throws instead of
        /// returning null. A null folder raises ArgumentNullException, and a folder without
        /// installation data raises LoggedException carrying the folder ID.
        /// </summary>
        internal static ModuleInstallation GetFromFolder(Folder.Folder folder)
        {
            if (folder == null)
                throw new ArgumentNullException(nameof(folder));
            ModuleInstallation installation = folder.GetExtensionData<ModuleInstallation>();
            if (installation == null)
            {
                throw new LoggedException("ModuleInstallation does not exist for the folder with Id: " + folder.FolderID);
            }
            return installation;
        }
    }
}
