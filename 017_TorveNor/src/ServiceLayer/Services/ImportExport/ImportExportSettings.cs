using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// How objects are exported: where the files go (per module, or the default directory), how
    /// the files are named, and which dependency types are never exported with an object.
    /// </summary>
    [DataContract]
    [ORMEntity("import_export_settings")]
    public class ImportExportSettings : AbstractModuleSettings
    {
        [ORMField]
        private string defaultExportDirectory;

        [ORMField]
        private bool makeSubdirectoryModuleInDefaultExportDirectory;

        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private ExportToDirectory[] exportToDirectories;

        [ORMField]
        private bool includeNameInExportName;

        [ORMField]
        private TypeInclusion typeInclusionPolicy;

        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] ignoredDependencyTypeNames;

        [DataMember]
        [PropertyClassification(new string[] { "Export Directories" }, "Default Export Directory", 0)]
        public string DefaultExportDirectory
        {
            get { return defaultExportDirectory; }
            set { defaultExportDirectory = value; }
        }

        /// <summary>
        /// Puts each module in a subdirectory of its name under the default directory.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Export Directories" }, "Make Module Subdirectory In Default Export Directory", 1)]
        public bool MakeSubdirectoryModuleInDefaultExportDirectory
        {
            get { return makeSubdirectoryModuleInDefaultExportDirectory; }
            set { makeSubdirectoryModuleInDefaultExportDirectory = value; }
        }

        /// <summary>
        /// Directories of particular modules; they win over the default directory.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Export Directories" }, "Module Export Directories", 2)]
        public ExportToDirectory[] ExportToDirectories
        {
            get { return exportToDirectories; }
            set { exportToDirectories = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "File Names" }, "Include Name In Export Name", 0)]
        public bool IncludeNameInExportName
        {
            get { return includeNameInExportName; }
            set { includeNameInExportName = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "File Names" }, "Type In Export Name", 1)]
        public TypeInclusion TypeInclusionPolicy
        {
            get { return typeInclusionPolicy; }
            set { typeInclusionPolicy = value; }
        }

        /// <summary>
        /// Short type names (Type.Name) of dependencies that are never exported with an object.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Dependencies" }, "Ignored Dependency Type Names", 0)]
        public string[] IgnoredDependencyTypeNames
        {
            get { return ignoredDependencyTypeNames; }
            set { ignoredDependencyTypeNames = value; }
        }

        public override void BeforeSave()
        {
            EntityName = "Import Export Settings";

            base.BeforeSave();
        }
    }
}
