/*
 * Runs a stored R script as a synchronous flow step. Setting ScriptId calls InitializeStep, which
 * fetches the RScript record through the ORM and caches its file bytes, executable path and input
 * names in fields that Run depends on. Run writes the bytes to a temporary .R file and starts the
 * executable with that file path, followed by the non-empty string values of the declared inputs.
 * Captured standard output goes out on the Success path. Text on standard error, a missing
 * executable path or any exception goes out on the Error path. The temporary file is deleted in a
 * finally block whatever the outcome.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Decisions.R
{	
	[Writable]
	public class ExecuteRScriptStep : ISyncStep, IDataConsumer
	{
		const string SCRIPT_ERROR_OUTPUT_NAME = "ScriptError";
		const string SCRIPT_SUCCESS_OUTPUT_NAME = "ScriptOutput";

		const string SCRIPT_ERROR_PATH = "Error";
		const string SCRIPT_SUCCESS_PATH = "Success";

		string scriptId;
		[PropertyHidden]
		[WritableValue]
		public string ScriptId
		{
			get
			{
				return scriptId;
			}
			set
			{
				scriptId = value;
				// InitializeStep does nothing once scriptFile is non-null, so only the first id
				// whose record has a file fills the cached fields.
				InitializeStep();
			}
		}

		Log logger = new Log("ExecuteRScriptStep");

		public ExecuteRScriptStep() { }

		public ExecuteRScriptStep(string scriptId)
		{
			ScriptId = scriptId;
		}

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new[]
				{
					new OutcomeScenarioData(SCRIPT_SUCCESS_PATH, new DataDescription(typeof(string), SCRIPT_SUCCESS_OUTPUT_NAME)),
					new OutcomeScenarioData(SCRIPT_ERROR_PATH, new DataDescription(typeof(string), SCRIPT_ERROR_OUTPUT_NAME)),
				};
			}
		}
		byte[] scriptFile;
		string rScriptPath;
		[WritableValue]
		string[] inputs;
		/// <summary>
		/// Each stored input name becomes a string input of the step; when no names were loaded
		/// this yields null rather than an empty array.
		/// </summary>
		public DataDescription[] InputData => inputs?.Select(input => new DataDescription(new QuameVex(typeof(string)), input, false, true, false)).ToArray();

		public ResultData Run(StepStartData data)
		{
			string rTempPath = null;
			if (string.IsNullOrEmpty(rScriptPath))
			{
				return new ResultData(SCRIPT_ERROR_PATH, new DataPair[] { new DataPair(SCRIPT_ERROR_OUTPUT_NAME, "RScript path not defined. Please add it in designer settings or in script.") });
			}
			try
			{
				List<string> args = new List<string>();
				// Inputs that are absent, not strings or empty are dropped, so later values shift
				// position; with inputs a, b, c and b empty, the script receives only a's and c's
				// values as its first two arguments.
				foreach (string input in inputs ?? new string[0])
				{
					if (data.Data.ContainsKey(input) && !string.IsNullOrEmpty(data.Data[input] as string))
					{
						args.Add(data.Data[input] as string);
					}
				}
				// The script file is always the first argument, ahead of the input values.
				rTempPath = CreateTempRFile();
				var startinfo = new ProcessStartInfo(rScriptPath)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					Arguments = QuoteArgument(rTempPath) + " " + string.Join(" ", args.Select(QuoteArgument)),
				};
				string output = null;
				string error = null;
				using (Process p = Process.Start(startinfo))
				{
					// Standard error is drained asynchronously while standard output is read to
					// the end, so a full error pipe cannot stall the child and leave this read
					// waiting forever.
					var errorTask = p.StandardError.ReadToEndAsync();
					using (StreamReader reader = p.StandardOutput)
					{
						output = reader.ReadToEnd();
					}
					using (StreamReader reader = p.StandardError)
					{
						error = errorTask.Result;
					}
				}
				// Any standard error text selects the Error path and discards the captured output,
				// even when the script also printed results.
				if (!string.IsNullOrEmpty(error))
				{
					return new ResultData(SCRIPT_ERROR_PATH, new DataPair[] { new DataPair(SCRIPT_ERROR_OUTPUT_NAME, error) });
				}
				return new ResultData(SCRIPT_SUCCESS_PATH, new DataPair[] { new DataPair(SCRIPT_SUCCESS_OUTPUT_NAME, output) });
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				return new ResultData(SCRIPT_ERROR_PATH, new DataPair[] { new DataPair(SCRIPT_ERROR_OUTPUT_NAME, ex.Message) });
			}
			finally
			{
				// File.Exists returns false for a null path, so this cleanup is harmless when the
				// exception came before the temporary file was created.
				if (File.Exists(rTempPath))
				{
					File.Delete(rTempPath);
				}
			}
		}

		/// <summary>
		/// Leaves a non-empty value without spaces, tabs, newlines or quotes unchanged; otherwise
		/// wraps it in quotes, doubles backslashes that precede a quote or the closing quote, and
		/// escapes each quote, so C:\my dir\ becomes "C:\my dir\\" and an empty string becomes "".
		/// </summary>
		private static string QuoteArgument(string argument)
		{
			if (!string.IsNullOrEmpty(argument) && argument.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
			{
				return argument;
			}
			StringBuilder quoted = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in argument ?? string.Empty)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
				{
					quoted.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					quoted.Append('\\', backslashes);
				}
				backslashes = 0;
				quoted.Append(c);
			}
			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		}

		/// <summary>
		/// Builds a random .R name in the temp folder and writes the cached script bytes there;
		/// when scriptFile is null no file is written but the path is still returned.
		/// </summary>
		private string CreateTempRFile()
		{
			string tempFileName = Path.GetRandomFileName();
			tempFileName = Path.ChangeExtension(tempFileName, ".R");
			string tempFilePath = Path.Combine(Path.GetTempPath(), tempFileName);
			try
			{
				if (File.Exists(tempFilePath))
				{
					File.Delete(tempFilePath);
				}
				if (scriptFile != null)
				{
					File.WriteAllBytes(tempFilePath, scriptFile);
				}
				return tempFilePath;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Loads the RScript with id scriptId and throws if it is missing; RScriptPath on the
		/// record resolves the executable from module settings or the custom path.
		/// </summary>
		private void InitializeStep()
		{
			if (scriptFile == null)
			{
				var orm = new ORM<RScript>();
				var scriptDef = orm.Fetch(scriptId);
				if (scriptDef == null)
				{
					throw new Exception($"could not find script object with id: {scriptId}");
				}
				scriptFile = scriptDef.ScriptFile;
				rScriptPath = scriptDef.RScriptPath;
				inputs = scriptDef.Inputs;
			}
		}
	}
}
