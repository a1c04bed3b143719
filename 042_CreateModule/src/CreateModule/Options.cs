/*
 * Holds the command-line switch spellings as compile-time string constants, each beginning with a
 * dash, plus one environment variable name. Code that matches arguments or looks up an options
 * dictionary, for example through Extenders.HasValue, can use these constants so every place
 * agrees on the exact text.
 */
namespace CreateModule
{
    /// <summary>
    /// Being static and internal, it cannot be instantiated or used from outside this assembly.
    /// </summary>
    internal static class Options
    {
        public const string OP_SDKDIR = "-sdk";
        public const string OP_SERVICES = "-services";
        public const string OP_CLILIBS = "-clilibs";
        public const string OP_SLLIBS = "-sllibs";
        public const string OP_COMPSLIBS = "-compslibs";
        public const string OP_WEBLIBS = "-weblibs";
        public const string OP_WEBPAGES = "-webpages";
        public const string OP_MVCVIEWS = "-mvcviews";
        public const string OP_MVCSCRIPTS = "-mvcscripts";
        public const string OP_MVCSTYLES = "-mvcstyles";
        public const string OP_MVCLIBS = "-mvclibs";
        public const string OP_JS_CLIENTS = "-jsclients";
        public const string OP_AGENTLIBS = "-agentlibs";
        /// <summary>
        /// The text typed on the command line is "-scripts", which is shorter than the constant's
        /// name suggests.
        /// </summary>
        public const string OP_INSTALL_SCRIPTS = "-scripts";
        public const string OP_OBJECTS = "-objects";
        public const string OP_OUTPUT = "-output";
        public const string OP_MSSQL = "-mssql";
        public const string OP_MYSQL = "-mysql";
        public const string OP_ORACLE = "-oracle";
        public const string OP_FILERESOURCES = "-fileresources";
        public const string OP_AZURE = "-azure";
        public const string OP_REFERENCE = "-reference";
        public const string OP_SL_REFERENCE = "-slreference";
        public const string OP_NET_REFERENCE = "-netreference";
        /// <summary>
        /// The switch is spelled singular on the command line, although the constant's name is
        /// plural.
        /// </summary>
        public const string OP_FAILIFWARNINGS = "-failifwarning";
        public const string OP_SLSDKDIRECTORY = "-slsdkdir";
        public const string OP_CORECLIENTSDIRECTORY = "-coreclientsdir";
        public const string OP_FRONTENDCLIENTSDIRECTORY = "-frontendclientsdir";
        public const string OP_BUILDNETCLIENTS = "-buildnetclients";
        public const string OP_BUILDSLCLIENTS = "-buildslclients";
        public const string OP_BUILDJSCLIENTS = "-buildjsclients";
        public const string OP_BUILDCLIENTS = "-buildclients";
        public const string OP_REFMODULES = "-refmodules";
        public const string OP_VERSION = "-version";
        public const string OP_BUILDRUNTIMEASSEMBLYCLIENTS = "-buildruntimeassemblyclients";
        public const string OP_BUILD_FILE = "-buildfile";
        public const string OP_BUILD_MODULE = "-buildmodule";
        public const string OP_PARALLEL = "-parallel";
        /// <summary>
        /// Names an environment variable rather than a switch, so it has no leading dash.
        /// </summary>
        public const string ENV_VAR_PARALLEL = "decbuildmulticore";
    }
}
