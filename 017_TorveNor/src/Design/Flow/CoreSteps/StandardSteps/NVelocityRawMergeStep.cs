/*
 * Merges an NVelocity template string with named parameters and returns the merged text. Run puts
 * every parameter into a context and stores the template text as a file in the shared merge
 * template directory. It then merges that file through a per-instance engine that loads and caches
 * templates from the directory. If that fails, the text is evaluated directly. DirectoryPath
 * creates the directory on first use, and GetEngine builds the engine lazily with that directory
 * as its loader path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Step that merges a raw NVelocity template with the given parameters into a string.
	/// </summary>
	[AutoRegisterStep("Custom Merge Raw [NVelocity]", "Data", "Text")]
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|string.svg")]
	public class NVelocityRawMergeStep : ISyncStep, IDataConsumer
	{
		private const string INPUT_TEMPLATE = "Template";
		private const string INPUT_PARAMETERS = "Parameters";

		private const string OUTCOME_PATH = "Done";
		private const string OUTPUT_RESULT = "MergedString";

		/// <summary>
		/// This static lock guards directory creation across all instances. The engine lock below
		/// is per instance because each instance owns its own engine.
		/// </summary>
		private static readonly object _lockObject = new object();
		private readonly object _engineLockObject = new object();
		/// <summary>
		/// Each step instance writes each template text to a file named by this value and a hash of
		/// the text, so the file is written once and then reused for that same text.
		/// </summary>
		private string _resourceGuid = Guid.NewGuid().ToString();

		#region IDataProducer Members

		public DataDescription[] InputData
		{
			get
			{
				return new DataDescription[]
				{
					new DataDescription(new QuameVex(typeof(string)), INPUT_TEMPLATE, false, false, false),
					new DataDescription(new QuameVex(typeof(DataPair)), INPUT_PARAMETERS, true, false, false),
				};
			}
		}

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData(OUTCOME_PATH,
						new DataDescription[]
						{
							new DataDescription(new QuameVex(typeof(string)), OUTPUT_RESULT, false, false, true)
							})
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			NVelocity.VelocityContext context = new NVelocity.VelocityContext();

			string templateText = data.Data[INPUT_TEMPLATE] as string;
			DataPair[] parameters = data.Data[INPUT_PARAMETERS] as DataPair[];
			// A null, empty or whitespace-only template and a missing or empty parameter array are
			// both rejected before any file is written.
			if (string.IsNullOrWhiteSpace(templateText))
			{
				throw new ArgumentNullException("template");
			}

			if (parameters == null || parameters.Length < 1)
			{
				throw new ArgumentNullException("parameters");
			}

			// Parameters with the same Name overwrite each other in the context, so the last one
			// wins.
			foreach (DataPair pair in parameters)
			{
                context.Put(pair.Name, pair.OutputValue);
			}

			// The name joins this instance's GUID with the hex SHA-256 of the UTF-8 text: 36 GUID
			// characters, an underscore and 64 hex characters. Identical text therefore maps to
			// one file per instance, which is the name the engine's resource cache keys on.
			string resourceName = _resourceGuid + "_" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(templateText)));
			string path = Path.Combine(DirectoryPath, resourceName);
			StringWriter writer = new StringWriter();
			try
			{
				// The template file is written only if absent; other template text has another
				// file name, so a later run never merges the text stored by an earlier run.
				if (!File.Exists(path))
				{
					File.WriteAllText(path, templateText);
				}

				GetEngine().MergeTemplate(resourceName, "UTF-8", context, writer);
			}
			catch
			{
                // Any failure in writing or merging lands here. The writer is replaced so partial
                // output from the failed merge is dropped, and the same context is evaluated
                // against the raw text.
                new Log("NVelocity").Warn("Falling back to evaluate for NVelocity");

				writer = new StringWriter();
				var templateTextReader = new StringReader(templateText);
				GetEngine().Evaluate(context, writer, "", templateTextReader);
			}

			// The single outcome carries the merged text under the key declared in
			// OutcomeScenarios.
			return new ResultData(OUTCOME_PATH, new Dictionary<string, object>()
			{
				{OUTPUT_RESULT, writer.ToString()}
			});
		}

		#endregion

		/// <summary>
		/// GetEngine creates this once per instance using a double-checked lock. Logging is routed
		/// to NullLogSystem and the file loader's template cache is turned on.
		/// </summary>
		NVelocity.App.VelocityEngine memoryEngine;
		public NVelocity.App.VelocityEngine GetEngine()
		{
			if (memoryEngine != null)
				return memoryEngine;

			lock (_engineLockObject)
			{
				if (memoryEngine != null)
					return memoryEngine;

				memoryEngine = new NVelocity.App.VelocityEngine();
				memoryEngine.SetProperty(NVelocity.Runtime.RuntimeConstants.RUNTIME_LOG_LOGSYSTEM_CLASS, typeof(NVelocity.Runtime.Log.NullLogSystem).FullName);
				memoryEngine.SetProperty(NVelocity.Runtime.RuntimeConstants.FILE_RESOURCE_LOADER_PATH, DirectoryPath);
				memoryEngine.SetProperty(NVelocity.Runtime.RuntimeConstants.FILE_RESOURCE_LOADER_CACHE, "true");
				memoryEngine.Init();
				return memoryEngine;
			}
		}


		private static string _directoryPath;

		private static string DirectoryPath
		{
			get
			{
				if (_directoryPath != null)
				{
					return _directoryPath;
				}

				// This is the same base directory and subdirectory name that CleanMergeTemplates
				// empties at initialization.
				_directoryPath = Path.Combine(Settings.InstanceSettings.BaseDirectory, NVelocityMergeStep.MERGE_TEMPLATE_DIR);
				if (!Directory.Exists(_directoryPath))
				{
					lock (_lockObject)
					{
						if (!Directory.Exists(_directoryPath))
						{
							Directory.CreateDirectory(_directoryPath);
						}
					}
				}

				return _directoryPath;
			}
		}
	}
}
