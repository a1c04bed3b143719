/*
 * Defines the flow behavior that marks a flow as a report data source, and shapes and checks the
 * flow so InvokeFlowDataSource can run it. Validation may add or configure an end step for flows
 * in an entity-actions folder. It then reports inputs and outputs that InvokeFlowDataSource would
 * reject at run time. Saving the flow, or asking for its extra actions, attaches
 * InvokeFlowExtensionData to the registration, and InvokeFlowDataSourceFactory reads the
 * categories from it. Input declaration processing adds the PageContextId and PageIndex inputs
 * that InvokeFlowDataSource.GetData passes on each run.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Report
{
	public class ReportingFlowDataSource : DefaultFlowBehavior, ISaveAwareFlowBehavior
    {
        public override void OnBehaviorAssigned(Design.Flow.Flow f)
        {
        }

        /// <summary>
        /// Runs of reporting flows are kept out of recent results.
        /// </summary>
        public override Boolean IncludeInRecentResults { get { return false; } }

		/// <summary>
		/// When the flow's source has extension data, that data is blended in as a second context
		/// provider next to the flow. Otherwise only the flow itself is reflected.
		/// </summary>
		public IContextProvider GetContextProvider(Design.Flow.Flow flow)
        {
            if (flow.Source != null && flow.Source.ExtensionData != null)
            {
                BlenderContextProvider bcp = new BlenderContextProvider();
                bcp.AddProvider(new ReflectionContextProvider(flow));
                bcp.AddProvider(new ReflectionContextProvider(flow.Source.ExtensionData));
                return bcp;
            }
            return new ReflectionContextProvider(flow);
        }

		/// <summary>
		/// Changes the flow before checking it. When the flow's folder has an
		/// EntityActionsFolderExtention whose type name resolves, a "Done" end step is added at
		/// 400,400 if none exists. The first end step then gets a single array output "ReportData"
		/// of that type, unless it already has exactly one input definition.
		/// </summary>
		public override ValidationIssue[] RunFlowValidation(Design.Flow.Flow flow)
        {
            if (!String.IsNullOrEmpty(flow.FolderId))
            {
				// ensure endstep is present
                Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
                if (folder != null && folder.ExtensionData != null && folder.ExtensionData is EntityActionsFolderExtention)
                {
                    EntityActionsFolderExtention ext = folder.ExtensionData as EntityActionsFolderExtention;
                    if (!String.IsNullOrEmpty(ext.TypeName))
                    {
                        Type endstepOutputType = TypeUtilities.FindTypeByFullName(ext.TypeName);
                        if (endstepOutputType != null)
                        {
                            FlowStep[] endSteps = flow.GetStepsOfType(typeof(EndStep));
                            if (endSteps.Length == 0)
                            {
                                EndStep endStep = new EndStep("Done");
                                flow.AddStep(new FlowStep(endStep) { X = 400, Y = 400 });
                                endSteps = flow.GetStepsOfType(typeof(EndStep));
                            }
                            EndStepDataDescription[] endStepDataDescription = new EndStepDataDescription[] { 
                                new EndStepDataDescription() { 
                                    Name = "ReportData", 
                                    Type = new QuameVex(endstepOutputType), 
                                    IsArray = true
                                }
                            };
                            if ((endSteps[0].WrappedStep as EndStep).InputDataDefinitions == null || (endSteps[0].WrappedStep as EndStep).InputDataDefinitions.Length != 1)
                            {
                                (endSteps[0].WrappedStep as EndStep).InputDataDefinitions = endStepDataDescription;
                            }
                        }
                    }
                }
			}

			// Collects every problem instead of stopping at the first. These checks match the
			// exceptions that InvokeFlowDataSource.GetOutputType and GetEntityDelegation throw at
			// run time.
			List<ValidationIssue> issues = new List<ValidationIssue>();
            if (flow.InputData != null)
            foreach (DataDescription prop in flow.InputData)
			{
				if( !(prop.Type is QuameVex) )
				{
					issues.Add( new ValidationIssue(this, String.Format("Invalid Input: {0}. Only inputs of native types are allowed in reporting flows", prop.Name)) );
				}

				string issue = StringUtils.ValidateDataTypeName(prop.Name);
				if( !String.IsNullOrEmpty(issue) )
				{
					issues.Add( new ValidationIssue(this, String.Format("Invalid Input: {0}. {1}", prop.Name, issue)) );
				}
			}

            // The output checks form one chain, so only the first failing shape rule is reported.
            // The list and name checks run only once a single output exists.
            OutcomeScenarioData[] outcomeScenarios = flow.OutcomeScenarios;
            if (outcomeScenarios == null || outcomeScenarios.Length != 1)
            {
                issues.Add(new ValidationIssue(this, "Only one outcome is allowed on reporting flows"));
            }
            else if (outcomeScenarios[0].OutputData == null || outcomeScenarios[0].OutputData.Length != 1)
            {
                issues.Add(new ValidationIssue(this, "The outcome scenario on a flow must have one outcome data"));
            }

            else if (outcomeScenarios[0].OutputData != null && outcomeScenarios[0].OutputData[0] != null)
            {
                if (!outcomeScenarios[0].OutputData[0].IsList)
                {
                    issues.Add(new ValidationIssue(this, "The outcome scenario data " + outcomeScenarios[0].OutputData[0].Name + " must be a list"));
                }
                if (outcomeScenarios[0].OutputData[0].Name != null)
                {
                    string issue = StringUtils.ValidateDataTypeName(outcomeScenarios[0].OutputData[0].Name);
                    if (!String.IsNullOrEmpty(issue))
                    {
                        issues.Add(new ValidationIssue(this, String.Format("Invalid Output: {0}. {1}", outcomeScenarios[0].OutputData[0].Name, issue)));
                    }
                }
            }

            return issues.ToArray();
        }

        public override string Name
        {
            get
            {
                return "Report Data Source Flow";
            }
        }

        public override string Category
        {
            get
            {
                return "For Reports/Pages";
            }
        }

        public override string GetDescription()
        {
            return
					"Report Data Source Flows adds flexibility to the Report Designer by sourcing data reported on from a Flow. "
                + "This data can come from different sources and joined together. This flow must be synchronous and must have on the end step an output of a List of a DataType.";
        }

        public override Boolean IsUserSettable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Attaches and stores default extension data the first time a registration without any is
        /// saved. Existing extension data is left unchanged.
        /// </summary>
        public void OnSave(ElementRegistration elementRegistration, Design.Flow.Flow flow)
        {
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new InvokeFlowExtensionData();
                elementRegistration.SetDirty();
                new DynamicORM().Store(elementRegistration);
            }
        }

        /// <summary>
        /// Makes sure extension data exists before offering the edit action, because the action
        /// edits that object directly. Confirming the dialog stores it through SetExtensionData.
        /// </summary>
        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Design.Flow.Flow flow)
        {
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new InvokeFlowExtensionData();
                elementRegistration.SetDirty();
                new DynamicORM().Store(elementRegistration);
            }
            return new BaseActionType[] { new EditObjectAction(typeof(ElementRegistration), "Set Report Folder Location", "", "Report Folder Location", elementRegistration.ExtensionData, null, SetExtensionData) { OkActionName = "SAVE LOCATION", CancelActionName = null } };
        }

        /// <summary>
        /// Marks the edited extension entity dirty before storing it through a new DynamicORM
        /// instance.
        /// </summary>
        private void SetExtensionData(AbstractUserContext usercontext, object obj)
        {
            (obj as IORMEntity).SetDirty();
            new DynamicORM().Store(obj as IORMEntity);
        }

        public override string GetUserMessage(Flow.Flow f)
        {
            return "Reporting Data Flows take in simple inputs and outputs need to be a list";
        }

        /// <summary>
        /// Makes sure the declared inputs include PageContextId as a string. An input of that name
        /// with another type does not count, so a string input of the same name is appended next to
        /// it.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Design.Flow.Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> flowInput = new List<DataDescription>(inputData);
            if (!flowInput.Any(s => s.Name == InvokeFlowDataSource.PAGE_CONTEXT_ID_PARAM_NAME && s.Type.Name == typeof(string).Name))
            {
                flowInput.Add(new DataDescription(typeof(string), InvokeFlowDataSource.PAGE_CONTEXT_ID_PARAM_NAME));
            }
            // PageIndex is added only when a string input with that name is missing.
            if (!flowInput.Any(s => s.Name == InvokeFlowDataSource.PAGE_INDEX_PARAM_NAME && s.Type.Name == typeof(string).Name))
            {
                flowInput.Add(new DataDescription(typeof(string), InvokeFlowDataSource.PAGE_INDEX_PARAM_NAME));
            }
            return flowInput.ToArray();
        }

        public override string CreateGalleryImage => "behavior icons|report-data.svg";
    }
}
