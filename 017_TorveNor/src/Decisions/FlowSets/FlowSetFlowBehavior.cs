/*
 * Shared base for the rule-set flow behaviors: users can't pick it, flow inputs are hidden and
 * order is shown. ProcessInputDeclaration merges inputs from three sources by name, and a later
 * source wins: the flow's declared inputs, then the folder's FlowInputs, then the added data of a
 * set folder. Unit-test lookups go through RuleSetUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.RuleSet.BootInitializers;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;

namespace Decisions.FlowSets
{
    public abstract class FlowSetFlowBehavior : DefaultFlowBehavior, IUnitTestsProvider
    {
        public override bool IsUserSettable
        {
            get => false;
        }

		public override bool ShowFlowInputs
		{
			get => false;
		}

		public override bool ShowOrder
		{
			get => true;
		}

		public override string GetUnitTestFolderId(Flow f)
        {
            return RuleSetUtility.GetUnitTestFolderForFlow(f);
        }

        public UnitTest[] GetUnitTests(ElementRegistration reg)
        {
            // Keeps only tests whose extension type is FlowUnitTestData and drops other test kinds
            // for the same registration.
            return RuleSetUtility.GetUnitTests(reg).Where(s => s.GetExtensionType() == typeof(FlowUnitTestData)).ToArray();
        }

		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{

			// Keyed by name, so a later source replaces an earlier entry. For example, an input
			// "Amount" declared on the flow is replaced by a folder input also named "Amount".
			Dictionary<string, DataDescription> output = new Dictionary<string, DataDescription>();

			if (inputData != null)
			{
				Array.ForEach(inputData, (id) => output[id.Name] = id);
			}

			//now, process what we know about the Folder's flow inputs and grab those
			FlowSetTemplateFolderData data = RuleSetUtility.GetDataForFlow(flow);

			if(ArrayUtilities.IsNotEmpty(data?.FlowInputs))
            {
				Array.ForEach(data.FlowInputs, (fi) => output[fi.Name] = fi.ToDataDescription());
			}

            //pull from the reference set folder if this function behavior is the **extension** behavior only, NOT the template behavior
            string FolderId = flow.FolderId;
            Folder TargetFolder = new ORM<Folder>().Fetch(FolderId);
            // For FlowSetDataExtensionBehavior the lookup moves up to the parent folder, and it
            // keeps that folder only if it has FlowSetFolderBehavior; otherwise nothing is merged.
            // Other behaviors use the flow's own folder directly.
            if(TargetFolder != null && this is FlowSetDataExtensionBehavior)
            {
                TargetFolder = TargetFolder.GetFolder();
                if(!(TargetFolder.GetFolderBehavior() is FlowSetFolderBehavior))
                {
                    TargetFolder = null;
                }
            }

            if(TargetFolder != null)
            {
                foreach (DataDescription DataDescriptionFromDetails in FlowSetFolderData.GetAddedDataForFolder(TargetFolder))
			    {
				    output[DataDescriptionFromDetails.Name] = DataDescriptionFromDetails;
			    }
            }

			return output.Values.ToArray();
		}

        public void ProcessAfterImport(ElementRegistration reg)
        {
            // After an import, the imported component's registration id is passed on so its unit
            // tests can be filled with it.
            PopulateForElementRegistrationIdForUnitTests.FillForElementRegistrationId(reg.ComponentRegistrationId); 
        }

	}
}
