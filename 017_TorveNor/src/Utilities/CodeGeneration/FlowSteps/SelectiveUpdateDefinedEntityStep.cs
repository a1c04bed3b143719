/*
 * A flow step that updates only the supplied fields of an existing entity of the defined type.
 * InputData lists the writable data descriptions for the type, and DefaultInputs starts each one
 * as an ignore mapping. Run copies the supplied values onto a new instance to read the primary
 * key, which must not be blank. It then fetches the stored record by that key, applies the same
 * values, validates it with the base helper and stores it, passing UpdateRelationships along.
 * GetValidationIssues reports at design time when the primary-key input is ignored or mapped to
 * null.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    [CategoryClassification(-9, "Relationship Settings")]
    public class SelectiveUpdateDefinedEntityStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer, IDefaultInputMappingStep where T : DefinedDataStructure
    {   
        /// <summary>
        /// This is persisted with the step, exposed through UpdateRelationships and passed to
        /// Store.
        /// </summary>
        [WritableValue]
        private bool updateRelationships;
        public SelectiveUpdateDefinedEntityStep(string definitionId) : base(definitionId)
        {
        }

        public SelectiveUpdateDefinedEntityStep()
        {
        }

        public override string StepName
        {
            get
            {
                var dataTypeName = GetDataStructure(false) == null ? ("not found " + _definitionID) : GetDataStructure(false).DataTypeName;
                return string.Format("Selective Update {0}", dataTypeName);
            }
        }

        [PropertyClassification(0, "Update Relationships", "Relationship Settings")]
        public bool UpdateRelationships
        {
            get => updateRelationships;
            set
            {
                updateRelationships = value;
                // Raising the change notification lets listeners see the new setting.
                OnPropertyChanged(nameof(UpdateRelationships));
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();

                if (DataStructure != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, false);
                    if (type == null)
                    {
                        return new DataDescription[0];
                    }
                    // The descriptions come from the type returned by
                    // SelveNo.GetDecisionsTypeByName for the resolved type, limited to the Write
                    // description kind.
                    return DataUtilities.GetDataDescriptionsForType(SelveNo.GetDecisionsTypeByName(type), DataDescriptionType.Write);
                }
                return data.ToArray();               
            }
        }
        public ResultData Run (StepStartData data)
        {
            if (DataStructure == null)
                throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
            Type targetType = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, false);
            // This scratch instance is used only to read the primary key out of the supplied
            // values.
            object targetCopy = Activator.CreateInstance(targetType);

            //populate the newly created entity if it had data 
            foreach (KeyValuePairDataStructure keyValue in data.GetDataValues())
            {
                DataUtilities.SetValue(targetCopy, keyValue.Key, keyValue.Value);

            }
            // The key is read from the scratch instance through the primary-key attribute and
            // member declared on the type.
            DataMemberAccessor pkFieldInfo = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(targetType);

            string primaryKeyValue = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyAttribute(targetType).GetValue(pkFieldInfo, targetCopy, false);
            // A blank key stops the update before any fetch or store takes place.
            if (string.IsNullOrWhiteSpace(primaryKeyValue))
                throw new BusinessRuleException(string.Format("Primary key field {0} cannot be left empty", pkFieldInfo.Name));

            IList<KeyValuePairDataStructure> values = data.GetDataValues();

            // With no supplied values nothing is fetched or stored, and the step still exits on
            // "Done".
            if (values != null && values.Count > 0)
            {
                DynamicORM dorm = new DynamicORM();
                BaseORMEntity existingInstance = dorm.Fetch(targetType, primaryKeyValue, false, false) as BaseORMEntity;

                // Only the keys present in the step data are written, so other fields of the
                // fetched record keep their stored values.
                foreach (KeyValuePairDataStructure keyValue in data.GetDataValues())
                {
                    object value = keyValue.Value;                 
                    DataUtilities.SetValue(existingInstance, keyValue.Key, value);
                }
                ValidateEntity(existingInstance);

                DynamicORM orm = new DynamicORM();
                orm.Store(existingInstance, UpdateRelationships, true);
            }
           
            return new ResultData(RESULT_PATH);
        }

        /// <summary>
        /// Each declared input starts with an IgnoreInputMapping named after it.
        /// </summary>
        public IInputMapping[] DefaultInputs 
        {
            get
            {
                List<IInputMapping> inputs = new List<IInputMapping>();
                foreach(DataDescription desc in InputData)
                {
                    inputs.Add(new TorveNor.Design.Flow.Mapping.InputImpl.IgnoreInputMapping() { InputDataName = desc.Name });
                }
                return inputs.ToArray();
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            if (DataStructure != null)
            {
                Type type = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, false);
                DataMemberAccessor info = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(type);
                // This finds the input mapped to the primary-key member, matching names without
                // regard to case.
                IInputMapping map = FlowStep.InputMapping.FirstOrDefault(im => im.InputDataName.Equals(info.Name, StringComparison.InvariantCultureIgnoreCase));
                // An Ignore or Null mapping on the key input is flagged here, which matches Run's
                // rule that the key cannot be blank.
                if (map is TorveNor.Design.Flow.Mapping.InputImpl.IgnoreInputMapping || map is TorveNor.Design.Flow.Mapping.InputImpl.NullInputMapping)
                {
                    issues.Add(new ValidationIssue(this, string.Format("Primary key field {0} cannot be left empty", map.InputDataName)));
                }
            }
            return issues.ToArray();
        }
    }
}
