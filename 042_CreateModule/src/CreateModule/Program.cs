/*
 * Builds a module package, or generates service client assemblies from service dlls, driven from
 * the command line. Main registers an assembly resolver and hands the arguments to Run. Run parses
 * them into an options dictionary and may load an XML build file, rebasing its relative resource
 * paths and filling $(name) placeholders from option values. It then resolves client framework
 * paths and module dependencies and runs the first mode switch it finds. CreateModule stages
 * resources in a temporary directory, generates clients there, writes Module.xml and, when there
 * are Silverlight dlls, Components.xml, then zips everything into the output directory. Warnings
 * collect in one shared list and fail the run only when -failifwarning is given.
 */
using Decisions.CLI.Host.Utilities;
using ZenreLia.ServicesClients;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Reflection;

using System.Diagnostics;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Module;

namespace CreateModule
{
    class Program
    {
        /// <summary>
        /// Mode switches. Run checks them in this order: runtime assembly, .Net clients,
        /// Silverlight clients, JavaScript clients, all clients, module. If several are passed,
        /// only the first in that order is acted on. Each takes the module name as its first value,
        /// except the runtime-assembly switch, which takes the assembly path.
        /// </summary>
        private const string PARAMETER_BUILD = "-buildmodule";
        private const string PARAMETER_BUILD_NET_CLIENT = "-buildnetclients";
        private const string PARAMETER_BUILD_SL_CLIENT = "-buildslclients";
        private const string PARAMETER_BUILD_JS_CLIENT = "-buildjsclients";
        private const string PARAMETER_BUILD_CLIENTS = "-buildclients";
        private const string PARAMETER_BUILD_RUNTIME_ASSEMBLY_CLIENTS = "-buildruntimeassemblyclients";

        /// <summary>
        /// Run tests this switch with ContainsKey rather than HasValue, so the bare switch without
        /// a value is enough to make collected warnings fatal.
        /// </summary>
        private const string NEXT_VER_PARAMETER_NAME_FAIL_ON_WARNING = "-failifwarning";
        /// <summary>
        /// Resource source options. The usage text documents each as taking one or more file
        /// patterns, and the matching CreateModuleInfo resource arrays are what TransformResources
        /// and CopyResources work on.
        /// </summary>
        private const string NEXT_VER_OPTION_SERVICES = "-services";
        private const string NEXT_VER_OPTION_CLIENT_LIB = "-clilibs";
        private const string NEXT_VER_OPTION_SILVERLIGHT_LIB = "-sllibs";
        private const string NEXT_VER_OPTION_COMPONENTS = "-compslibs";
        private const string NEXT_VER_OPTION_WEB_LIB = "-weblibs";
        private const string NEXT_VER_OPTION_WEB_PAGES = "-webpages";
        private const string NEXT_VER_OPTION_AGENT_LIB = "-agentlibs";
        private const string NEXT_VER_OPTION_SCRIPTS = "-scripts";
        private const string NEXT_VER_OPTION_MS_SQL = "-mssql";
        private const string NEXT_VER_OPTION_MY_SQL = "-mysql";
        private const string NEXT_VER_OPTION_AZURE_SQL = "-azure";
        private const string NEXT_VER_OPTION_OBJECTS = "-objects";
        private const string NEXT_VER_OPTION_REFERENCED_MODULES = "-refmodules";
        /// <summary>
        /// Run seeds this option from the decbuildmulticore environment variable before it parses
        /// the arguments, so an explicit -parallel argument replaces the environment value.
        /// </summary>
        private const string NEXT_VER_OPTION_PARALLEL = "-parallel";

        /// <summary>
        /// File name, with no extension, written into the staged ServiceClientDlls folder. It lists
        /// the data types returned by .Net client generation, one per line.
        /// </summary>
        private const string MODULE_DATATYPES_FILENAME = "Module.DataTypes";

        /// <summary>
        /// Shared by every static method here; error paths log through it before turning failures
        /// into exit codes or ToolExceptions.
        /// </summary>
        static TorveNor.Log log = new TorveNor.Log(typeof(Program));

        /// <summary>
        /// Returns 0 when no arguments are given (after printing usage) or when Run finishes.
        /// Returns 1 for the three tool exception types. Exceptions of other types, such as one
        /// thrown while parsing arguments before Run enters its try block, are not caught here.
        /// </summary>
        static int Main(string[] args)
        {
            // Registered before any other work so it is in place for every assembly load that
            // follows. The AddCustomDirectory and SharedDirectoryBase calls further down feed the
            // same AssemblyHandling class.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyHandling.AssembyResolve);

            ShowHeader();
            // With no arguments at all, the tool only prints the header and usage and reports
            // success.
            if (args.Length == 0)
            {
                ShowUsage();
            }
            else
            {
                try
                {
                    Run(args);
                }
                catch (WarningsException warningE)
                {
                    // Run raises WarningsException only after the build and cleanup have finished
                    // and -failifwarning was present, so the output may already exist even though
                    // the exit code is 1.
                    log.Error(warningE, string.Format("Error : Warnings where found. (and {0} was passed in)", NEXT_VER_PARAMETER_NAME_FAIL_ON_WARNING));
                    Console.WriteLine("Error : Warnings where found. (and {0} was passed in)", NEXT_VER_PARAMETER_NAME_FAIL_ON_WARNING);

                    return 1;
                }
                catch (InvalidSyntaxException e)
                {
                    // Logs the exception message together with the raw command line, then prints
                    // usage, because this failure points at the arguments rather than at the
                    // files.
                    log.Error(e, string.Format("Error : Invalid syntax. \r\nMessage : {0}\r\nArgs : {1}", e.Message, string.Join(" ", args ?? new string[0])));
                    ShowUsage();
                    return 1;
                }
                catch (ToolException e)
                {
                    // Run builds ToolException messages as ready-to-print text, mostly prefixed
                    // with "Error : ", so only the message is written to the console. A blank line
                    // follows it.
                    log.Error(e);
                    if( e.Message != null )
                        Console.WriteLine(e.Message);
                    Console.WriteLine();
                    return 1;
                }
            }
            return 0;
        }

        private static void ShowHeader()
        {
            Console.WriteLine();
            Console.WriteLine("Modules Builder Command-Line Tool");
            Console.WriteLine();
        }

        /// <summary>
        /// Prints the syntax of each mode and of the source options. A &lt;source&gt; is one or
        /// more patterns whose file-name part may use ? and * wildcards, as GetResources expands
        /// them.
        /// </summary>
        private static void ShowUsage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine();
            Console.WriteLine(@"CreateModule.exe {0} <moduleName> -output <outputDirectory> [-resourcetype <source>] [-buildfile <file>] -sdk <path>",PARAMETER_BUILD);
            Console.WriteLine();
            Console.WriteLine(@"CreateModule.exe {0} <moduleName> -output <outputDirectory> -services <source> [-buildfile <file>] -sdk <path>",PARAMETER_BUILD_NET_CLIENT);
            Console.WriteLine();
            Console.WriteLine(@"CreateModule.exe {0} <moduleName> -output <outputDirectory> -services <source> [-buildfile <file>] -sdk <path>",PARAMETER_BUILD_SL_CLIENT);
            Console.WriteLine();
            Console.WriteLine(@"CreateModule.exe {0} <moduleName> -output <outputDirectory> -services <source> [-buildfile <file>] -sdk <path>", PARAMETER_BUILD_CLIENTS);
            Console.WriteLine();
            Console.WriteLine(@"CreateModule.exe {0} <assemblyPath> -output <outputDirectory> [-buildfile <file>] -sdk <path>", PARAMETER_BUILD_RUNTIME_ASSEMBLY_CLIENTS);
            
            Console.WriteLine();

            Console.WriteLine("	<source> : [<pattern0>, <pattern1>, ..., <patternN>]");

            Console.WriteLine();
            Console.WriteLine();

            Console.WriteLine("	Sources:");

			Console.WriteLine();
            Console.WriteLine("		{0} <source>	:   includes services dlls", NEXT_VER_OPTION_SERVICES);
            Console.WriteLine("		{0} <source>	:   includes cli dlls", NEXT_VER_OPTION_CLIENT_LIB);
            Console.WriteLine("		{0} <source>	:   includes silverlight dlls", NEXT_VER_OPTION_SILVERLIGHT_LIB);
            Console.WriteLine("		{0} <source>	:   includes components dlls", NEXT_VER_OPTION_COMPONENTS);
            Console.WriteLine("		{0} <source>	:   includes web dlls", NEXT_VER_OPTION_WEB_LIB);
            Console.WriteLine("		{0} <source>	:   includes web pages files", NEXT_VER_OPTION_WEB_PAGES);
            Console.WriteLine("		{0} <source>	:   includes agent dlls", NEXT_VER_OPTION_AGENT_LIB);
            Console.WriteLine("		{0} <source>	:   includes scripts", NEXT_VER_OPTION_SCRIPTS);
            Console.WriteLine("		{0} <source>	:   includes sql scripts", NEXT_VER_OPTION_MS_SQL);
            Console.WriteLine("		{0} <source>	:   includes sql scripts", NEXT_VER_OPTION_MY_SQL);
            Console.WriteLine("		{0} <source>	:   includes sql scripts", NEXT_VER_OPTION_AZURE_SQL);
            Console.WriteLine("		{0} <source>	:   includes objects to import", NEXT_VER_OPTION_OBJECTS);
            Console.WriteLine();
            Console.WriteLine("	Modules Dependencies:");
            Console.WriteLine();
            Console.WriteLine("		{0} <moduledir1> <moduledir2>...<moduledirN> 	:   referenced modules", NEXT_VER_OPTION_REFERENCED_MODULES);
            Console.WriteLine();
            Console.WriteLine("	More Options:");
            Console.WriteLine();
            Console.WriteLine("		{0} 		:   fail is there's any warning", NEXT_VER_PARAMETER_NAME_FAIL_ON_WARNING);

