/*
 * Abstract flow behavior for template flows in a flow set, plus ChangeFlowSetBehavior, a designer
 * object that switches a flow between the flow-set behavior types its template folder allows. The
 * flow behavior takes unit tests from the flow-set test folder and appends the template's input
 * data to the flow's declared inputs. It shows input data only for parameterized templates. Its
 * context provider combines the flow's own properties with a ChangeFlowSetBehavior. Picking a new
 * behavior name there saves the flow with the new behavior type and revalidates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.RuleSet.BootInitializers;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
    public abstract class FlowSetTemplateFlowBehavior : DefaultFlowBehavior, IContextProviderFlowBehavior, IUnitTestsProvider
    {
        public override bool IsUserSettable => false;
        public override bool ShowOrder => true;

        public override string GetUnitTestFolderId(Flow f)
        {
            return RuleSetUtility.GetUnitTestFolderForFlow(f);
        }

        public UnitTest[] GetUnitTests(ElementRegistration reg)
        {
            var result = RuleSetUtility.GetUnitTests(reg);
            // Only FlowUnitTestData tests are returned.
            return result.Where(s => s.GetExtensionType() == typeof(FlowUnitTestData)).ToArray();
        }

        public override bool ShowFlowInputData(Flow f)
        {
            var data = RuleSetUtility.GetDataForFlow(f);
            // Returns false when the flow has no template data, because null never equals
            // Parameterized.
            return data?.FlowSetType == FlowSetTemplateType.Parameterized;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            var folderData = RuleSetUtility.GetDataForFlow(flow);
            // Declared inputs come first, then all template inputs; a null on either side becomes
            // an empty array. Entries are concatenated, not merged by name.
            return (inputData ?? new DataDescription[] { }).Concat(folderData?.GetAllInputData() ?? new DataDescription[] { }).ToArray();
        }

        public override bool IncludeInRecentResults => false;

        public IContextProvider GetContextProvider(Flow flow)
        {
            var blender = new BlenderContextProvider();
            blender.AddProvider(new ReflectionContextProvider(flow));
            blender.AddProvider(new ReflectionContextProvider(new ChangeFlowSetBehavior(flow)));
            return blender;
        }

        public void ProcessAfterImport(ElementRegistration reg)
        {
            PopulateForElementRegistrationIdForUnitTests.FillForElementRegistrationId(reg.ComponentRegistrationId);
        }
    }

    [DataContract]
    public class ChangeFlowSetBehavior
    {
        private Flow _flow;
        private string _behaviorName;

        private Dictionary<string, Type> FlowSetBehaviorTable;
        
        
        /// <summary>
        /// Maps the current behavior's name to its display label, and any other name is shown as it
        /// is. The table then holds only the labels whose flag is set on the template data. It
        /// stays empty when there is no template data.
        /// </summary>
        public ChangeFlowSetBehavior(Flow f)
        {
            _flow = f;
            _behaviorName = _flow.GetFlowBehavior().Name;
            switch (_flow.GetFlowBehavior().Name)
            {
                case "Flow Set Data Return Rule Template Flow Behavior":
                    _behaviorName = "Evaluation";
                    break;
                case "Flow Set Passthrough Template Flow Behavior":
                    _behaviorName = "Evaluation/Data Addition";
                    break;
                case "Flow Set Template Change Data Flow Behavior":
                    _behaviorName = "Transform Data";
                    break;
            }

            FlowSetBehaviorTable = new Dictionary<string, Type>();
            
            var data = RuleSetUtility.GetDataForFlow(_flow);
            if (data != null)
            {
                if (data.EvaluationFlows)
                {
                    FlowSetBehaviorTable.Add("Evaluation", typeof(FlowSetDataReturnRuleTemplateFlowBehavior));
                }

                if (data.DataAdditionFlows)
                {
                    FlowSetBehaviorTable.Add("Evaluation/Data Addition", typeof(FlowSetPassthroughTemplateFlowBehavior));
                }
                
                if (data.DataChangeFlows)
                {
                    FlowSetBehaviorTable.Add("Transform Data", typeof(FlowSetTemplateChangeDataFlowBehavior));
                }
            }
            
        }
        
        [DataMember]
        [SelectStringEditor(nameof(AvailableBehaviors), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(250, "Behavior Name", new[] { "Settings" })]
        public string BehaviorName
        {
            get => _behaviorName;
            set
            {
                // Rejects any label not in the table, including the flow's current label when its
                // template flag is off.
                if (!FlowSetBehaviorTable.ContainsKey(value))
                {
                    throw new ArgumentOutOfRangeException($"{value} is not a valid FlowSet Behavior Name");
                }

                _behaviorName = value;
                AbstractUserContext ctx = UserContextHolder.GetCurrent();
                ElementRegistration reg = ConfigurationStorageService.GetInternal(ctx, this._flow.Id, false);
                // The behavior type is changed and the flow serialized and saved only when the
                // stored registration exists and has configuration data. Otherwise only the
                // in-memory label changes.
                if (reg is { HasConfiguratonData: true })
                {
                    _flow.SetFlowBehaviorType(FlowSetBehaviorTable[value]);
                    byte[] data = ObjectGraphSerializer.Serialize(this._flow);
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(ctx, reg, data);
                    // Validation runs on the in-memory flow after it is saved.
                    this._flow.RunFlowValidation(false);
                }
            }
        }

        [PropertyHidden(true)]
        protected string[] AvailableBehaviors
        {
            get
            {
                return FlowSetBehaviorTable.Keys.ToArray();
            }
        }
        
    }
}
