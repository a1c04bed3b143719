// Stand-in for dotless (not served): the engine, handing the compile on to lessc (Debian package
// node-less). The source goes in on standard input and the CSS comes back on standard output; lessc
// runs in the folder of the file so its relative @imports resolve; -x minifies. A failed compile
// sends lessc's message to the logger and gives an empty result.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using dotless.Core.Loggers;

namespace dotless.Core
{
	public class LessEngine : ILessEngine
	{
		// Debian's lessc needs its modules (tslib, source-map) from here; a node not built by Debian
		// does not look there by itself.
		private const string DebianNodeModules = "/usr/share/nodejs";

		private readonly bool minify;
		private readonly ILogger logger;

		public LessEngine(bool minify, ILogger logger)
		{
			this.minify = minify;
			this.logger = logger;
		}

		public bool LastTransformationSuccessful { get; private set; }

		public string TransformToCss(string source, string fileName)
		{
			var utf8 = new UTF8Encoding(false);
			var start = new ProcessStartInfo("lessc")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardInputEncoding = utf8,
				StandardOutputEncoding = utf8,
				StandardErrorEncoding = utf8
			};
			if (!string.IsNullOrEmpty(fileName))
			{
				start.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(fileName));
			}
			string nodePath = Environment.GetEnvironmentVariable("NODE_PATH");
			start.Environment["NODE_PATH"] = string.IsNullOrEmpty(nodePath) ? DebianNodeModules : nodePath + Path.PathSeparator + DebianNodeModules;
			start.ArgumentList.Add("--no-color");
			if (minify)
			{
				start.ArgumentList.Add("-x");
			}
			start.ArgumentList.Add("-");

			using (Process process = Process.Start(start))
			{
				Task<string> error = process.StandardError.ReadToEndAsync();
				Task<string> css = process.StandardOutput.ReadToEndAsync();
				process.StandardInput.Write(source);
				process.StandardInput.Close();
				process.WaitForExit();

				LastTransformationSuccessful = process.ExitCode == 0;
				if (!LastTransformationSuccessful)
				{
					if (logger != null)
					{
						logger.Error(fileName + ": " + error.Result.Trim());
					}
					return "";
				}
				return css.Result;
			}
		}
	}
}
