/*
 * Script form step whose script comes either from an NVelocity template stored in the step or from
 * a Script input, depending on Source. When Source is ScriptSource.Data, GetScript puts
 * CallbackUrl, FlowTrackingId and StepTrackingId into the step data and merges the template.
 * Otherwise the Script input is used. InputData changes with Source, and the token properties show
 * the template variable names read-only.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[AutoRegisterStep("Script Form", new string[] { "Designer Entities", "Forms [Interaction]" })]
	public class ScriptFormStep : AbstractScriptFormStep
	{
		static Log LOG = new Log("FlowStep");
		[WritableValue]
		private NVelocityMergeStep mergeStep = new NVelocityMergeStep() { RequireBracket = true };

		[WritableValue]
		private ScriptSource source;

		public ScriptFormStep()
		{
		}

		[PropertyClassification(new string[]{"Script"}, "Script Data [NVelocity]", 2)]
		[LongTextPropertyEditor]
		[PropertyHiddenByValue("Source", ScriptSource.Data, true)]
		public string ScriptData
		{
			get
			{
				this.mergeStep.RequireBracket = true;
				return this.mergeStep.Template;
			}

			set
			{
				this.mergeStep.Template = value;
				OnPropertyChanged("ScriptData");
			}
		}

		[PropertyClassification(new string[]{"Script"}, "Callback Url Token", 1)]
		[ReadonlyEditor]
		[PropertyHiddenByValue("Source", ScriptSource.Data, true)]
		public string CallbackUrlTokenForScript
		{
			get
			{
				// Returns the fixed token text ${CallbackUrl}, and writes are ignored.
				return "${"+"CallbackUrl"+"}";
			}

			set
			{
			}
		}

		[PropertyClassification(new string[] { "Script" }, "Flow Tracking Id Token", 1)]
		[ReadonlyEditor]
		[PropertyHiddenByValue("Source", ScriptSource.Data, true)]
		public string FlowTrackingIdTokenForScript
		{
			get
			{
				return "${" + "FlowTrackingId" + "}";
			}

			set
			{
			}
		}

		[PropertyClassification(new string[] { "Script" }, "Step Tracking Id Token", 1)]
		[ReadonlyEditor]
		[PropertyHiddenByValue("Source", ScriptSource.Data, true)]
		public string StepTrackingIdTokenForScript
		{
			get
			{
				return "${" + "StepTrackingId" + "}";
			}

			set
			{
			}
		}

		[PropertyClassification(new string[]{"Script"}, "Script Source", 0)]
		public ScriptSource Source
		{
			get { return source; }
			set
			{
				// InputData depends on Source, so both are reported as changed.
				source = value;
				OnPropertyChanged("Source");
				OnPropertyChanged("InputData");
			}
		}

		public override DataDescription[] InputData
		{
			get
			{
				DataDescription[] inputData = base.InputData;
				if(this.source == ScriptSource.Data)
				{
					// Merge inputs come first, then the base inputs. Any input named like the
					// handler URL or the three tracking variables is dropped, because GetScript
					// fills those in. For example, a template using ${Customer} and ${CallbackUrl}
					// exposes only Customer plus the base inputs.
					return (this.mergeStep.InputData ?? new DataDescription[0]).Concat(inputData).Where(i => !IsAutomaticVariable(i.Name)).ToArray();
				}
				else
				{
					// The script arrives as a long-text Script input placed first, and the handler
					// URL is removed from the base list.
					return new DataDescription[] { new DataDescription(typeof(string), "Script") { EditorAttribute = new LongTextPropertyEditorAttribute() } }.Concat(inputData.Where(i=>i.Name!=HANDLER_URL_NAME)).ToArray();
				}
			}
		}

		private bool IsAutomaticVariable(string p)
		{
			return !string.IsNullOrEmpty(p) && (p.Equals(HANDLER_URL_NAME, StringComparison.OrdinalIgnoreCase) || p.Equals("CallbackUrl", StringComparison.OrdinalIgnoreCase) || p.Equals("StepTrackingId", StringComparison.OrdinalIgnoreCase) || p.Equals("FlowTrackingId", StringComparison.OrdinalIgnoreCase));
		}

		protected override string GetScript(StepStartData data)
		{
			string script=null;
			if(this.source==ScriptSource.Data)
			{
				// An unset template is replaced with placeholder text through the setter, so the
				// placeholder stays in the step.
				if(this.ScriptData==null)
				{
					ScriptData="Script Goes Here";
				}
				// These three values must be in the data before Run so that their template tokens
				// resolve.
				data["CallbackUrl"]=GetCallbackUrl(data);
				data["FlowTrackingId"]=data.FlowTrackingID;
				data["StepTrackingId"]=data.StepTrackingID;
				// A MergedString value that is not a string gives a null script.
				script=this.mergeStep.Run(data)["MergedString"] as string;
			}
			else
			{
				// A Script input that is not a string gives a null script.
				script=data["Script"] as string;
			}
			LOG.Debug("Script returned from script step: {0}",script);
			return script;
		}

		public override DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
		{
			// The Script input gets its own DataDescriptionInformation, and every other input
			// falls back to the base rules.
			if(data.Name=="Script")
			{
				return new DataDescriptionInformation(new string[] { "Script" }, 1);
			}
			return base.GetDataDescriptionInfo(data);
		}
	}
}
