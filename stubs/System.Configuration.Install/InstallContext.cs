// Stand-in for the .NET Framework's System.Configuration.Install (not served for .NET): the parameters of one install run.
using System.Collections.Specialized;

namespace System.Configuration.Install
{
	public class InstallContext
	{
		public InstallContext()
			: this(null, null)
		{
		}

		public InstallContext(string logFilePath, string[] commandLine)
		{
			Parameters = ParseCommandLine(commandLine);
			if (logFilePath != null)
				Parameters["logfile"] = logFilePath;
		}

		public StringDictionary Parameters { get; private set; }

		// Reads "/name=value", "-name=value" and "/flag" arguments; a flag stands for "true".
		protected static StringDictionary ParseCommandLine(string[] args)
		{
			StringDictionary parameters = new StringDictionary();
			if (args == null)
				return parameters;
			foreach (string arg in args)
			{
				string item = arg;
				if (item.StartsWith("/", StringComparison.Ordinal) || item.StartsWith("-", StringComparison.Ordinal))
					item = item.Substring(1);
				int eq = item.IndexOf('=');
				if (eq < 0)
					parameters[item.Trim()] = "true";
				else
					parameters[item.Substring(0, eq).Trim()] = item.Substring(eq + 1).Trim();
			}
			return parameters;
		}
	}
}
