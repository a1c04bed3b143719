/*
 * Abstract base for inline fields that combine two numeric columns into a decimal, with its
 * serialisable subclasses listed as known types. Each column is chosen by display name and
 * resolved to an underlying name, which subclasses read from the row as column1 and column2.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    [KnownType(typeof(AddFields))]
    [KnownType(typeof(DivideFields))]
    [KnownType(typeof(GetRemainderFromFields))]
    [KnownType(typeof(MultiplyFields))]
    [KnownType(typeof(PercentField))]
    [KnownType(typeof(SubtractFields))]
    [ValidationRules]
    public abstract class TwoNumbersInlineField : InlineField
    {
        #region Fields

        /// <summary>
        /// Underlying name of the first column, set only when the lookup in Column1Name finds a
        /// field.
        /// </summary>
        [WritableValue]
        protected string column1;

        [WritableValue]
        string column1Name;

        [WritableValue]
        protected string column2;

        [WritableValue]
        string column2Name;

        #endregion

        #region Element Properties

        [DataMember]
        [SelectStringEditor(nameof(NumericReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "First field", new string[] { " Data" })]
        [RequiredProperty("First field is required.")]
        public string Column1Name
        {
            get { return column1Name; }
            // The display name is stored even when the lookup fails, while column1 and the change
            // notice update only on a match; otherwise column1 keeps its previous value.
            set
            {
                column1Name = value;
                var @field = SetCalcColumnAndSetupSourceColumn(value);
                if (@field != null)
                {
                    column1 = @field.Name;
                    OnPropertyChanged("Column1Name");
                }
            }
        }

        [DataMember]
        [SelectStringEditor(nameof(NumericReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Second field", new string[] { " Data" })]
        [RequiredProperty("Second field is required.")]

        public string Column2Name
        {
            get { return column2Name; }
            // Same rule as Column1Name: column2 and the change notice update only when the lookup
            // finds a field.
            set
            {
                column2Name = value;
                var @field = SetCalcColumnAndSetupSourceColumn(value);
                if (@field != null)
                {
                    column2 = @field.Name;
                    OnPropertyChanged("Column2Name");
                }
            }
        }

        public override Type DataType
        {
            get { return typeof(decimal); }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns both underlying names; one that is unset appears as null.
        /// </summary>
        public override string[] GetUsedFields()
        {
            return new string[] { column1, column2 };
        }
        #endregion
    }
}
