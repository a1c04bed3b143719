/*
 * Stores the persisted data that extends a unit test entity: its input values, the id of an
 * evaluation rule, and the id of a flow that can supply inputs. Subclasses convert the Inputs
 * array to and from the inputs byte field. BeforeSave calls BeforeWrite before the base save, and
 * AfterRead calls ReadComplete after the base read. Deleting the extension also deletes the
 * referenced rule and flow registrations, and cloning copies them into new registrations.
 * GetInputs returns the values a test runs with, either by running the linked flow or from the
 * stored inputs with the INPUT_ prefix removed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging
{
    [Writable]
    [ExtensionForType(typeof(UnitTest))]
    [Exportable]
    public abstract class AbstractUnitTestData : AbstractEntityExtensionData, IBeforeWrite, IReadComplete, ICloneable
    {
        /// <summary>
        /// Serialized form of Inputs, written by the subclass's BeforeWrite and read by its
        /// ReadComplete. Only this byte field is an ORM field; _inputs is not stored directly.
        /// </summary>
        [ORMField]
        [WritableValue]
        protected byte[] inputs;

        /// <summary>
        /// Registration id of the evaluation rule the test runs. It is deleted together with this
        /// extension and copied when the extension is cloned.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string runUnitTestRuleId;

        /// <summary>
        /// Registration id of the flow that supplies inputs when InputDataSource is FromFlow. It is
        /// deleted and copied the same way as the rule id.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string flowAsDataSourceId;

        private DataPair[] _inputs;
        /// <summary>
        /// The setter marks the entity dirty so the new array gets saved. Editing elements of the
        /// returned array in place does not call SetDirty.
        /// </summary>
        public DataPair[] Inputs
        {
            get { return _inputs; }
            set
            {
                _inputs = value;
                SetDirty();
            }
        }

        [PropertyHidden]
        [ORMField]
        [WritableValue]
        [Obsolete("Please use UnitTest.Result instead")]
        public TestResult Result { get; set; }

        /// <summary>
        /// Stored through EnumFieldConverter. GetInputs reads it to decide whether inputs come from
        /// running the flow or from Inputs.
        /// </summary>
        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue]
        private InputDataSource inputDataSource;
        public InputDataSource InputDataSource
        {
            get { return inputDataSource; }
            set
            {
                inputDataSource = value;
                SetDirty();
            }
        }

        [PropertyHidden]
        [ORMField]
        [WritableValue]
        public string Details { get; set; }

        /// <summary>
        /// Both setters mark the entity dirty. CloneUnitTestData assigns the copied registration
        /// ids through them on the clone.
        /// </summary>
        public string RunUnitTestRuleId { get => runUnitTestRuleId; set { runUnitTestRuleId = value; SetDirty(); } }
        public string FlowAsDataSourceId { get => flowAsDataSourceId; set { flowAsDataSourceId = value; SetDirty(); } }

        public abstract void BeforeWrite();

        public abstract void ReadComplete();

        public abstract UnitTestResult RunTest();

        public abstract BaseActionType GetEditTargetAction();

        public override bool IsUserSettable => false;

        /// <summary>
        /// BeforeWrite has to run first, so the inputs byte field holds the current Inputs when the
        /// base save stores the ORM fields.
        /// </summary>
        public override void BeforeSave()
        {
            BeforeWrite();
            base.BeforeSave();
        }

        /// <summary>
        /// ReadComplete runs after the base read, once the inputs byte field has been loaded, so it
        /// can rebuild Inputs from it.
        /// </summary>
        public override void AfterRead()
        {
            base.AfterRead();
            ReadComplete();
        }
        /// <summary>
        /// Null or empty ids are skipped. Otherwise the referenced rule and flow registrations are
        /// deleted by id through the shared static ORM.
        /// </summary>
        public override void AfterDelete()
        {
            base.AfterDelete();
            if (!string.IsNullOrEmpty(RunUnitTestRuleId))
            {
                orm.Delete(RunUnitTestRuleId);
            }
            if (!string.IsNullOrEmpty(FlowAsDataSourceId))
            {
                orm.Delete(FlowAsDataSourceId);
            }

        }

        /// <summary>
        /// Clones with no new owner, so any linked rule and flow are copied under their current
        /// owner.
        /// </summary>
        public object Clone()
        {
            return CloneUnitTestData();
        }


        /// <summary>
        /// Deep-copies this object graph and gives the copy a fresh ExtensionId. For each linked
        /// registration that still exists, a copy is made and the clone points at the copy's id; if
        /// Copy returns null, the clone's id becomes null. A link whose registration no longer
        /// exists keeps the original id on the clone.
        /// </summary>
        public object CloneUnitTestData(string newOwnerRegistrationId = null)
        {
            AbstractUnitTestData unitTestData = ObjectGraphSerializer.Clone<AbstractUnitTestData>(this);
            unitTestData.ExtensionId = Guid.NewGuid().ToString();

            if (!string.IsNullOrEmpty(RunUnitTestRuleId) && orm.Exists(RunUnitTestRuleId, false, false))
            {
                //Get and clone the rule
                string oldowner = UnitTestHelper.GetOwnerRegIdFromSubElementId(RunUnitTestRuleId);
                // With no new owner, a new id and name are generated under the old owner, and the
                // copy is placed in that owner's unit test folder.
                if (string.IsNullOrEmpty(newOwnerRegistrationId))//if no new owner, we are cloning the existing unit test rule
                {
                    (string newUnitTestRuleId, string newUnitTestRuleName) = UnitTestHelper.GenerateNewEvaluationRuleIdAndName(oldowner);
                    string unitTestRuleFolderId = UnitTestHelper.GetUnitTestFolderId(oldowner, true);
                    unitTestData.RunUnitTestRuleId = ElementRegistrationUtils.Copy(RunUnitTestRuleId, unitTestRuleFolderId, newUnitTestRuleName, newUnitTestRuleId)
                        ?.ComponentRegistrationId;
                }
                else//we are creating a brand new unit test.  Just clone the old one under the new owner name
                {
                    // With a new owner, the new id is built with StringUtils.ReplaceStart,
                    // swapping the old owner for the new owner id. No name is passed, and the copy
                    // goes into the new owner's unit test folder.
                    string newUnitTestRuleId = StringUtils.ReplaceStart(RunUnitTestRuleId, oldowner, newOwnerRegistrationId);
                    string unitTestRuleFolderId = UnitTestHelper.GetUnitTestFolderId(newOwnerRegistrationId, true);
                    unitTestData.RunUnitTestRuleId = ElementRegistrationUtils.Copy(RunUnitTestRuleId, unitTestRuleFolderId, null, newUnitTestRuleId)
                        ?.ComponentRegistrationId;
                }
            }
            // Applies the same two branches as for the rule, this time to the flow used as a data
            // source.
            if (!string.IsNullOrEmpty(FlowAsDataSourceId) && orm.Exists(FlowAsDataSourceId, false, false))
            {
                string oldowner = UnitTestHelper.GetOwnerRegIdFromSubElementId(FlowAsDataSourceId);
                if (string.IsNullOrEmpty(newOwnerRegistrationId))//if no new owner, we are cloning the existing flow as data source
                {
                    (string newFlowAsDataSourceId, string newFlowAsDataSourceName) = UnitTestHelper.GenerateNewFlowAsDataSourceIdAndName(oldowner);
                    string flowAsDataSourceFolderId = UnitTestHelper.GetUnitTestFolderId(oldowner, true);
                    unitTestData.FlowAsDataSourceId = ElementRegistrationUtils.Copy(FlowAsDataSourceId, flowAsDataSourceFolderId, newFlowAsDataSourceName, newFlowAsDataSourceId)
                        ?.ComponentRegistrationId;
                }
                else//we are creating a brand new unit test.  Just clone the old one under the new owner name
                {
                    string newFlowAsDataSourceId = StringUtils.ReplaceStart(FlowAsDataSourceId, oldowner, newOwnerRegistrationId);
                    string flowAsDataSourcecFolderId = UnitTestHelper.GetUnitTestFolderId(newOwnerRegistrationId, true);
                    unitTestData.FlowAsDataSourceId = ElementRegistrationUtils.Copy(FlowAsDataSourceId, flowAsDataSourcecFolderId, null, newFlowAsDataSourceId)
                        ?.ComponentRegistrationId;
                }
            }
            return unitTestData;
        }

        internal IEnumerable<DataPair> GetConstantInputsForContextProvider()
        {
            // Prefixes each input name with INPUT_, so an input named Age becomes INPUT_Age. Null
            // Inputs gives an empty sequence. GetInputs strips the same prefix again.
            return (Inputs ?? new DataPair[0]).Select(dp => new DataPair($"INPUT_{dp.Name}", dp.OutputValue));
        }

        internal DataPair[] GetInputs()
        {
            List<DataPair> result = new List<DataPair>();
            // When the source is FromFlow and a flow id is set, the flow is loaded and run
            // synchronously with empty state. Only a Done outcome supplies data; any other outcome
            // leaves the result empty.
            if (InputDataSource == InputDataSource.FromFlow && !string.IsNullOrEmpty(FlowAsDataSourceId))
            {
                Flow clonedFlow = FlowEngine.LoadFlowByID(FlowAsDataSourceId, false, true, false);

                FlowCompletedInstruction fci=FlowEngine.StartSyncFlow(clonedFlow, new FlowStateData());
                if (fci.ResultName == "Done")
                {
                    result = fci.ResultData.ToList();
                }
            }
            else
            {
                // Otherwise works on a copy of Inputs made by UnitTestHelper.CloneUnitTestData. A
                // leading INPUT_ is removed, so INPUT_Age becomes Age, and other names pass
                // through unchanged.
                result = ((UnitTestHelper.CloneUnitTestData(Inputs) ?? new DataPair[0])).Select(
                    dp => new DataPair(dp.Name.StartsWith("INPUT_") ? dp.Name.Substring("INPUT_".Length) : dp.Name, dp.OutputValue))
                    .ToList();
            }
            return result.ToArray();
        }

        /// <summary>
        /// Shared by all instances to delete, check and copy registrations by id.
        /// </summary>
        static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
    }
}