            Console.WriteLine();

            Console.WriteLine();
        }

        /// <summary>
        /// Deserializes a CreateModuleInfo from the XML build file. Resource paths in it may be
        /// relative and may contain $(name) placeholders; Run adjusts both after this returns.
        /// </summary>
        private static CreateModuleInfo ReadBuildInfo(string buildFile)
        {
            if (buildFile == null) throw new ArgumentNullException("buildFile");

            // A missing build file raises a plain Exception; Run's generic handler logs it and
            // rethrows it as a ToolException.
            if (!File.Exists(buildFile))
                throw new Exception(string.Format("build file '{0}' does not exist", buildFile));

            Stream buildFileStream = File.OpenRead(buildFile);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CreateModuleInfo));
                return (CreateModuleInfo)serializer.Deserialize(buildFileStream);
            }
            finally
            {
                // The stream is closed even when deserialization throws. A failure while closing
                // is only logged, so it cannot replace the deserialized result or the original
                // exception.
                try
                {
                    buildFileStream.Close();
                }
                catch (Exception e)
                {
                    log.Error(e, string.Format("Error closing file stream for build file '{0}'",buildFile));
                }
            }
        }

        /// <summary>
        /// Fills the client framework dll paths. A single -sdk directory takes precedence: when it
        /// is given, -slsdkdir, -frontendclientsdir and -coreclientsdir are ignored. Example: -sdk
        /// C:\sdk gives C:\sdk\Frontend/.Net\TorveNor.Net.dll.
        /// </summary>
        private static void SetClientsAssemblies(Dictionary<string, Option> options, CreateModuleInfo createInfo)
        {
            if (!options.HasValue("-sdk"))
            {
                // Without -sdk, each of the three directory options is optional and sets only its
                // own paths. Anything left unset stays empty and is reported later by the Validate
                // methods that need it. -slsdkdir is used as the SDK directory itself, while the
                // other two name folders holding the dlls.
                if (options.HasValue("-slsdkdir"))
                    createInfo.Clients.SilverLightsSDKAssembliesPath = options["-slsdkdir"].Values[0];

                if (options.HasValue("-frontendclientsdir"))
                {
                    createInfo.Clients.DotNetFrontendFrameworkDll = Path.Combine(options["-frontendclientsdir"].Values[0], "TorveNor.Net.dll");
                    createInfo.Clients.SLFrontendFrameworkDll = Path.Combine(options["-frontendclientsdir"].Values[0], "TorveNor.SL.dll");
                }

                if (options.HasValue("-coreclientsdir"))
                {
                    createInfo.Clients.DotNetCoreDll = Path.Combine(options["-coreclientsdir"].Values[0], "CoreServicesClients.Net.dll");
                    createInfo.Clients.SLCoreDll = Path.Combine(options["-coreclientsdir"].Values[0], "CoreServicesClients.SL.dll");
                }
            }
            else
            {
                // Only the first value of -sdk is used. For example, -sdk C:\sdk puts the SDK
                // assemblies at C:\sdk\Frontend/Silverlight/Silverlight SDK, and both Silverlight
                // dlls directly under C:\sdk\Frontend/Silverlight.
                string sdkDir = options["-sdk"].Values[0];

                createInfo.Clients.DotNetFrontendFrameworkDll = Path.Combine(Path.Combine(sdkDir, "Frontend/.Net"), "TorveNor.Net.dll");
                createInfo.Clients.DotNetCoreDll = Path.Combine(Path.Combine(sdkDir, "Frontend/.Net"), "CoreServicesClients.Net.dll");

                createInfo.Clients.SLFrontendFrameworkDll = Path.Combine(Path.Combine(sdkDir, "Frontend/Silverlight"), "TorveNor.SL.dll");
                createInfo.Clients.SLCoreDll = Path.Combine(Path.Combine(sdkDir, "Frontend/Silverlight"), "CoreServicesClients.SL.dll");

                createInfo.Clients.SilverLightsSDKAssembliesPath = Path.Combine(sdkDir, "Frontend/Silverlight/Silverlight SDK");
            }
        }

        /// <summary>
        /// Checks the .Net frontend and core client dlls, each first for being set and then for
        /// existing. An unset path raises InvalidSyntaxException; a set path to a missing file
        /// raises a plain Exception, which Run wraps in a ToolException.
        /// </summary>
        private static void ValidateNetClientsAssemblies(CreateModuleInfo createModuleInfo)
        {
            if (string.IsNullOrEmpty(createModuleInfo.Clients.DotNetFrontendFrameworkDll))
                throw new InvalidSyntaxException(string.Format("{0} location must be specified", "TorveNor.Net.dll"));

            if (!File.Exists(createModuleInfo.Clients.DotNetFrontendFrameworkDll))
                throw new Exception(string.Format("File {0} was not found", createModuleInfo.Clients.DotNetFrontendFrameworkDll));

            if (string.IsNullOrEmpty(createModuleInfo.Clients.DotNetCoreDll))
                throw new InvalidSyntaxException(string.Format("{0} location must be specified", "CoreServicesClients.Net.dll"));

            if (!File.Exists(createModuleInfo.Clients.DotNetCoreDll))
                throw new Exception(string.Format("File {0} was not found", createModuleInfo.Clients.DotNetCoreDll));
        }

        /// <summary>
        /// Same checks as the .Net version for the two Silverlight dlls, plus the Silverlight SDK
        /// assemblies path, which must name an existing directory rather than a file.
        /// </summary>
        private static void ValidateSLClientsAssemblies(CreateModuleInfo createModuleInfo)
        {
            if (string.IsNullOrEmpty(createModuleInfo.Clients.SLFrontendFrameworkDll))
                throw new InvalidSyntaxException(string.Format("{0} location must be specified", "TorveNor.SL.dll"));

            if (!File.Exists(createModuleInfo.Clients.SLFrontendFrameworkDll))
                throw new Exception(string.Format("File {0} was not found", createModuleInfo.Clients.SLFrontendFrameworkDll));

            if (string.IsNullOrEmpty(createModuleInfo.Clients.SLCoreDll))
                throw new InvalidSyntaxException(string.Format("{0} location must be specified", "CoreServicesClients.SL.dll"));

            if (!File.Exists(createModuleInfo.Clients.SLCoreDll))
                throw new Exception(string.Format("File {0} was not found", createModuleInfo.Clients.SLCoreDll));

            if (string.IsNullOrEmpty(createModuleInfo.Clients.SilverLightsSDKAssembliesPath))
                throw new InvalidSyntaxException("Silverlight SDK directory must be specified");

            if (!Directory.Exists(createModuleInfo.Clients.SilverLightsSDKAssembliesPath))
                throw new Exception(string.Format("Directory {0} was not found", createModuleInfo.Clients.SilverLightsSDKAssembliesPath));
        }

        /// <summary>
        /// Both platform sets are required because BuildRuntimeAssembly generates .Net and
        /// Silverlight clients in one pass. The output directory must already exist, and the first
        /// value of the runtime-assembly switch must be an existing file.
        /// </summary>
        private static void ValidateBuildRuntimeAssemblyClients(Dictionary<string, Option> options, CreateModuleInfo createModuleInfo)
        {
            ValidateNetClientsAssemblies(createModuleInfo);
            ValidateSLClientsAssemblies(createModuleInfo);

            if (string.IsNullOrEmpty(createModuleInfo.OutputDirectory))
                throw new Exception("Output directory must be specified");

            if (!Directory.Exists(createModuleInfo.OutputDirectory))
                throw new Exception(string.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

            string assemblyPath = options[PARAMETER_BUILD_RUNTIME_ASSEMBLY_CLIENTS].Values[0];
            if (!File.Exists(assemblyPath))
                throw new Exception(string.Format("Assembly '{0}' was not found", assemblyPath));
        }

        /// <summary>
        /// A module only needs the .Net client dlls when services dlls are listed, because
        /// CreateModule generates clients only when staged service assemblies exist. Silverlight
        /// paths are not checked here. All three failures here are plain Exceptions, not
        /// InvalidSyntaxException.
        /// </summary>
        private static void ValidateBuildModule(CreateModuleInfo createModuleInfo)
        {
            if (!ArrayUtilities.IsEmpty(createModuleInfo.Resources.ServicesDlls))
            {
                ValidateNetClientsAssemblies(createModuleInfo);
            }
           
            if (string.IsNullOrEmpty(createModuleInfo.OutputDirectory))
                throw new Exception("Output directory must be specified");

            if (!Directory.Exists(createModuleInfo.OutputDirectory))
                throw new Exception(string.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

            if (string.IsNullOrEmpty(createModuleInfo.ModuleName))
                throw new Exception("Module name directory must be specified");
        }

        /// <summary>
        /// Silverlight client generation needs the Silverlight framework paths, an existing output
        /// directory, a module name and at least one services dll entry. An entry counts even if it
        /// is a pattern that later matches nothing.
        /// </summary>
        private static void ValidateBuildSLClient(CreateModuleInfo createModuleInfo)
        {
            ValidateSLClientsAssemblies(createModuleInfo);

            if (string.IsNullOrEmpty(createModuleInfo.OutputDirectory))
                throw new InvalidSyntaxException("Output directory must be specified");

            if (!Directory.Exists(createModuleInfo.OutputDirectory))
                throw new Exception(string.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

            if (string.IsNullOrEmpty(createModuleInfo.ModuleName))
                throw new InvalidSyntaxException("Module name directory must be specified");

            if( ArrayUtilities.IsEmpty(createModuleInfo.Resources.ServicesDlls) )
                throw new InvalidSyntaxException("At least one service dll must be specified");
        }

        /// <summary>
        /// JavaScript client generation needs neither framework dlls nor a module name, only an
        /// existing output directory and at least one services dll entry.
        /// </summary>
        private static void ValidateBuildJSClient(CreateModuleInfo createModuleInfo)
        {
            if (string.IsNullOrEmpty(createModuleInfo.OutputDirectory))
                throw new InvalidSyntaxException("Output directory must be specified");

            if (!Directory.Exists(createModuleInfo.OutputDirectory))
                throw new Exception(string.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

            if (ArrayUtilities.IsEmpty(createModuleInfo.Resources.ServicesDlls))
                throw new InvalidSyntaxException("At least one service dll must be specified");
        }

        /// <summary>
        /// Requires both the .Net and the Silverlight framework paths even though the all-clients
        /// branch generates .Net and JavaScript clients, so the Silverlight paths must be
        /// configured for that mode as well.
        /// </summary>
        private static void ValidateBuildClients(CreateModuleInfo createModuleInfo)
        {
            ValidateNetClientsAssemblies(createModuleInfo);
            ValidateSLClientsAssemblies(createModuleInfo);

            if (string.IsNullOrEmpty(createModuleInfo.OutputDirectory))
                throw new InvalidSyntaxException("Output directory must be specified");

            if (!Directory.Exists(createModuleInfo.OutputDirectory))
                throw new Exception(string.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

            if (string.IsNullOrEmpty(createModuleInfo.ModuleName))
                throw new InvalidSyntaxException("Module name directory must be specified");

            if (ArrayUtilities.IsEmpty(createModuleInfo.Resources.ServicesDlls))
                throw new InvalidSyntaxException("At least one service dll must be specified");
        }

        /// <summary>
        /// Same checks as the Silverlight variant, but against the .Net framework dlls only.
        /// </summary>
        private static void ValidateBuildNetClient(CreateModuleInfo createModuleInfo)
        {
            ValidateNetClientsAssemblies(createModuleInfo);

            if (string.IsNullOrEmpty(createModuleInfo.OutputDirectory))
                throw new InvalidSyntaxException("Output directory must be specified");

            if (!Directory.Exists(createModuleInfo.OutputDirectory))
                throw new Exception(string.Format("Output directory '{0}' does not exist", createModuleInfo.OutputDirectory));

            if (string.IsNullOrEmpty(createModuleInfo.ModuleName))
                throw new InvalidSyntaxException("Module name directory must be specified");

            if (ArrayUtilities.IsEmpty(createModuleInfo.Resources.ServicesDlls))
                throw new InvalidSyntaxException("At least one service dll must be specified");
        }

        /// <summary>
        /// Replaces each listed resource array with a new array made by passing every entry through
        /// transform. ComponentsDlls and JSClients are not touched, so they are neither rebased nor
        /// merged; BuildComponentsFile treats ComponentsDlls as names inside the staged
        /// SilverlightDlls folder. Every listed array must be non-null, because Select throws on a
        /// null source.
        /// </summary>
        private static void TransformResources(CreateModuleInfo createModuleInfo, Func<string,string> transform)
        {
            createModuleInfo.Resources.AgentDlls = createModuleInfo.Resources.AgentDlls.Select(transform).ToArray();
            createModuleInfo.Resources.CliDlls = createModuleInfo.Resources.CliDlls.Select(transform).ToArray();
            createModuleInfo.Resources.MsSqlScript = createModuleInfo.Resources.MsSqlScript.Select(transform).ToArray();
            createModuleInfo.Resources.AzureScript = createModuleInfo.Resources.AzureScript.Select(transform).ToArray();
            createModuleInfo.Resources.ObjectsToImport = createModuleInfo.Resources.ObjectsToImport.Select(transform).ToArray();
            createModuleInfo.Resources.ServicesDlls = createModuleInfo.Resources.ServicesDlls.Select(transform).ToArray();
            createModuleInfo.Resources.SilverlightDlls = createModuleInfo.Resources.SilverlightDlls.Select(transform).ToArray();
            createModuleInfo.Resources.WebDlls = createModuleInfo.Resources.WebDlls.Select(transform).ToArray();
            createModuleInfo.Resources.WebPages = createModuleInfo.Resources.WebPages.Select(transform).ToArray();
            createModuleInfo.Resources.MvcViews = createModuleInfo.Resources.MvcViews.Select(transform).ToArray();
            createModuleInfo.Resources.MvcDlls = createModuleInfo.Resources.MvcDlls.Select(transform).ToArray();
            createModuleInfo.Resources.MvcScripts = createModuleInfo.Resources.MvcScripts.Select(transform).ToArray();
            createModuleInfo.Resources.MvcStyles = createModuleInfo.Resources.MvcStyles.Select(transform).ToArray();
            createModuleInfo.Resources.FileResources = createModuleInfo.Resources.FileResources.Select(transform).ToArray();
        }

        private static void MergeResources(Dictionary<string, string> vars, CreateModuleInfo createModuleInfo)
        {
            // Applies Merge to every resource entry, so $(name) placeholders written in the build
            // file take the values of the matching command-line options.
            TransformResources(createModuleInfo, s => Merge(vars, s));
        }

        private static void ChangeResourcesPath(CreateModuleInfo createModuleInfo, string baseDir)
        {
            // Relative entries are rebased onto the build file's folder, and rooted ones stay as
            // written. For example, baseDir C:\b and entry bin\*.dll give C:\b\bin\*.dll. Run
            // calls this before MergeResources, so whether an entry is rooted is judged on its
            // text before any placeholder is expanded.
            TransformResources(createModuleInfo, s => Path.IsPathRooted(s) ? s : Path.Combine(baseDir, s));
        }

        /// <summary>
        /// Scans for $( and finds the next ). A known, non-empty name replaces the whole token with
        /// its value; anything else is kept as written. An unmatched $( ends the scan, leaving the
        /// rest unchanged. The shortest useful token, $(x), is four characters long, so the scan
        /// can stop three characters before the end. Example: {output: C:\o} and "$(output)\x.dll"
        /// copy "C:\o", set start to 9, and then append "\x.dll", giving "C:\o\x.dll".
        /// </summary>
        private static string Merge(Dictionary<string, string> variables, string text)
        {
            string result = "";
            int i = 0;
            int start = 0;
            while (i < text.Length - 3)
            {
                if (text[i] == '$' && text[i + 1] == '(')
                {
                    int end = text.IndexOf(')', i + 2);
                    if (end == -1) break;
                    string variable = text.Substring(i + 2, end - (i + 2));
                    // Names are matched with the dictionary's default case-sensitive comparison.
                    // An empty or unknown name leaves start where it was, so the token is still
                    // copied verbatim by the next append.
                    if (!string.IsNullOrEmpty(variable) && variables.ContainsKey(variable))
                    {
                        result += text.Substring(start, i-start) + variables[variable];
                        start = end + 1;
                    }
                    i = end + 1;
                }
                else
                    i++;
            }
            result += text.Substring(start);
            return result;
        }

        /// <summary>
        /// Orchestrates one invocation: collect options, build the CreateModuleInfo, resolve
        /// dependencies, then run one mode. Every failure inside the try block leaves as a
        /// ToolException, and the dependency temp directory is deleted whatever happens. The
        /// warnings list is shared by the whole run and checked only at the very end.
        /// </summary>
        private static void Run(string[] args)
        {
            Dictionary<string, Option> options = new Dictionary<string, Option>();
            string parallelenv = Environment.GetEnvironmentVariable("decbuildmulticore");
            if( parallelenv != null)
            {
                options[NEXT_VER_OPTION_PARALLEL] = new Option(NEXT_VER_OPTION_PARALLEL, new[] { parallelenv });
                Console.WriteLine("Enviroment Variable {0} = {1}", "decbuildmulticore", parallelenv);
            }
            List<string> warnings = new List<string>();
			
            // Each option is stored under its name, so a repeated option keeps only its last
            // occurrence, and an argument can override the seeded -parallel value.
            foreach (Option option in ArgsParser.ParseArgs(args))
            {
                options[option.Name] = option;
            }

            // Holds dependency modules unpacked from zip files. It is created before the try block
            // so the finally clause can delete it on every outcome, including errors.
            DirectoryInfo modulesDependenciesTempDir = TorveNor.FileUtilities.CreateTempDirectory();
            try
            {
                CreateModuleInfo createInfo;
                if (options.HasValue("-buildfile"))
                {
                    FileInfo buildFile = new FileInfo(options["-buildfile"].Values[0]);
                    createInfo = ReadBuildInfo(buildFile.FullName);
                    // Each option with a value becomes a placeholder named without its leading
                    // dashes and holding only its first value. For example, -output D:\out lets
                    // the build file write $(output)\x.dll.
                    Dictionary<string, string> variables = new Dictionary<string, string>();
                    foreach(string o in options.Keys)
                    {
                        Option option = options[o];
                        if (option.HasValue)
                            variables.Add(o.TrimStart('-'), option.Values[0]);
                    }
                    log.Debug("adjusting relative paths to be relatives to build file directory '{0}'",buildFile.Directory.FullName);
                    ChangeResourcesPath(createInfo, buildFile.Directory.FullName);
                    log.Debug("merging resources paths with variables");

                    MergeResources(variables, createInfo);
                }
                else
                    createInfo = new CreateModuleInfo();
                // Runs after the build file has been loaded into the same object, so the
                // build-file values are already in place when options are mapped onto it. Without
                // a build file it fills a fresh CreateModuleInfo.
                OptionsMapper.MapToProperties(options, createInfo);
                
                SetClientsAssemblies(options, createInfo);

                // Rewrites Dependencies to a list of directories and fills DependsOn before any
                // mode runs. A branch that reads -refmodules afterwards assigns its raw values
                // over the resolved list.
                SetupDependencies(createInfo, modulesDependenciesTempDir);

                // The switch chain below fixes precedence. -output, -reference and -refmodules are
                // applied inside each branch after mapping, so for that mode they replace whatever
                // the build file set.
                if (options.HasValue(PARAMETER_BUILD_RUNTIME_ASSEMBLY_CLIENTS))
                {                    
                    if (options.HasValue("-output"))
                        createInfo.OutputDirectory = options["-output"].Values[0];

                    if (options.HasValue(NEXT_VER_OPTION_REFERENCED_MODULES))
                        createInfo.Dependencies = options[NEXT_VER_OPTION_REFERENCED_MODULES].Values;

                    log.Debug("validating input");
                    ValidateBuildRuntimeAssemblyClients(options, createInfo);

                    string runtimeAssemblyPath = options[PARAMETER_BUILD_RUNTIME_ASSEMBLY_CLIENTS].Values[0];

                    log.Debug("building runtime assembly clients");
                    BuildRuntimeAssembly(runtimeAssemblyPath, createInfo);
                }
                else
                    if (options.HasValue(PARAMETER_BUILD_NET_CLIENT))
                {                  
                    if (options.HasValue("-output"))
                        createInfo.OutputDirectory = options["-output"].Values[0];

                    if (options.HasValue("-reference"))
                        createInfo.Clients.References = options["-reference"].Values;

                    // The module name comes from the value of the mode switch itself, for example
                    // -buildnetclients Sales gives Sales.
                    createInfo.ModuleName = options[PARAMETER_BUILD_NET_CLIENT].Values[0];
                    
                    log.Debug("validating input");
                    ValidateBuildNetClient(createInfo);

                    // Patterns become absolute file paths before generation. A pattern that
                    // matches nothing only adds a warning, so the empty-result check is what stops
                    // a run with no services dll at all.
                    string[] resources = GetResources(createInfo.Resources.ServicesDlls, warnings).Select(path => new FileInfo(path).FullName).ToArray();
                    if (resources.Length == 0)
                        throw new Exception("no services assembly was found");
                    createInfo.Resources.ServicesDlls = resources;

                    log.Debug("building module net clients");
                    ModuleClientGenerator.GenerateModuleNetClients(createInfo,Console.Out,Console.In);
                }
                else
                if (options.HasValue(PARAMETER_BUILD_SL_CLIENT))
                {
                    if (options.HasValue("-output"))
                        createInfo.OutputDirectory = options["-output"].Values[0];

                    if (options.HasValue("-reference"))
                        createInfo.Clients.References = options["-reference"].Values;

                    if (options.HasValue("-refmodules"))
                        createInfo.Dependencies = options["-refmodules"].Values;

                    createInfo.ModuleName = options[PARAMETER_BUILD_SL_CLIENT].Values[0];
                    
                    log.Debug("validating input");
                    ValidateBuildSLClient(createInfo);

                    string[] resources = GetResources(createInfo.Resources.ServicesDlls, warnings).Select(path => new FileInfo(path).FullName).ToArray();
                    if (resources.Length == 0)
                        throw new Exception("no services assembly was found");
                    createInfo.Resources.ServicesDlls = resources;

                    log.Debug("building module silverlight clients");
                    ModuleClientGenerator.GenerateModuleSilverlightClients(createInfo,Console.Out,Console.In);
                } 
                else
                if (options.HasValue(PARAMETER_BUILD_JS_CLIENT))
                {
                    if (options.HasValue("-output"))
                        createInfo.OutputDirectory = options["-output"].Values[0];

                    if (options.HasValue("-reference"))
                        createInfo.Clients.References = options["-reference"].Values;

                    // The JavaScript branch leaves validation and path expansion to
                    // BuildJSClients, so that the all-clients branch can reuse the same steps.
                    createInfo.ModuleName = options[PARAMETER_BUILD_JS_CLIENT].Values[0];

                    BuildJSClients(warnings, createInfo);
                }
                else
                if (options.HasValue(PARAMETER_BUILD_CLIENTS))
                {
                    if (options.HasValue("-output"))
                        createInfo.OutputDirectory = options["-output"].Values[0];

                    if (options.HasValue("-reference"))
                        createInfo.Clients.References = options["-reference"].Values;

                    if (options.HasValue("-refmodules"))
                        createInfo.Dependencies = options["-refmodules"].Values;

                    createInfo.ModuleName = options[PARAMETER_BUILD_CLIENTS].Values[0];

                    log.Debug("validating input");
                    ValidateBuildClients(createInfo);

                    string[] resources = GetResources(createInfo.Resources.ServicesDlls, warnings).Select(path => new FileInfo(path).FullName).ToArray();
                    if (resources.Length == 0)
                        throw new Exception("no services assembly was found");
                    createInfo.Resources.ServicesDlls = resources;

                    log.Debug("building module net clients");
                    ModuleClientGenerator.GenerateModuleNetClients(createInfo, Console.Out, Console.In);

                    // By now ServicesDlls holds absolute file paths, so the second expansion
                    // inside BuildJSClients only confirms that each file exists and echoes it
                    // again.
                    BuildJSClients(warnings, createInfo);
                }
                else
                if (options.HasValue(PARAMETER_BUILD))
                {
                    if (options.HasValue("-output"))
                        createInfo.OutputDirectory = options["-output"].Values[0];

                    if (options.HasValue("-reference"))
                        createInfo.Clients.References = options["-reference"].Values;

                    if (options.HasValue("-refmodules"))
                        createInfo.Dependencies = options["-refmodules"].Values;

                    createInfo.ModuleName = options[PARAMETER_BUILD].Values[0];

                    log.Debug("validating input");
                    ValidateBuildModule(createInfo);
                    
                    log.Debug("building module");
                    // -buildmodule is the last switch checked, so if it is combined with any
                    // client switch, only that client mode runs.
                    CreateModule(createInfo, warnings);
                }
                else
                {
                    // Reached only when none of the six mode switches has a value.
                    throw new InvalidSyntaxException(string.Format("must specify either {0}, {1} or {2}", PARAMETER_BUILD, PARAMETER_BUILD_NET_CLIENT, PARAMETER_BUILD_SL_CLIENT));
                }                
            }
            catch (ToolException)
            {
                // ToolExceptions are rethrown unchanged so their message is not wrapped a second
                // time by the generic handler below.
                throw;
            }
            catch (ReflectionTypeLoadException e)
            {
                // A type-load failure hides its real causes in LoaderExceptions, so each one is
                // logged and printed before the single ToolException is raised.
                Console.WriteLine("Error : error loading types. ({0})", e.Message);
                foreach (Exception _e in e.LoaderExceptions??new Exception[0])
                {
                    log.Error(_e);
                    Console.WriteLine("Loader Exception : " + _e.Message);
                }
                throw new ToolException(string.Format("Error : error loading types. ({0})", e.Message));
                
            }
            catch (Exception e)
            {
                // Any other exception, including the InvalidSyntaxException and plain Exception
                // thrown by the Validate methods, is printed with its full ToString, stack trace
                // included, and rethrown as a ToolException carrying that same text.
                log.Error(e);
                Console.WriteLine("Error : " + e);

                throw new ToolException("Error : " + e);
            }
            finally
            {
                log.LogDebug("deleting module dependencies directory '{0}'", modulesDependenciesTempDir.FullName);
                // Recursive delete of the dependency folder. The staging folder used by
                // CreateModule is cleaned up by CreateModule itself.
                TorveNor.FileUtilities.DirectoryDelete(modulesDependenciesTempDir.FullName, true);
            }

            // Only reached after a successful mode run; any exception above skips the count.
            // Warnings come from patterns that matched no file.
            if (warnings.Count > 0)
            {
                Console.WriteLine("({0}) warning(s).", warnings.Count);
                if (options.ContainsKey(NEXT_VER_PARAMETER_NAME_FAIL_ON_WARNING))
                    throw new WarningsException();
            }
        }

        /// <summary>
        /// Validates, expands the services and reference patterns into absolute paths, and runs the
        /// JavaScript client generator into the output directory. Clients.References must be
        /// non-null, because GetResources iterates it directly; references that match nothing only
        /// warn.
        /// </summary>
        private static void BuildJSClients(List<string> warnings, CreateModuleInfo createInfo)
        {
            log.Debug("validating input");
            ValidateBuildJSClient(createInfo);

            string[] resources = GetResources(createInfo.Resources.ServicesDlls, warnings).Select(path => new FileInfo(path).FullName).ToArray();
            if (resources.Length == 0)
                throw new Exception("no services assembly was found");
            createInfo.Resources.ServicesDlls = resources;

            string[] refs = GetResources(createInfo.Clients.References, warnings).Select(path => new FileInfo(path).FullName).ToArray();

            JSServicesClientGenerator clientGenerator = new JSServicesClientGenerator();
            clientGenerator.OutputPath = createInfo.OutputDirectory;
            clientGenerator.AssemblyReferences = refs;
            clientGenerator.TargetAssemblies = createInfo.Resources.ServicesDlls;
            clientGenerator.ModuleName = createInfo.ModuleName;
            clientGenerator.Generate(false);
        }
        /// <summary>
        /// Generates .Net and Silverlight clients for an already compiled assembly, linking them
        /// against the client dlls of referenced module directories. Dependencies here must be
        /// module directories that already contain both of their client dlls.
        /// </summary>
        private static void BuildRuntimeAssembly(string runtimeAssemblyPath, CreateModuleInfo createInfo)
        {
            if (string.IsNullOrEmpty(createInfo.OutputDirectory))
            {
                Console.WriteLine("Output Directory was not specified.");
                Console.WriteLine();
                throw new InvalidSyntaxException("Output Directory was not specified.");
            }

            FileInfo runtimeAssemblyFile = new FileInfo(runtimeAssemblyPath);

            if (!runtimeAssemblyFile.Exists)
            {
                Console.WriteLine("assembly '{0}' was not found",runtimeAssemblyPath);
                Console.WriteLine();
                throw new ToolException(string.Format("assembly '{0}' was not found", runtimeAssemblyPath));
            }
            // Assembly.LoadFile requires an absolute path, so the path is replaced by its full
            // form before loading.
            runtimeAssemblyPath = runtimeAssemblyFile.FullName;

            // A failure to create the directory is reported on the console and rethrown as a
            // ToolException that keeps only the path, while the original exception goes to the
            // log.
            if (!Directory.Exists(createInfo.OutputDirectory))
            {
                log.LogDebug("Creating output directory '{0}'",createInfo.OutputDirectory);
                try
                {
                    Directory.CreateDirectory(createInfo.OutputDirectory);
                } catch (Exception e)
                {
                    Console.WriteLine("Error creating output directory '{0}'. Error Message : {1}",createInfo.OutputDirectory,e.Message);
                    Console.WriteLine();
                    log.Error(e, string.Format("error creating output directory '{0}'",createInfo.OutputDirectory));
                    throw new ToolException(string.Format("error creating output directory '{0}'",createInfo.OutputDirectory));
                }
            }

            HashSet<string> modulesReferences = new HashSet<string>();
            HashSet<string> assembliesReferences = new HashSet<string>();
            HashSet<string> slassembliesReferences = new HashSet<string>();

            if (!ArrayUtilities.IsEmpty(createInfo.Dependencies))
            {

                Console.WriteLine("checking referenced modules...");
                // Each dependency must be a directory whose folder name is the module name. For
                // example, C:\mods\Sales needs
                // C:\mods\Sales\ServiceClientDlls\Sales.ServicesClients.Net.dll and
                // Sales.ServicesClients.SL.dll. A missing one stops the build.
                foreach (string dependencyPath in createInfo.Dependencies)
                {
                    if (!Directory.Exists(dependencyPath))
                        throw new ToolException(string.Format("referenced module '{0}' does not exists.", dependencyPath));

                    DirectoryInfo dependencyDirectory = new DirectoryInfo(dependencyPath);
                    string dependencyModuleName = dependencyDirectory.Name;

                    if (modulesReferences.Contains(dependencyPath))
                        continue;

                    // The dependency's ServicesDlls folder is added as a probe directory for
                    // loading. If it is missing, only a log warning is written, and nothing goes
                    // into the warnings list.
                    DirectoryInfo dependencyServiceDlls = new DirectoryInfo(Path.Combine(dependencyPath, "ServicesDlls"));
                    if (dependencyServiceDlls.Exists)
                    {
                        AssemblyHandling.AddCustomDirectory(dependencyServiceDlls.FullName);
                    }
                    else
                    {
                        log.Warn("services directory '{0}' does not exist", Path.Combine(dependencyPath, "ServicesDlls"));
                    }
                    string dependencyNetClientDllPath = Path.Combine(dependencyPath, "ServiceClientDlls", dependencyModuleName + ".ServicesClients.Net.dll");
                    string dependencySLClientDllPath = Path.Combine(dependencyPath, "ServiceClientDlls", dependencyModuleName + ".ServicesClients.SL.dll");
                    if (!File.Exists(dependencyNetClientDllPath) || !File.Exists(dependencySLClientDllPath))
                        throw new ToolException(string.Format("module '{0}' does not contains all it's services clients assemblies", dependencyModuleName));

                    assembliesReferences.Add(dependencyNetClientDllPath);
                    slassembliesReferences.Add(dependencySLClientDllPath);

                    modulesReferences.Add(dependencyModuleName);
                }
            }

            Assembly runtimeCompiledAssembly = Assembly.LoadFile(runtimeAssemblyPath);

            if (runtimeCompiledAssembly == null)
            {
                Console.WriteLine("cannot load assembly '{0}'",runtimeAssemblyPath);
                Console.WriteLine();
                throw new ToolException(string.Format("cannot load assembly '{0}'",runtimeAssemblyPath));
            }

            log.Debug("building runtime compiled assembly's net clients");
            Console.WriteLine("building runtime compiled assembly's net clients...");            
            // References are swapped between the two passes: the .Net pass gets the dependencies'
            // .Net client dlls, and the Silverlight pass gets their SL client dlls.
            createInfo.Clients.References = assembliesReferences.ToArray();
            try
            {
                // Any failure in a pass, including a ToolException, is rewrapped with a
                // platform-specific message. A failing .Net pass means the Silverlight pass never
                // runs.
                BuildRuntimeAssemblyNetClients(runtimeCompiledAssembly, createInfo);
            }
            catch (Exception e)
            {
                Console.WriteLine("error building .net client. Error message : {0}",e.Message);
                throw new ToolException(string.Format("error building .net client. Error message : {0}",e.Message));
            }

            log.Debug("building runtime compiled assembly's");
            log.Debug("Silverlight Core Directory: {0}",createInfo.Clients.SLCoreDll);
            log.Debug("Silverlight Frontend Directory: {0}",createInfo.Clients.SLFrontendFrameworkDll);
            log.Debug("Silverlight SDK Directory: {0}", createInfo.Clients.SilverLightsSDKAssembliesPath);
            Console.WriteLine("building runtime compiled assembly's silverlight clients...");
            createInfo.Clients.References = slassembliesReferences.ToArray();
            try
            {
                BuildRuntimeAssemblySLClients(runtimeCompiledAssembly, createInfo);
            }
            catch (Exception e)
            {
                Console.WriteLine("error building silverlight client. Error message : {0}",e.Message);
                throw new ToolException(string.Format("error building sl client. Error message : {0}",e.Message));
            }
        }

        /// <summary>
        /// One data type per line. The ServiceClientDlls folder must already exist under
        /// moduleDirectory; CreateModule creates it before generating clients.
        /// </summary>
        private static void WriteModuleDataTypesFile(string moduleDirectory, string[] datatypes)
        {
            File.WriteAllLines(Path.Combine(moduleDirectory, "ServiceClientDlls", MODULE_DATATYPES_FILENAME), datatypes);            
        }

        /// <summary>
        /// Each dependency entry must be an existing .zip file or directory; anything else throws.
        /// A zip supplies its file name without extension as the module name and is skipped if that
        /// name was already seen. It is unpacked into the temp folder only when this build has
        /// services dlls, and otherwise adds nothing to Dependencies. A directory supplies its
        /// folder name and its path as given. Afterwards Dependencies lists directories and
        /// DependsOn lists module names.
        /// </summary>
        private static void SetupDependencies(CreateModuleInfo createInfo, DirectoryInfo dependenciesTempDir)
        {
            List<string> dependenciesPathRef = new List<string>();
            HashSet<string> hDependenciesName = new HashSet<string>();
            if (!ArrayUtilities.IsEmpty(createInfo.Dependencies))
            {
                Console.WriteLine("checking dependencies...");
                foreach (string dependencyPath in createInfo.Dependencies)
                {
                    string dependencyName;

                    if (File.Exists(dependencyPath))
                    {                        
                        // The extension check lower-cases first, so Sales.ZIP is accepted.
                        if (Path.GetExtension(dependencyPath).ToLower() != ".zip")
                            throw new ToolException(string.Format("invalid referenced module '{0}'. Must be a .zip file.", dependencyPath));

                        dependencyName = Path.GetFileNameWithoutExtension(dependencyPath);

                        if( hDependenciesName.Contains(dependencyName) )
                            continue;

                        if (!File.Exists(dependencyPath))
                            throw new ToolException(string.Format("referenced module '{0}' was not found", dependencyPath));

                        FileInfo dependencyFile = new FileInfo(dependencyPath);

                        if (!ArrayUtilities.IsEmpty(createInfo.Resources.ServicesDlls))
                        {
                            DirectoryInfo dependencyDir = dependenciesTempDir.CreateSubdirectory(dependencyName);

                            Console.WriteLine("unpacking referenced module '{0}' clients assemblies", dependencyName);
                            // Only entries under ServicesDlls and ServiceClientDlls are extracted,
                            // which are the two folders the rest of this code reads from a
                            // dependency directory.
                            TorveNor.ZipUtilities.UnzipFileWithAction(dependencyFile, dependencyDir,
                                f => (f.FileName.StartsWith("ServicesDlls") || f.FileName.StartsWith("ServiceClientDlls")));

                            dependenciesPathRef.Add(dependencyDir.FullName);
                        }
                    }
                    else
                    if (Directory.Exists(dependencyPath))
                    {
                        if (!Directory.Exists(dependencyPath))
                            throw new ToolException(string.Format("referenced module '{0}' does not exists.", dependencyPath));

                        DirectoryInfo dependencyDir = new DirectoryInfo(dependencyPath);

                        dependencyName = dependencyDir.Name;
                        dependenciesPathRef.Add(dependencyPath);
                    }
                    else
                        throw new Exception(string.Format("module '{0}' was not found",dependencyPath));

                    if (!hDependenciesName.Contains(dependencyName))
                        hDependenciesName.Add(dependencyName);


                }
            }

            // Replaces the caller's list, so the code that runs later sees only directories, and
            // an empty array when there were no dependencies.
            createInfo.Dependencies = dependenciesPathRef.ToArray();
            createInfo.DependsOn = hDependenciesName.ToArray();
        }

        /// <summary>
        /// Copies each non-empty resource group into its own folder of a fresh staging directory.
        /// When staged services dlls exist, it generates .Net clients into ServiceClientDlls and
        /// writes the data types file. Then it adds file resources, Module.xml and, for Silverlight
        /// dlls, Components.xml. It zips the result as &lt;ModuleName&gt;.zip in the output
        /// directory. The staging folder is deleted even on failure.
        /// </summary>
        private static void CreateModule(CreateModuleInfo createInfo, List<string> warnings)
        {
            DirectoryInfo tempDir = TorveNor.FileUtilities.CreateTempDirectory();
            log.Debug("temp directory created : " + tempDir.FullName);

            try
            {
                List<string> filter = new List<string>();
                List<string> referenceCopyList = new List<string>();

                // The references are captured before client generation rewrites
                // Clients.References, so the later copy into ServicesDlls uses the original list.
                // References must be non-null when copying is on, because AddRange throws on null.
                if (createInfo.Clients.CopyReferenceToModule)
                {
                    referenceCopyList.AddRange(createInfo.Clients.References);
                }


                

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.ServicesDlls))
                {
                    log.Debug("copying Services Dlls");
                    Console.WriteLine();
                    Console.WriteLine("Services Dlls");
                    CopyResources(tempDir, "ServicesDlls", createInfo.Resources.ServicesDlls, warnings);

                    // Set right after the services dlls are staged, so it points at the staging
                    // folder before the client generation below loads them.
                    AssemblyHandling.SharedDirectoryBase = tempDir.FullName;
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.WebDlls))
                {
                    log.Debug("copying Web Dlls");
                    Console.WriteLine();
                    Console.WriteLine("Web Dlls");

                    CopyResources(tempDir, "WebHostFiles", createInfo.Resources.WebDlls, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.WebPages))
                {
                    log.Debug("copying Web Pages");
                    Console.WriteLine();
                    Console.WriteLine("Web Pages");

                    CopyResources(tempDir, "WebPages", createInfo.Resources.WebPages, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.MvcViews))
                {
                    log.Debug("copying MVC views");
                    Console.WriteLine();
                    Console.WriteLine("Mvc Views");

                    CopyResources(tempDir, "MvcViews", createInfo.Resources.MvcViews, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.MvcDlls))
                {
                    log.Debug("copying MVC dlls");
                    Console.WriteLine();
                    Console.WriteLine("Mvc Views");

                    CopyResources(tempDir, "MvcDlls", createInfo.Resources.MvcDlls, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.MvcScripts))
                {
                    log.Debug("copying MVC scripts");
                    Console.WriteLine();
                    Console.WriteLine("Mvc Scripts");

                    CopyResources(tempDir, "MvcScripts", createInfo.Resources.MvcScripts, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.MvcStyles))
                {
                    log.Debug("copying MVC Styles");
                    Console.WriteLine();
                    Console.WriteLine("Mvc Styles");

                    CopyResources(tempDir, "MvcStyles", createInfo.Resources.MvcStyles, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.JSClients))
                {
                    log.Debug("copying JS Clients");
                    Console.WriteLine();
                    Console.WriteLine("JS Clients");

                    CopyResources(tempDir, "JSClients", createInfo.Resources.JSClients, warnings);
                }



                if (!ArrayUtilities.IsEmpty(createInfo.Resources.SilverlightDlls))
                {
                    log.Debug("copying SilverLight Dlls");
                    Console.WriteLine();
                    Console.WriteLine("SilverLight Dlls");
                    CopyResources(tempDir, "SilverlightDlls", createInfo.Resources.SilverlightDlls, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.AgentDlls))
                {
                    log.Debug("copying Agent Dlls");
                    Console.WriteLine();
                    Console.WriteLine("Agent Dlls");

                    CopyResources(tempDir, "AgentDlls", createInfo.Resources.AgentDlls, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.MsSqlScript))
                {
                    log.Debug("copying SQL Scripts for MSSQL");
                    Console.WriteLine();
                    Console.WriteLine("SQL Scripts for MSSQL");

                    // Path.Combine nests the scripts as SQL/MSSQL inside the module; Azure scripts
                    // go to SQL/AZURE next to it.
                    string sqlDirName = Path.Combine("SQL", "MSSQL");

                    CopyResources(tempDir, sqlDirName, createInfo.Resources.MsSqlScript , warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.AzureScript))
                {
                    log.Debug("copying SQL Scripts for Azure SQL");
                    Console.WriteLine();
                    Console.WriteLine("SQL Scripts for Azure SQL");

                    string sqlDirName = Path.Combine("SQL", "AZURE");

                    CopyResources(tempDir, sqlDirName, createInfo.Resources.AzureScript, warnings);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.ObjectsToImport))
                {
                    log.Debug("copying Objects to Import");
                    Console.WriteLine();
                    Console.WriteLine("Objects to Import");

                    // Objects to import accept a trailing ** folder to search all subfolders.
                    // Files are still copied flat by file name, so the same name found in two
                    // subfolders makes File.Copy throw, because overwriting is off.
                    CopyResources(tempDir, "ImportedObjects", createInfo.Resources.ObjectsToImport, warnings, false, true);
                }

                HashSet<string> netLibsSetRef = new HashSet<string>();
                HashSet<string> slLibsSetRef = new HashSet<string>();
                if (createInfo.Dependencies != null)
                {
                    // Every dependency directory must exist. Its client dlls are named after the
                    // folder and picked up only if present, unlike BuildRuntimeAssembly, which
                    // requires both.
                    foreach (string dependencyDirPath in createInfo.Dependencies)
                    {
                        DirectoryInfo dependencyDir = new DirectoryInfo(dependencyDirPath);

                        if (!dependencyDir.Exists)
                            throw new ToolException("Module Directory '" + dependencyDir.FullName + "' was not found");

                        string netClientDll = Path.Combine(dependencyDirPath, "ServiceClientDlls", dependencyDir.Name + ".ServicesClients.Net.dll");
                        string slClientDll = Path.Combine(dependencyDirPath, "ServiceClientDlls", dependencyDir.Name + ".ServicesClients.SL.dll");

                        if( File.Exists(netClientDll) )
                            netLibsSetRef.Add(netClientDll);

                        if( File.Exists(slClientDll) )
                            slLibsSetRef.Add(slClientDll);
                    }
                }                

                // Created even when no clients are generated, so WriteModuleDataTypesFile and
                // Components parsing can rely on it.
                DirectoryInfo clientDlls = Directory.CreateDirectory(Path.Combine(tempDir.FullName, "ServiceClientDlls"));

                // Service assemblies are read back from the staging folder, so generation uses the
                // copied dlls, and only *.dll files there count.
                string[] serviceAssemblies = ArrayUtilities.IsEmpty(createInfo.Resources.ServicesDlls) 
                                                ? new string[0] 
                                                : Directory.GetFiles(Path.Combine(tempDir.FullName, "ServicesDlls"), "*.dll");

                if (serviceAssemblies.Length > 0)
                {
                    createInfo.Resources.ServicesDlls = serviceAssemblies;                    

                    log.Debug("building net clients");

                    // Each reference is added as an absolute path, and its folder is registered
                    // once as an extra probe directory so that assemblies next to it can be
                    // resolved.
                    if (createInfo.Clients.References != null && createInfo.Clients.References.Length > 0)
                    {
                        List<string> usedDependencyDirs = new List<string>();
                        foreach (string dependencyPath in createInfo.Clients.References)
                        {
                            FileInfo dependencyFile = new FileInfo(dependencyPath);

                            if (!usedDependencyDirs.Contains(dependencyFile.DirectoryName))
                            {
                                usedDependencyDirs.Add(dependencyFile.DirectoryName);
                            }

                            netLibsSetRef.Add(dependencyFile.FullName);
                        }

                        foreach (string path in usedDependencyDirs)
                        {
                            AssemblyHandling.AddCustomDirectory(path);
                        }
                    }

                    createInfo.Clients.References = netLibsSetRef.Distinct().ToArray();

                    // The output directory is redirected for the generator so the .Net client dlls
                    // land in the staged ServiceClientDlls folder. It is restored afterwards
                    // because the zip path is built from the original value.
                    string mOldOutput = createInfo.OutputDirectory;
                    createInfo.OutputDirectory = clientDlls.FullName;

                    string[] datatypes = ModuleClientGenerator.GenerateModuleNetClients(createInfo,Console.Out,Console.In);

                    log.Debug("building sl clients");
                    log.Debug("Silverlight Core Directory: {0}", createInfo.Clients.SLCoreDll);
                    log.Debug("Silverlight Frontend Directory: {0}", createInfo.Clients.SLFrontendFrameworkDll);
                    log.Debug("Silverlight SDK Directory: {0}", createInfo.Clients.SilverLightsSDKAssembliesPath);

                    createInfo.Clients.References = slLibsSetRef.ToArray();
                    createInfo.OutputDirectory = mOldOutput;

                    string[] datatypesStr = datatypes.ToArray();

                    log.Debug("writing common datatypes list file");
                    WriteModuleDataTypesFile(tempDir.FullName, datatypesStr);
                }

                if (!ArrayUtilities.IsEmpty(createInfo.Resources.FileResources))
                {
                    log.Debug("copying file resources");
                    Console.WriteLine();
                    Console.WriteLine("File Resources");
                    // Directory entries are allowed here. For a directory entry, each of its
                    // subfolders is copied recursively under Resources, while files lying directly
                    // in that directory are not copied.
                    CopyResources(tempDir, "Resources", createInfo.Resources.FileResources, warnings, true, false);
                }


                // DependsOn falls back to an empty array. The compile time and machine name are
                // stamped at packaging time.
                ModuleInfo moduleInfo = new ModuleInfo()
                {
                    DependsOn = createInfo.DependsOn ?? new string[0],
                    Version = createInfo.Version,
                    CompiledOnDate = DateUtilities.Now(),
                    CompiledOnServer = Environment.MachineName
                };

                CreateModuleInfo(tempDir, moduleInfo);

                
                // Runs after the Silverlight dlls and generated clients are staged, because
                // component parsing resolves assemblies from those staged folders.
                if (!ArrayUtilities.IsEmpty(createInfo.Resources.SilverlightDlls))
                {
                    log.Debug("building components file");
                    BuildComponentsFile(createInfo, tempDir, warnings);
                }

                if (createInfo.Clients.CopyReferenceToModule && referenceCopyList.Count > 0)
                {
                    // The references copy goes into the existing ServicesDlls folder; a reference
                    // whose file name matches an already staged dll makes File.Copy throw.
                    CopyReferencesToServicesDlls(createInfo, tempDir, referenceCopyList);
                }

                // For example, output D:\out and module Sales give D:\out\Sales.zip, built from
                // the restored output directory.
                string zipPath = Path.Combine(createInfo.OutputDirectory, createInfo.ModuleName + ".zip");

                Console.WriteLine("creating module file " + zipPath);
                log.Debug("zipping module files to " + zipPath);
                TorveNor.ZipUtilities.ZipDirectory(new FileInfo(zipPath), tempDir);
            }
            finally
            {
                log.Debug("deleting temp dir :" + tempDir.FullName);
                TorveNor.FileUtilities.DirectoryDelete(tempDir.FullName, true);
            }
        }

        /// <summary>
        /// Missing references here go to a local warnings list that is then discarded, so they
        /// never count toward -failifwarning.
        /// </summary>
        private static void CopyReferencesToServicesDlls(CreateModuleInfo createInfo, DirectoryInfo tempDir, List<string> references)
        {
            Console.WriteLine("References being copied to ServicesDlls");
            if (references != null && references.Count > 0)
            {
                List<string> warnings = new List<string>();
                CopyResources(tempDir, "ServicesDlls", references.ToArray(), warnings);
            }
        }

        /// <summary>
        /// Parses the chosen Silverlight dlls for components and serializes them to
        /// SilverlightDlls/Components.xml. NoComponents skips the file entirely.
        /// </summary>
        private static void BuildComponentsFile(CreateModuleInfo createInfo, DirectoryInfo tempDir, List<string> warnings)
        {
            if (createInfo.Resources.NoComponents)
                return;

            string silverlightDllsDir = Path.Combine(tempDir.FullName, "SilverlightDlls");

            string[] slComponentsPath;
            // Without ComponentsDlls, every Silverlight source pattern is expanded again. With
            // them, the names are taken as files inside the staged SilverlightDlls folder. In both
            // cases only the file names are kept, and each is then looked up in the staged folder.
            if (ArrayUtilities.IsEmpty(createInfo.Resources.ComponentsDlls))
                slComponentsPath = createInfo.Resources.SilverlightDlls;
            else
                slComponentsPath = createInfo.Resources.ComponentsDlls.Select(s => Path.Combine(silverlightDllsDir, s)).ToArray();

            var slComponents = (from s in
                                   GetResources(slComponentsPath, warnings)
                               select Path.GetFileName(s)).ToArray();

            List<SilverComponent> componentsList = new List<SilverComponent>();

            // Probe folders for the parser are turned into absolute paths and deduplicated, and
            // folders that do not exist are dropped. The optional SilverLightDlls folder is
            // appended afterwards without an existence check.
            List<string> slLibDirs = new List<string>(
                (new[] {silverlightDllsDir, 
                                Path.Combine(tempDir.FullName, "ServiceClientDlls"), 
                                createInfo.Clients.SilverLightsSDKAssembliesPath,
                                Path.GetDirectoryName(createInfo.Clients.SLCoreDll),
                                Path.GetDirectoryName(createInfo.Clients.SLFrontendFrameworkDll)})
                .Select(s => new DirectoryInfo(s).FullName)
                .Distinct()
                .Where(s => Directory.Exists(s))
                .ToArray());

            if (!string.IsNullOrEmpty(createInfo.Clients.SilverLightDlls))
                slLibDirs.Add(new DirectoryInfo(createInfo.Clients.SilverLightDlls).FullName);

            foreach (string filename in slComponents)
            {
                string fullpath = Path.Combine(silverlightDllsDir, filename);

                Console.WriteLine("parsing dll " + filename + " for components");

                // A missing component dll is logged and printed but not added to the warnings
                // list, so it does not trigger -failifwarning.
                if (!File.Exists(fullpath))
                {
                    log.Warn(string.Format("components dll {0} was not found", fullpath));
                    Console.WriteLine("components dll {0} was not found", fullpath);
                    continue;
                }

                SilverlightComponentsParser parser = new SilverlightComponentsParser(fullpath, slLibDirs.ToArray());

                log.Debug("loading component dll '{0}'", parser.AssemblyPath);
                try
                {
                    parser.Load();
                }
                catch (Exception e)
                {
                    log.Error(e, string.Format("error component dll '{0}'", parser.AssemblyPath));
                    throw;
                }

                log.Debug("Parsing components in dll '{0}'", parser.AssemblyPath);
                try
                {
                    componentsList.AddRange(parser.Parse());
                }
                catch (ReflectionTypeLoadException e)
                {
                    Console.WriteLine("error parsing component dll '{0}'", parser.AssemblyPath);
                    // Only the first three loader exceptions are printed to keep the console
                    // short; the full exception goes to the log before it is rethrown.
                    foreach(Exception te in e.LoaderExceptions.Take(3))
                        Console.WriteLine(te.Message);

                    log.Error(e, string.Format("error parsing component dll '{0}'", parser.AssemblyPath));
                    throw;
                }
                catch (Exception e)
                {
                    log.Error(e, string.Format("error parsing component dll '{0}'", parser.AssemblyPath));
                    throw;
                }
            }

            log.Debug("Writing components file Components.xml");
            Stream componentsFileStream = File.Create(Path.Combine(silverlightDllsDir, "Components.xml"));
            try
            {
                // The root element is named Components. With no parsed components, the file still
                // gets written with an empty root.
                XmlSerializer x = new XmlSerializer(typeof(SilverComponent[]), new XmlRootAttribute("Components"));
                x.Serialize(componentsFileStream, componentsList.ToArray());
            }
            finally
            {
                componentsFileStream.Close();
            }
        }

        /// <summary>
        /// Recursive copy into a target that must not exist yet. Files are copied without
        /// overwrite, and each subfolder is copied by calling this method again.
        /// </summary>
        private static void CopyDirectory(string source, string target)
        {
            if (string.IsNullOrEmpty(source))
                throw new ArgumentException("source cannot be null nor empty", "source");
            if (string.IsNullOrEmpty(target))
                throw new ArgumentException("target cannot be null nor empty", "target");

            DirectoryInfo sourceDirectory = new DirectoryInfo(source);
            if( !sourceDirectory.Exists )
                throw new Exception(string.Format("directory '{0}' does not exist", source));

            if( Directory.Exists(target) )
                throw new Exception("directory '{0}' already exist");

            Directory.CreateDirectory(target);

            foreach (FileInfo sourceFile in sourceDirectory.GetFiles())
            {
                sourceFile.CopyTo(Path.Combine(target, sourceFile.Name));
            }

            foreach (DirectoryInfo sourceDir in sourceDirectory.GetDirectories())
            {
                CopyDirectory(sourceDir.FullName, Path.Combine(target, sourceDir.Name));
            }
        }
        
        /// <summary>
        /// Configures the builder with the .Net core and frontend dlls and the referenced module
        /// client dlls. Output goes to the output directory, with debug info included.
        /// </summary>
        private static void BuildRuntimeAssemblyNetClients(Assembly runtimeCompiledAssembly, CreateModuleInfo createInfo)
        {
            RuntimeCompiledAssemblyServicesClients clientsBuilder = new RuntimeCompiledAssemblyServicesClients(runtimeCompiledAssembly, createInfo.OutputDirectory);            
            clientsBuilder.CoreServicesClientsDll = createInfo.Clients.DotNetCoreDll;
            clientsBuilder.FrontendFrameworkDll = createInfo.Clients.DotNetFrontendFrameworkDll;
            clientsBuilder.IncludeDebugInfo = true;
            clientsBuilder.ModulesServicesClientsDlls = createInfo.Clients.References;
            clientsBuilder.Platform = TorveNor.Utilities.TargetFramework.DotNetFramework;

            try
            {
                // NoCodeGeneratedException means the assembly had nothing to generate. It is
                // logged as a warning but not added to the warnings list, so -failifwarning
                // ignores it.
                clientsBuilder.BuildServicesClients();    
            }
            catch(NoCodeGeneratedException)
            {
                log.Warn("no code was generated for Runtime Assembly .Net Client assembly");
            }
        }

        private static void BuildRuntimeAssemblySLClients(Assembly runtimeCompiledAssembly, CreateModuleInfo createInfo)
        {            
            // Same setup as the .Net builder, but with the Silverlight dlls and platform, plus the
            // SDK folder the Silverlight build links against.
            RuntimeCompiledAssemblyServicesClients clientsBuilder = new RuntimeCompiledAssemblyServicesClients(runtimeCompiledAssembly, createInfo.OutputDirectory);
            clientsBuilder.CoreServicesClientsDll = createInfo.Clients.SLCoreDll;
            clientsBuilder.FrontendFrameworkDll = createInfo.Clients.SLFrontendFrameworkDll;
            clientsBuilder.IncludeDebugInfo = true;
            clientsBuilder.ModulesServicesClientsDlls = createInfo.Clients.References;
            clientsBuilder.Platform = TorveNor.Utilities.TargetFramework.SilverLightFramework;
            clientsBuilder.SilverlightLibsDirectory = createInfo.Clients.SilverLightsSDKAssembliesPath;

            try
            {
                clientsBuilder.BuildServicesClients();
            }
            catch (NoCodeGeneratedException)
            {
                log.Warn("no code was generated for Runtime Assembly .Net Client assembly");
            }
        }

        private static void CreateModuleInfo(DirectoryInfo moduleDir, ModuleInfo info)
        { 
            // Module.xml is written at the root of the staging folder, so it ends up at the top
            // level of the zip.
            ModuleInfo.Write(info, Path.Combine(moduleDir.FullName, "Module.xml"));
        }
                
        /// <summary>
        /// This is a lazy iterator: nothing runs, not even the existence check, until a caller
        /// enumerates it, and errors surface partway through. A path without wildcards must exist,
        /// or a ToolException is thrown. A wildcard pattern that matches nothing only adds a
        /// warning. Wildcards work only in the file-name part, except for a trailing ** folder when
        /// allowAllSubDirMask is set.
        /// </summary>
        private static IEnumerable<string> GetResources(string[] sources, List<string> warnings, bool allowAllSubDirMask = false)
        {
            foreach (string source in sources)
            {
                if(!source.Contains('?') && !source.Contains('*'))
                    if(!File.Exists(source))
                        throw new ToolException(string.Format("File '{0}' does not exist", source));

                Console.WriteLine("looking for '{0}'...", source);

                string dir = Path.GetDirectoryName(source);
                // A bare pattern such as *.dll has no folder part and is searched in the current
                // working directory.
                if (string.IsNullOrEmpty(dir))
                    dir = Directory.GetCurrentDirectory();

                log.Debug("dir : " + dir);

                bool searchAllSubDirs = false;
                if(allowAllSubDirMask)
                {
                    // For example, C:\objs\**\*.xml gives the folder C:\objs\**. That folder ends
                    // with **, so it becomes C:\objs\ and the pattern *.xml is searched in all
                    // subfolders.
                    if( dir.EndsWith("**") )
                    {
                        dir = dir.Replace("**", "");
                        searchAllSubDirs = true;
                    }
                }

                string pattern = Path.GetFileName(source);

                log.Debug("pattern : " + pattern);
                string[] files = !searchAllSubDirs ?
                    Directory.GetFiles(dir, pattern)
                    :
                    Directory.GetFiles(dir, pattern, SearchOption.AllDirectories);

                if (files.Length == 0)
                {
                    warnings.Add(string.Format("no file were found for source '{0}'", source));
                    log.Warn("no file were found for source '{0}'", source);
                    Console.WriteLine("Warning : no file was found looking for '{0}'", source);
                }
                else
                {
                    foreach (string filename in files)
                    {
                        yield return filename;                    
                    }
                }
            }
        }

        /// <summary>
        /// Copies the files matched by sources flat into moduleDir/resourceDirName, keyed by file
        /// name. When includeDirectories is set, entries that are directories skip the pattern
        /// expansion and have their subfolders copied recursively instead.
        /// </summary>
        private static void CopyResources(DirectoryInfo moduleDir, string resourceDirName, string[] sources, List<string> warnings, bool includeDirectories = false, bool allowAllSubDirMask = false)
        {            
            log.Debug("creating sub directory :" + resourceDirName);
            // CreateSubdirectory returns the existing folder if there is one, so a second call for
            // the same name adds files to it.
            DirectoryInfo resourceDir = moduleDir.CreateSubdirectory(resourceDirName);

            List<string> resourceSourceDirs = new List<string>();
            
            if(includeDirectories)
            {
                // First find dirs and copy there contents
                List<string> tempSources = new List<string>();
                foreach(string source in sources)
                {
                    if( Directory.Exists(source) )
                    { 
                        resourceSourceDirs.Add(source);
                    } 
                    else
                    {
                        tempSources.Add(source);
                    }                        
                }
                // Only entries that are not existing directories go on to pattern expansion, so a
                // directory is never passed to GetResources, whose existence check looks only for
                // files.
                sources = tempSources.ToArray();                
            }

            foreach (string resourcePath in GetResources(sources,warnings,allowAllSubDirMask))
            {
                Console.WriteLine("copying {0} to {1}", resourcePath, resourceDirName);
                string destinationPath = Path.Combine(resourceDir.FullName, Path.GetFileName(resourcePath));
                log.Debug("copying {0} to {1}", resourcePath, destinationPath);
                // Overwriting is off, so two sources with the same file name make the second
                // File.Copy throw IOException.
                File.Copy(resourcePath, destinationPath);
            }

            if (includeDirectories)
            {
                foreach (string sourceDir in resourceSourceDirs)
                {
                    if (Directory.Exists(sourceDir))
                    {
                        foreach (string path in Directory.EnumerateDirectories(sourceDir))
                        {
                            Console.WriteLine("copying {0} to {1}", path, resourceDirName);
                            string destinationPath = Path.Combine(resourceDir.FullName, Path.GetFileName(path));
                            log.Debug("copying {0} to {1}", path, destinationPath);
                            // Each subfolder keeps its own name under the resource folder and is
                            // copied with all of its nested folders.
                            DirectoryCopy(path,destinationPath,true);
                        }
                    }
                }
                
            }

            Console.WriteLine();
        }

        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwriting is off, so a file already present at the destination makes CopyTo
                // throw IOException.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

    }
}
