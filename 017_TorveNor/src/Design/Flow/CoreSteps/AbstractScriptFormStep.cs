/*
 * Base for form steps that pass a script to a fixed HTML handler page. Subclasses supply the
 * script through GetScript. CreateInstruction packs that script, together with the values of the
 * step's DataDefinitions, into a default custom form instruction. The handler URL is set at run
 * time, so it is filtered out of InputData.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	public abstract class AbstractScriptFormStep : AbstractCustomFormStep
	{
		protected abstract string GetScript(StepStartData data);

		public static string URL_TO_HANDLER = "DefaultScriptFormStep.html";
		public override CustomFormInstruction CreateInstruction(StepStartData data)
		{
			// This is set in the step data on every run from the portal base URL, so a base of X
			// gives X/DefaultScriptFormStep.html.
			data[HANDLER_URL_NAME] = PortalHelper.GetBaseUrl() + "/" + URL_TO_HANDLER;

			List<DataPair> pairs = new List<DataPair>();

			// The script goes first as ScriptData, and each DataDefinitions entry follows under
			// its own name.
			pairs.Add(new DataPair("ScriptData", GetScript(data)));

			foreach(PlaceholderData dataToHave in DataDefinitions)
			{
				object dataValue = data[dataToHave.DataName];

				pairs.Add(new DataPair(dataToHave.DataName, dataValue));
			}

			return this.CreateDefaultCustomFormInstruction(data, pairs.ToArray());
		}

		public override DataDescription[] InputData
		{
			get
			{
				return base.InputData.Where(i=>i.Name!=HANDLER_URL_NAME).ToArray();
			}
		}
	}
}
