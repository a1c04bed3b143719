/*
 * Runs the setup flow that edits a shared flow registration's stored input values. A setup flow's
 * id is matched to its main flow by the text before the first dot, so "orders.edit" maps to
 * "orders", and an id without a dot maps to itself. On input, the behavior finds or builds the
 * registration, puts it into the state data and pre-fills the main flow's inputs from its
 * ExtraData. The input declaration adds the registration object and every main-flow input. When
 * the flow ends without a Cancel result, the edited values are written back to the registration
 * and stored.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.EntityActions
{
    using Flow = TorveNor.Design.Flow.Flow;

    public class EditSharedFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// These are shared by all instances; the main flow's behavior decides which one fetches
        /// the registration.
        /// </summary>
        static ORM<RegisterSharedTransitionFlow> transORM = new ORM<RegisterSharedTransitionFlow>();
        static ORM<RegisterSharedActionFlow> userORM = new ORM<RegisterSharedActionFlow>();
        public override string Name { get { return "Edit Shared Flow Data"; } }

        public override bool IsUserSettable
        {
            get
            {
                return false;    
            }
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

		public override void ProcessInputValues(Flow flow, FlowStateData data)
		{
			Flow mainFlow = FlowEngine.GetFlow(flow.Id.Split('.').FirstOrDefault());
            AbstractRegisterSharedFlow register = null;
            string value = data[SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID] as string;
            // When there is no registration id, a new registration is built from the
            // VALID_IN_STATE and FOLDER_ID values, with that single state as its state list.
            if (value == null)
            {
                string validInState = data["VALID_IN_STATE"] as string;
                string folderId = data["FOLDER_ID"] as string;
                register = SharedFlowUtils.RegisterSharedFlowByBehavior(mainFlow.Id, folderId, new[] { validInState });
            }
            else if (mainFlow.GetFlowBehavior() is SharedFolderStateTransitionFlow)
            {
                register = transORM.Fetch(value);
            }
            else
            {
                register = userORM.Fetch(value);
            }

            if (register != null)
            {
                data[SharedFlowConsts.REGISTRATION_OBJECT] = register;
                // Only main-flow inputs that have a stored value of the same name are filled;
                // other inputs keep whatever the state data already holds.
                foreach (DataDescription mainInput in mainFlow.InputData)
                {
                    var extraData = register.ExtraData.FirstOrDefault(i => i.Name == mainInput.Name);
                    if (extraData != null)
                    {
                        data[mainInput.Name] = extraData.OutputValue;
                    }
                }
            }
			
			base.ProcessInputValues(flow, data);
        }

		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			List<Flow> relatedFlows = FlowEditService.GetAllFlows(flow.Id.Split('.').FirstOrDefault());
			
			// When there are no related flows, the declarations are returned unchanged and the
			// base processing is not applied.
			if(relatedFlows == null || relatedFlows.Count == 0)
				return inputData;
			
			// This checks the flow's own saved inputs, not the incoming array, so the registration
			// input is added for as long as the flow does not declare it itself.
			bool doesntHaveDescription = flow.InputData.FirstOrDefault(i => i.Name == SharedFlowConsts.REGISTRATION_OBJECT) == null;
			
			if (doesntHaveDescription)
			{
				if (relatedFlows.FirstOrDefault().GetFlowBehavior() is SharedFolderStateTransitionFlow)
				{
					inputData = inputData.Concat(new[] {
										new DataDescription(typeof(RegisterSharedTransitionFlow), SharedFlowConsts.REGISTRATION_OBJECT, false)
									}).ToArray();
				}
				else
				{
					inputData = inputData.Concat(new[] {
					    new DataDescription(typeof(RegisterSharedActionFlow), SharedFlowConsts.REGISTRATION_OBJECT, false)
				    }).ToArray();
				}

			}
			
			foreach (Flow mainFlow in relatedFlows)
			{    
				// Names are checked against the growing array, so when several related flows share
				// an input name, only the first one found is added.
				foreach (DataDescription mainInput in mainFlow.InputData)
				{
					if (inputData.FirstOrDefault(i => i.Name == mainInput.Name) == null)
					{
					    DataDescription desc = new DataDescription(mainInput.Type, mainInput.Name, mainInput.IsList, false, false);
						inputData = inputData.Concat(new[] {
						    desc
					    }).ToArray();
					}
				}
			}
			
			return base.ProcessInputDeclaration(flow, inputData);
		}

        public override void OnFlowEnded(Flow f, PrimaryFlowTrackingData data, AbstractResultState result)
        {
            // Because of the null-conditional chain, a result that is not a CompletedResult, or
            // has no results, compares unequal to "Cancel" and also saves; only a first result
            // path of exactly "Cancel" skips the write-back.
            if ((result as CompletedResult)?.Results?.FirstOrDefault()?.ResultPath != "Cancel")
            {
                var extraData = data.LastFlowStateData[SharedFlowConsts.REGISTRATION_OBJECT];
                if (extraData != null)
                {
                    if (extraData is AbstractRegisterSharedFlow)
                    {
                        Flow mainFlow = FlowEngine.GetFlow(f.Id.Split('.').FirstOrDefault());
                        List<DataPair> pairs = new List<DataPair>();
                        foreach (DataDescription var in mainFlow.InputData)
                        {
                            // ExtraData is rebuilt from scratch, so a main-flow input that fails
                            // this check loses any value stored for it before.
                            if (data.LastFlowStateData.ContainsValue(var.Name))
                            {
                                pairs.Add(new DataPair(var.Name, data.LastFlowStateData[var.Name]));
                            }
                        }
                        var reg = extraData as AbstractRegisterSharedFlow;
                        reg.ExtraData = pairs.ToArray();
                        reg.Store();
                    }

                }
            }

			base.OnFlowEnded(f, data, result);
        }
    }
}
