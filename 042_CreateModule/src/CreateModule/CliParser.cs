/*
 * Holds the settings for building one module, split into general settings, resource lists and
 * client-generation settings. OptionProperty attributes name the command-line switch that
 * OptionsMapper copies into each property, and properties without one must be set in code. Array
 * getters return an empty array when nothing was set, so callers can enumerate without null
 * checks. Clients and Resources are created on first read, which lets OptionsMapper walk into them
 * and fill their own switches.
 */
using System;


namespace CreateModule
{
    [Serializable]
    public class CreateModuleInfo
    {
        private string[] dependencies;
        private string version;
        private int? maxDegreeOfParallelism;

        private ModuleClientGenerationInfo clients;
        public ModuleClientGenerationInfo Clients
        {
            get
            {
                // Creating the object on first read means the getter never returns null unless a
                // caller has assigned null through the setter.
                if (this.clients == null)
                    this.clients = new ModuleClientGenerationInfo();
                return this.clients;
            }
            set { this.clients = value; }
        }

        private ModuleResources resources;
        public ModuleResources Resources
        {
            get
            {
                if (this.resources == null)
                    this.resources = new ModuleResources();
                return this.resources;
            }
            set { this.resources = value; }
        }

        [OptionProperty("-refmodules")]
        public string[] Dependencies
        {
            // A fresh empty array is returned on each call while the field is null, so writing
            // elements into the result stores nothing.
            get { return this.dependencies ?? new string[] { }; }
            set { this.dependencies = value; }
        }

        [OptionProperty("-version")]
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// Stays null when "-parallel" is absent, and OptionsMapper also sets it to null when the
        /// switch value is not an integer.
        /// </summary>
        [OptionProperty("-parallel")]
        public int? MaxDegreeOfParallelism
        {
            get { return this.maxDegreeOfParallelism; }
            set { this.maxDegreeOfParallelism = value; }
        }

        /// <summary>
        /// Unlike the attributed properties, OptionsMapper does not fill this because it has no
        /// switch name.
        /// </summary>
        private string outputDirectory;
        public string OutputDirectory
        {
            get { return this.outputDirectory; }
            set { this.outputDirectory = value; }
        }

        /// <summary>
        /// Not bound to a switch; the client generator uses it to build output names such as
        /// "&lt;ModuleName&gt;.ServicesClients.SL.dll".
        /// </summary>
        private string moduleName;
        public string ModuleName
        {
            get { return this.moduleName; }
            set { this.moduleName = value; }
        }

        /// <summary>
        /// Has no backing field, no empty-array default and no switch, so it stays null unless
        /// assigned in code.
        /// </summary>
        public string[] DependsOn { get; set; }
    }

    [Serializable]
    public class ModuleResources
    {
        private string[] servicesDlls;
        private string[] cliDlls;
        private string[] webDlls;
        private string[] webPages;
        private string[] mvcDlls;
        private string[] mvcViews;
        private string[] mvcScripts;
        private string[] mvcStyles;
        private string[] silverlightDlls;
        private string[] componentsDlls;
        private string[] agentDlls;
        private string[] objectsToImport;
        private string[] msSqlScript;
        private string[] azureScript;
        private string[] fileResources;
        private string[] dllResources;
        private string[] jsClients;

        /// <summary>
        /// The client generator requires at least one entry here and throws if the list is empty.
        /// </summary>
        [OptionProperty("-services")]
        public string[] ServicesDlls
        {
            get { return this.servicesDlls ?? new string[] { }; }
            set { this.servicesDlls = value; }
        }

        [OptionProperty("-clilibs")]
        public string[] CliDlls
        {
            get { return this.cliDlls ?? new string[] { }; }
            set { this.cliDlls = value; }
        }

        [OptionProperty("-weblibs")]
        public string[] WebDlls
        {
            get { return this.webDlls ?? new string[] { }; }
            set { this.webDlls = value; }
        }

        [OptionProperty("-webpages")]
        public string[] WebPages
        {
            get { return this.webPages ?? new string[] { }; }
            set { this.webPages = value; }
        }

        [OptionProperty("-mvclibs")]
        public string[] MvcDlls
        {
            get { return this.mvcDlls ?? new string[] { }; }
            set { this.mvcDlls = value; }
        }

