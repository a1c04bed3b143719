/*
 * Stored entity for one rule-set run result. It keeps the serialized step start data and rule-set
 * results as byte arrays, together with the ids needed to resume a flow paused at a step. Its
 * action list lets a user finish an intercepted run down a chosen outcome path, rerun this item,
 * or rerun every intercepted item of the rule set. It is kept out of indexing and export.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace Decisions.FlowSets
{
    [ORMEntity()]
    public class RuleSetResultData : AbstractFolderEntity, IDoNotIndexEntity
    {
        [ORMPrimaryKeyField()]
        private String id;
        [ORMField()]
        private byte[] startData;
        [ORMField()]
        private byte[] breakData;
        [ORMField()]
        private string ruleSetId;
        [ORMField()]
        private string ruleSetName;
        [ORMField()]
        private string flowTrackingId;
        [ORMField()]
        private string stepTrackingId;
        /// <summary>
        /// Stored through a text field converter, so long break text is not limited by the default
        /// string column.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        private string breakText;
        [ORMField()]
        private bool isInterceptedState;

        public RuleSetResultData()
        {
        }

        /// <summary>
        /// Returns null when nothing was stored; otherwise it deserializes the bytes, forcing
        /// reference updates.
        /// </summary>
        public StepStartData GetStartData()
        {
            if(ArrayUtilities.IsEmpty(StartData))
            {
                return null;
            }
            return WritableHelper.Read<StepStartData>(this.StartData, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
        }

        /// <summary>
        /// Same pattern as GetStartData, applied to the break data.
        /// </summary>
        public RuleSetResults GetRuleSetResults()
        {
            if(ArrayUtilities.IsEmpty(BreakData))
            {
                return null;
            }
            return WritableHelper.Read<RuleSetResults>(this.BreakData, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
        }

        public String Id 
        {
            get => id;
            set => id = value;
        }

        public byte[] StartData 
        {
            get => startData;
            set => startData = value;
        }

        public byte[] BreakData 
        {
            get => breakData;
            set => breakData = value;
        }

        public string RuleSetId 
        {
            get => ruleSetId;
            set => ruleSetId = value;
        }

        public string RuleSetName 
        {
            get => ruleSetName;
            set => ruleSetName = value;
        }

        public string FlowTrackingId 
        {
            get => flowTrackingId;
            set => flowTrackingId = value;
        }

        public string StepTrackingId 
        {
            get => stepTrackingId;
            set => stepTrackingId = value;
        }

        public string BreakText 
        {
            get => breakText;
            set => breakText = value;
        }

        public bool IsInterceptedState 
        {
            get => isInterceptedState;
            set => isInterceptedState = value;
        }

        public String PkValueForCache 
        {
            get => pkValueForCache;
            set => pkValueForCache = value; 
        }

        /// <summary>
        /// Always reads true, and the setter discards its value, so every instance stays excluded
        /// from indexing.
        /// </summary>
        [TorveNor.Data.ORMapper.ORMField()]
        [PropertyHidden]
        public bool DoNotIndexContent {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Likewise fixed at true, so the entity is never exported.
        /// </summary>
        [TorveNor.Data.ORMapper.ORMField()]
        [PropertyHidden]
        public bool NeverExport
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// The break text serves as the entity description.
        /// </summary>
        public override string GetEntityDescription()
        {
            return this.BreakText;
        }
        /// <summary>
        /// Builds the actions in several layers. When folder data exists, the create actions come
        /// first, demoted to secondary display. Outcome-path actions follow when the run is still
        /// in progress. The "All Intercepted" action is always added last.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            FlowSetTemplateFolderData folderData = RuleSetUtility.GetDataForFolder(this.GetFolder());
            if (folderData != null) {
                BaseActionType[] setActions = SetElementActions.GetCreateActions(folderData, folderData.EntityId, true, this.Id);
                Array.ForEach(setActions, ca => ca.DisplayType = ActionDisplayType.Secondary);
                actions.AddRange(setActions);


                // Outcome actions need defined paths, an intercepted state and a flow that is
                // still in progress, because they resume that flow.
                if(!ArrayUtilities.IsEmpty(folderData.DefinedOutcomePaths) && IsInterceptedState && FlowEngineSteps.IsFlowComplete(FlowTrackingId) == TorveNor.Design.Flow.CoreSteps.StandardSteps.RunResult.InProgress)
                {
                    // The outcome data is computed once and shared by every path action below.
                    Dictionary<string, object> resultData = RuleSetEngine.ProcessOutcomeData(folderData.ToRuleSetConfigData(), this.GetRuleSetResults().Results);
                    
                    // The counter is raised before each use, so the paths get Order values -9, -8
                    // and so on, which keeps them in their defined order.
                    int i = -10;
                    foreach (string path in folderData.DefinedOutcomePaths)
                    {
                        i++;
                        actions.Add(new SimpleAction(path, null, (SimpleDelegate)delegate
                        {
                            // Resumes the paused step with the chosen path as its result, then
                            // tells clients the folder changed so they can refresh the view.
                            FlowEngine engine = FlowEngine.GetEngine(this.FlowTrackingId, true);
                            engine.Done(this.FlowTrackingId, this.StepTrackingId, new ResultData[1]
							{
                                new ResultData(path, resultData)
                            });
                            ClientEventsService.SendEvent(FolderMessage.FolderChangeEventId, new FolderDataChangedMessage() { FolderId = this.EntityFolderID });
                        })
                        {
                            DisplayType = ActionDisplayType.Primary,
                            Order = i
                        });
                    }

                    actions.Add(new SimpleAction("This Instance", null, (SimpleDelegate)delegate
                    {
                        this.RerunRule();
                    })
                    {
                        Category = "Run Rules",
                        DisplayType = ActionDisplayType.Secondary,
                        Order = -99
                    });
                }
            }

            // This check does not depend on folder data, so an intercepted, in-progress item gets
            // the rerun action even when its folder has no rule-set data.
            if (IsInterceptedState && FlowEngineSteps.IsFlowComplete(FlowTrackingId) == TorveNor.Design.Flow.CoreSteps.StandardSteps.RunResult.InProgress)
            {
                actions.Add(new SimpleAction("This Instance", null, (SimpleDelegate)delegate
                {
                    this.RerunRule();
                })
                {
                    Category = "Run Rules",
                    DisplayType = ActionDisplayType.Secondary,
                    Order = -99
                });
            }

            // With Order -100 this sorts ahead of the rerun action (-99). It passes the rule set
            // id with a null second argument.
            actions.Add(new SimpleAction("All Intercepted", null, (SimpleDelegate)delegate
            {
                RuleSetUtility.RerunInterceptRules(this.ruleSetId, null);
            })
            {
                Order = -100,
                Category = "Run Rules",
                DisplayType = ActionDisplayType.Secondary
            });

            return actions.ToArray();
        }

        /// <summary>
        /// Hands this stored result back to the engine to run its rule set again for this item.
        /// </summary>
        internal void RerunRule()
        {
            RuleSetEngine.RunRuleSetForItem(this);
        }
    }
}
