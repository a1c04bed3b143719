/*
 * Computes a DateTime by adding a TimeSpan to a base date or subtracting it. Two child mappings
 * supply the base date, which defaults to a current-date mapping, and the offset. GetInputValue
 * evaluates both, requires non-null results of exactly those types, and lets ComputeType choose
 * the direction. SubMappings exposes the non-null children so that UsesData and ChangeDataName
 * reach them. GetValidationIssues checks each child against a DateTime or TimeSpan description.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public sealed class ComputeDateInputMapping : InputMappingBase, IFlowAwareMapping, IComplexInputMapping
    {
        /// <summary>
        /// The base date defaults to a current-date mapping, so a new instance needs only an offset
        /// to compute a value.
        /// </summary>
        private IInputMapping _dateTimeMapping = new CurrentDateInputMapping();
        public ComputeDateInputMapping()
        {
        }

        /// <summary>
        /// Goes through the SubMappings getter, which builds a new array from the two children on
        /// every call.
        /// </summary>
        public override bool UsesData(string name)
        {
            if (ArrayUtilities.IsNotEmpty(SubMappings))
            {
                foreach (IInputMapping sub in SubMappings)
                {
                    if (sub.UsesData(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The getter's array is new each time, but its elements are the real child mappings, so
        /// the renames take effect.
        /// </summary>
        public override void ChangeDataName(string fromName, string toName)
        {
            if (ArrayUtilities.IsNotEmpty(SubMappings))
            {
                Array.ForEach(SubMappings, s =>
                {
                    s.ChangeDataName(fromName, toName);
                });
            }
        }


        /// <summary>
        /// TimeInTheFuture adds the offset and any other value subtracts it. For example, a base of
        /// 10:00 with a 2-hour offset gives 12:00 when adding and 08:00 when subtracting.
        /// </summary>
        [WritableValue]
        public ComputeDateType ComputeType { get; set; }

        [WritableValue]
        public IInputMapping DateTimeMapping
        {
            get
            {
                return _dateTimeMapping;
            }
            set
            {
                _dateTimeMapping = value;
            }
        }

        /// <summary>
        /// Has no default. While it is null, GetInputValue throws and validation reports a fatal
        /// issue.
        /// </summary>
        [WritableValue]
        public IInputMapping OffsetMapping { get; set; }

        public override Object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, String valueName, Object parentObject)
        {
            // If either child is missing the mapping cannot compute anything, and an
            // InvalidOperationException is thrown before any evaluation.
            if (DateTimeMapping == null || OffsetMapping == null)
                throw new InvalidOperationException("Mapping not valid.");

            // null checks
            if (DateTimeMapping == null)
                throw new LoggedException("base date time mapping not set");
            if (OffsetMapping == null)
                throw new LoggedException("offset mapping not set");

            // evaluate arguments
            Object valueDate = DateTimeMapping.GetInputValue(consumer, currentData, typeof(DateTime), false, valueName, parentObject); // No need for change of name
            // Both children are asked for single values of fixed types whatever expectedType is,
            // and they receive this mapping's valueName and parent.
            Object valueOffset = OffsetMapping.GetInputValue(consumer, currentData, typeof(TimeSpan), false, valueName, parentObject); // No need for change of name

            // null checks
            if (valueDate == null)
                throw new LoggedException("base date mapping returned a null");
            if (valueOffset == null)
                throw new LoggedException("offset mapping returned a null");

            // cast arguments
            DateTime baseDate = (DateTime)valueDate;
            // These unboxing casts require exactly DateTime and TimeSpan. A child returning any
            // other type causes an InvalidCastException.
            TimeSpan offset = (TimeSpan)valueOffset;

            // compute the value
            return this.ComputeType == ComputeDateType.TimeInTheFuture ? baseDate + offset : baseDate - offset;
        }

        #region IWritable Members

        /// <summary>
        /// Each child is checked on its own, so a mapping with neither child set returns two fatal
        /// issues. mappedData is not used.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();
            if (DateTimeMapping == null)
            {
                retVal.Add(new ValidationIssue(this, "No mapping set for start date.", String.Empty, BreakLevel.Fatal));
            }
            else
            {
                // The base-date child is validated against a DateTime description named "Start".
                DataDescription dataDescription = new DataDescription(typeof(DateTime), "Start");
                retVal.AddRange(DateTimeMapping.GetMappingInvalidIssues(step, dataDescription));
            }

            if (OffsetMapping == null)
            {
                retVal.Add(new ValidationIssue(this, "No mapping set for offset.", String.Empty, BreakLevel.Fatal));
            }
            else
            {
                // The offset child is validated against a TimeSpan description named "Offset".
                DataDescription dataDescription = new DataDescription(typeof(TimeSpan), "Offset");
                retVal.AddRange(OffsetMapping.GetMappingInvalidIssues(step, dataDescription));
            }
            return retVal.ToArray();
        }

        #endregion

        public override string ToString()
        {
            if(ComputeType == ComputeDateType.TimeInTheFuture)
                return "[computed future date]";
            else
                return "[computed past date]";
        }

        /// <summary>
        /// A read-only view rebuilt on each access: base date first, then offset, with null
        /// children left out. Writing into the returned array does not change the children.
        /// </summary>
        public IInputMapping[] SubMappings
        {
            get {
                List<IInputMapping> retVal = new List<IInputMapping>();
                if (DateTimeMapping != null)
                {
                    retVal.Add(DateTimeMapping);
                }
                if (OffsetMapping != null)
                {
                    retVal.Add(OffsetMapping);
                }
                return retVal.ToArray();
            }
        }



    }
}