        [OptionProperty("-mvcviews")]
        public string[] MvcViews
        {
            get { return this.mvcViews ?? new string[] { }; }
            set { this.mvcViews = value; }
        }

        [OptionProperty("-mvcscripts")]
        public string[] MvcScripts
        {
            get { return this.mvcScripts ?? new string[] { }; }
            set { this.mvcScripts = value; }
        }

        [OptionProperty("-mvcstyles")]
        public string[] MvcStyles
        {
            get { return this.mvcStyles ?? new string[] { }; }
            set { this.mvcStyles = value; }
        }

        /// <summary>
        /// The switch name is lowercase while the property name uses capitals, because
        /// OptionsMapper matches on the attribute value and not on the property name.
        /// </summary>
        [OptionProperty("-jsclients")]
        public string[] JSClients
        {
            get { return this.jsClients ?? new string[] { }; }
            set { this.jsClients = value; }
        }

        [OptionProperty("-sllibs")]
        public string[] SilverlightDlls
        {
            get { return this.silverlightDlls ?? new string[] { }; }
            set { this.silverlightDlls = value; }
        }

        [OptionProperty("-compslibs")]
        public string[] ComponentsDlls
        {
            get { return this.componentsDlls ?? new string[] { }; }
            set { this.componentsDlls = value; }
        }

        /// <summary>
        /// This should be true if module doesn't have Components because it uses Silverlight components and codeBundles from other modules
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool NoComponents { get; set; }

        /// <summary>
        /// Every option-bound array here follows the same rule: a null field reads as an empty
        /// array.
        /// </summary>
        [OptionProperty("-agentlibs")]
        public string[] AgentDlls
        {
            get { return this.agentDlls ?? new string[] { }; }
            set { this.agentDlls = value; }
        }

        [OptionProperty("-objects")]
        public string[] ObjectsToImport
        {
            get { return this.objectsToImport ?? new string[] { }; }
            set { this.objectsToImport = value; }
        }

        [OptionProperty("-mssql")]
        public string[] MsSqlScript
        {
            get { return this.msSqlScript ?? new string[] { }; }
            set { this.msSqlScript = value; }
        }

        [OptionProperty("-azure")]
        public string[] AzureScript
        {
            get { return this.azureScript ?? new string[] { }; }
            set { this.azureScript = value; }
        }

        [OptionProperty("-fileresources")]
        public string[] FileResources
        {
            get { return this.fileResources ?? new string[] { }; }
            set { this.fileResources = value; }
        }
    }

    [Serializable]
    public class ModuleClientGenerationInfo
    {
        private string[] references;
        private string[] slreferences;
        private string[] netreferences;

        /// <summary>
        /// Required by GenerateModuleNetClients, which throws when this is null or empty.
        /// </summary>
        public string DotNetFrontendFrameworkDll { get; set; }
        /// <summary>
        /// Required by GenerateModuleSilverlightClients, together with SLCoreDll and
        /// SilverLightsSDKAssembliesPath.
        /// </summary>
        public string SLFrontendFrameworkDll { get; set; }
        public string DotNetCoreDll { get; set; }
        public string SLCoreDll { get; set; }
        public string SilverLightDlls { get; set; }
        public bool CopyReferenceToModule { get; set; }
        public string SilverLightsSDKAssembliesPath { get; set; }

        /// <summary>
        /// These references are used by both the Silverlight and the .NET generation paths.
        /// </summary>
        [OptionProperty("-reference")]
        public string[] References
        {
            get { return this.references ?? new string[] { }; }
            set { this.references = value; }
        }

        /// <summary>
        /// Used only by Silverlight generation, where they are combined with References.
        /// </summary>
        [OptionProperty("-slreference")]
        public string[] SLReferences
        {
            get { return this.slreferences ?? new string[] { }; }
            set { this.slreferences = value; }
        }

        /// <summary>
        /// Used only by .NET generation, where they are combined with References.
        /// </summary>
        [OptionProperty("-netreference")]
        public string[] NetReferences
        {
            get { return this.netreferences ?? new string[] { }; }
            set { this.netreferences = value; }
        }
    }
}
