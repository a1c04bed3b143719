using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Step that merges the flow data into an NVelocity template kept on the step. The inputs of
	/// the step are the variables the template uses.
	/// </summary>
	[AutoRegisterStep("Custom Merge [NVelocity]", "Data", "Text")]
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|string.svg")]
	public class NVelocityMergeStep : ISyncStep, IDataConsumer
	{
		/// <summary>
		/// The folder, under the instance's base directory, that holds the template files of the
		/// merge steps; it is emptied at startup.
		/// </summary>
		public const string MERGE_TEMPLATE_DIR = "MergeTemplates";

		private const string OUTCOME_PATH = "Done";
		private const string OUTPUT_RESULT = "MergedString";

		[WritableValue]
		private string template;

		[WritableValue]
		private bool requireBracket;

		private readonly object _engineLockObject = new object();

		[PropertyClassification(0, "Template", "Merge")]
		[LongTextPropertyEditor]
		public string Template
		{
			get { return this.template; }
			set { this.template = value; }
		}

		/// <summary>
		/// With this set, only ${name} tokens count as variables of the template, and a bare $name
		/// is left as text.
		/// </summary>
		[PropertyClassification(1, "Require Bracket", "Merge")]
		public bool RequireBracket
		{
			get { return this.requireBracket; }
			set { this.requireBracket = value; }
		}

		/// <summary>
		/// The names of the variables the template uses, each once, in order of first use. Without
		/// RequireBracket these are the bare $name tokens; with it, the ${name} tokens. The loop
		/// variables of #foreach are set by the template itself and are not inputs.
		/// </summary>
		private string[] GetVariableNames()
		{
			if (string.IsNullOrEmpty(this.template))
			{
				return new string[0];
			}
			string[] loopVariables = Regex.Matches(this.template, @"#foreach\s*\(\s*\$!?\{?([A-Za-z][A-Za-z0-9_\-]*)")
				.Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			string pattern = this.requireBracket ? @"\$!?\{([A-Za-z][A-Za-z0-9_\-]*)\}" : @"\$!?([A-Za-z][A-Za-z0-9_\-]*)";
			return Regex.Matches(this.template, pattern).Cast<Match>()
				.Select(m => m.Groups[1].Value)
				.Where(name => !loopVariables.Contains(name))
				.Distinct()
				.ToArray();
		}

		/// <summary>
		/// One input per variable of the template.
		/// </summary>
		public DataDescription[] MergeInputData
		{
			get
			{
				return GetVariableNames()
					.Select(name => new DataDescription(new QuameVex(typeof(object)), name, false, true, false))
					.ToArray();
			}
		}

		public DataDescription[] InputData
		{
			get { return MergeInputData; }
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
			foreach (KeyValuePair<string, object> pair in data.DataValues)
			{
				context.Put(pair.Key, pair.Value);
			}

			StringWriter writer = new StringWriter();
			GetEngine().Evaluate(context, writer, "", new StringReader(this.template ?? string.Empty));

			return new ResultData(OUTCOME_PATH, new Dictionary<string, object>()
			{
				{OUTPUT_RESULT, writer.ToString()}
			});
		}

		NVelocity.App.VelocityEngine memoryEngine;

		private NVelocity.App.VelocityEngine GetEngine()
		{
			if (memoryEngine != null)
				return memoryEngine;

			lock (_engineLockObject)
			{
				if (memoryEngine != null)
					return memoryEngine;

				NVelocity.App.VelocityEngine engine = new NVelocity.App.VelocityEngine();
				engine.SetProperty(NVelocity.Runtime.RuntimeConstants.RUNTIME_LOG_LOGSYSTEM_CLASS, typeof(NVelocity.Runtime.Log.NullLogSystem).FullName);
				engine.Init();
				memoryEngine = engine;
				return memoryEngine;
			}
		}
	}
}
