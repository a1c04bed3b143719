/*
 * Flow step that outputs every value of a chosen enum type as one result named "Enum Values" on
 * the single "Done" path. Run, OutcomeScenarios and GetValidationIssues each resolve EnumTypeName
 * afresh through DataStructureService, so nothing is cached between calls. The setter only stores
 * the name and raises notifications so the designer re-reads the inputs and outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Enums
{
    [AutoRegisterStep("Get Value List Enum Values", "Value", typeof(Enum), false, "Data", "Value List")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    public class GetValueListEnumValues : BaseFlowAwareStep, ISyncStep
    {
        #region Constants

        /// <summary>
        /// The data name and path that Run fills must equal the ones declared in OutcomeScenarios.
        /// </summary>
        private const string OUTCOME_NAME = "Enum Values";
        private const string RESULT_PATH = "Done";

        #endregion


        #region Public API

        private String enumTypeName = string.Empty;

        [WritableValue]
        [EnumTypesPicker]
        [PropertyClassification(10, "Enum Type Name", new String[] { "Enum Type" })]
        public String EnumTypeName
        {
            get { return this.enumTypeName; }
            set
            {
                if (this.enumTypeName == value)
                    return;

                this.enumTypeName = value;
                OnPropertyChanged("EnumTypeName");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Accepts a QuameVex or DecisionsEnumType whose native type is an enum, and throws
        /// otherwise, since validation may not have been rerun.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            DecisionsType decisionsEnumType = GetDecisionsEnumType();
            if (decisionsEnumType == null || !(decisionsEnumType is QuameVex || decisionsEnumType is DecisionsEnumType))
                throw new InvalidOperationException("No Enum type selected.");

            Type nativeType = decisionsEnumType.GetNativeType();
            if (nativeType == null || !nativeType.IsEnum)
                throw new InvalidOperationException("Selected type is not an Enum.");

            // GetEnumValues returns a typed array of all members in underlying-value order, so a
            // three-member enum gives {Red, Green, Blue}.
            return new ResultData(RESULT_PATH, new Dictionary<string, object>()
            {
                { OUTCOME_NAME, nativeType.GetEnumValues() }
            });
        }

        /// <summary>
        /// A null or empty name returns null without calling the service, and callers treat that as
        /// no type selected.
        /// </summary>
        private DecisionsType GetDecisionsEnumType()
        {
            DecisionsType retType = null;
            if (!String.IsNullOrEmpty(enumTypeName))
            {
                SystemUserContext context = new SystemUserContext();
                retType = DataStructureService.Instance.GetDecisionsTypeByFullName(context, EnumTypeName);
            }

            return retType;
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Declares the Done path with its Enum Values output as soon as any type resolves, even
        /// one that is not an enum; GetValidationIssues flags that case.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                DecisionsType enumType = GetDecisionsEnumType();
                if (enumType == null)
                    return new OutcomeScenarioData[0];

                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(RESULT_PATH, new DataDescription[]
                    {
                        new DataDescription(enumType, OUTCOME_NAME, true, false, false)
                    })
                };
            }
        }

        /// <summary>
        /// Fatal issues are tied to EnumTypeName: one when nothing resolves, and another when the
        /// resolved type has no native enum.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retList = new List<ValidationIssue>();

            DecisionsType enumType = GetDecisionsEnumType();
            if (enumType == null)
                retList.Add(new ValidationIssue(this, "No enum type selected.", string.Empty, BreakLevel.Fatal, "EnumTypeName"));
            else
            {
                Type nativeType = enumType.GetNativeType();
                if (nativeType == null || !nativeType.IsEnum)
                    retList.Add(new ValidationIssue(this, "Selected type is not an enum.", string.Empty, BreakLevel.Fatal, "EnumTypeName"));
            }

            return retList.ToArray();
        }

        #endregion
    }
}
