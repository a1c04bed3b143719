/*
 * Flow step that branches on an enum value: it exposes one outcome per name of the selected enum
 * type and, at run time, leaves through the outcome whose name matches the input value's text.
 * Setting EnumTypeName resolves the type once through DataStructureService and caches it in
 * enumType. It then raises change notifications so the designer re-reads the inputs and outcomes
 * derived from that type. InputData, OutcomeScenarios, Run and GetValidationIssues all work from
 * the cached type, which may be a QuameVex mapping to a native enum or a DecisionsEnumType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor;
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
    [AutoRegisterStep("Enum Selector", "Value", typeof(Enum), false, "Data", "Value List")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    public sealed class EnumSelector : ISyncStep, IDataConsumer, IDataProducer, INotifyPropertyChanged, IValidationSource
    {

        /// <summary>
        /// The setter below keeps this name and the cached enumType in step with each other.
        /// </summary>
        private string enumTypeName = string.Empty;
        [WritableValue]
        [EnumTypesPicker]
        [PropertyClassification(10, "Enum Type Name", new string[] { "Enum Type" })]
        public string EnumTypeName
        {
            get { return this.enumTypeName; }
            // An equal value returns early, so no lookup or notification happens; a null name
            // clears the cached type instead of looking it up.
            set
            {
                if (this.enumTypeName == value)
                    return;

                this.enumTypeName = value;
                if (value != null)
                    this.enumType = DataStructureService.Instance.GetDecisionsTypeByFullName(new SystemUserContext(), value);
                else
                    this.enumType = null;

                OnPropertyChanged("EnumTypeName");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Cached result of the last EnumTypeName lookup; it stays null until a name different from
        /// the initial empty string is assigned.
        /// </summary>
        private DecisionsType enumType;

        public ResultData Run(StepStartData data)
        {
            // incase the rules were changed and we were not asked of GetValidation isses again
            if(this.enumType == null || !(this.enumType is QuameVex || this.enumType is DecisionsEnumType))
                throw new InvalidOperationException("No enum type selected.");
            if (this.enumType is QuameVex)
            {
                Type enumNativeType = ((QuameVex)this.enumType).ToNativeType();
                if (enumNativeType == null || !enumNativeType.IsEnum)
                    throw new InvalidOperationException("Selected type is not an enum.");
            }

            // A missing "Value" key is treated the same as a null value and fails the step.
            object valueObject = data.Data.ContainsKey("Value") ? data.Data["Value"] : null;
            if (valueObject == null)
                throw new InvalidOperationException("Input data was null.");
            
            // The single-argument ResultData carries only the value's text, so a Color.Red input
            // gives "Red", matching the outcome that OutcomeScenarios lists for that name.
            return new ResultData(valueObject.ToString());
        }

        /// <summary>
        /// A single "Value" input typed as the selected enum, or an empty array while no usable
        /// enum type is selected.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                if (this.enumType == null || !(this.enumType is QuameVex || this.enumType is DecisionsEnumType))
                    return new DataDescription[0];

                if (this.enumType is QuameVex)
                {
                    Type enumNativeType = ((QuameVex)this.enumType).ToNativeType();
                    if (enumNativeType == null || !enumNativeType.IsEnum)
                        return new DataDescription[0];
                }

                return new DataDescription[] { new DataDescription(this.enumType, "Value", false, false, true) };
            }
        }

        /// <summary>
        /// One outcome per declared enum name, in the order Enum.GetNames returns them, which is
        /// sorted by underlying value. A null type, any other kind of type, or one that does not
        /// resolve to an enum yields no outcomes.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (this.enumType == null)
                    return new OutcomeScenarioData[0];

                switch (this.enumType)
                {
                    case QuameVex nativeType:
                        var nativeEnumType = nativeType.ToNativeType();
                        if (nativeEnumType != null && nativeEnumType.IsEnum)
                            return Enum.GetNames(nativeEnumType).Select(n => new OutcomeScenarioData(n)).ToArray();
                        break;
                    case DecisionsEnumType decEnumType:
                        var enumType = decEnumType.GetNativeType();
                        if (enumType.IsEnum)
                            return Enum.GetNames(enumType).Select(n => new OutcomeScenarioData(n)).ToArray();
                        break;
                }

                return new OutcomeScenarioData[0];
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region IValidationSource implementation

        /// <summary>
        /// Reports a fatal issue tied to the EnumTypeName property when no type was resolved, or
        /// when a QuameVex type does not map to a native enum. Run repeats these checks because it
        /// may run without validation being asked for again.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var retList = new List<ValidationIssue>();

            if (this.enumType == null)
                retList.Add(new ValidationIssue(this, "No enum type selected.", string.Empty, BreakLevel.Fatal, "EnumTypeName"));
           
            else if (this.enumType is QuameVex && !(this.enumType is DecisionsEnumType))
            {
                Type enumNativeType = ((QuameVex)this.enumType).ToNativeType();
                if(enumNativeType == null || !enumNativeType.IsEnum)
                    retList.Add(new ValidationIssue(this, "Selected type is not an enum.", string.Empty, BreakLevel.Fatal, "EnumTypeName"));
            }
            return retList.ToArray();
        }

        #endregion
    }
}
