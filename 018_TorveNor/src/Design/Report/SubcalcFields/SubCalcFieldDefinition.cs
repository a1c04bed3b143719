/*
 * Definition of one subtotal column in a report: the source field and data source, the
 * aggregation, a display name, a number format, a colour and a row-dimension flag. The display
 * name falls back to Aggregation(Field) when none is stored. Changing the aggregation raises
 * notifications for the dependent properties, so a bound editor can refresh the name and the field
 * list. Equality and hashing use the stored fields, not the computed name. ToString supplies the
 * descriptor used for object comparison.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Report.SubcalcFields
{
    [DataContract]
    [Writable]
    [ValidationRules]
    public class SubCalcFieldDefinition : INotifyPropertyChanged, IObjectComparisonDescriptor
    {
        #region Field levels

        private string fieldName;
        private string _dataSource;
        private string outputName;
        private CalculationType typeOfCalc;
        /// <summary>
        /// Read only by TypeOfCalc. While it is null, the numeric check there is skipped and
        /// FieldName is kept for every aggregation.
        /// </summary>
        private Type dataType;
        private DesignerColor color;

        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public string DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                OnPropertyChanged("DataSource");
            }
        }

        /// <summary>
        /// This property controls the displayed name of the calculated column.
        /// </summary>
        [WritableValue]
        [DataMember]
        [EmptyStringRule("Name is required")]
        [PropertyClassification(new[] { "Report subtotal definition" }, "Displayed name", 1)]
        public string OutputName
        {
            // When OutputName is the default value, it doesn't have a set value.
            // This getter forces it to use the default name in that case.
            get { return outputName ?? String.Format("{0}({1})", TypeOfCalc, FieldName); }
            // Setting null returns the name to its default form, for example Count(Amount) for
            // Count on a field named Amount.
            set
            {
                outputName = value;
                OnPropertyChanged("OutputName");
            }
        }

        /// <summary>
        /// Writes the same backing field as TypeOfCalc but never clears a non-numeric FieldName.
        /// Both setters raise the TypeOfCalc and OutputName notifications.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public CalculationType CalculationType
        {
            get { return typeOfCalc; }
            set
            {
                typeOfCalc = value;
                OnPropertyChanged("TypeOfCalc");
                OnPropertyChanged("AvailableFields");
                OnPropertyChanged("OutputName");
                OnPropertyChanged("DisplayedFieldName");
            }
        }

        /// <summary>
        /// This property controls the aggregation of the calculated column.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Report subtotal definition" }, "Aggregation type", 2)]
        public CalculationType TypeOfCalc
        {
            get { return typeOfCalc; }
            set
            {
                typeOfCalc = value;
                OnPropertyChanged("TypeOfCalc");
                OnPropertyChanged("AvailableFields");
                // Only Count can use a non-numeric field. For any other aggregation FieldName is
                // cleared when its type is known to be non-numeric, which also changes the default OutputName.
                if (typeOfCalc != CalculationType.Count && dataType != null && IsNumeric(dataType) == false)
                    FieldName = null;
                // OutputName is announced after FieldName may have been cleared, so listeners read
                // the final default name.
                OnPropertyChanged("OutputName");
                OnPropertyChanged("DisplayedFieldName");
            }
        }

        [DataMember]
        [WritableValue]
        [NumberFormatEditor]
        [PropertyClassification(new[] { "Report subtotal definition" }, "Format", 3)]
        public string Format { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public bool IsFromRowDimension { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyHidden]
        public DesignerColor Color
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged("Color");
            }
        }

        #endregion Field levels

        public override string ToString()
        {
            // Uses the stored fields. An unset name with no field gives, for example, Count(n/a),
            // where OutputName would show Count().
            return outputName ?? String.Format("{0}({1})", typeOfCalc, fieldName ?? "n/a");
        }

        public override int GetHashCode()
        {
            // Colour is left out of the hash even though Equals compares it. Entries that are
            // equal by Equals therefore still hash alike.
            return ((fieldName ?? string.Empty).GetHashCode() ^
                    (outputName ?? string.Empty).GetHashCode() ^
                    typeOfCalc.GetHashCode() ^
                    (_dataSource ?? string.Empty).GetHashCode());
        }

        public override bool Equals(object obj)
        {
            // Requires an exact type match, so a derived instance never equals a base instance
            // with the same values.
            if (obj == null || this.GetType() != obj.GetType()) return false;
            SubCalcFieldDefinition objAsSubCalc = (SubCalcFieldDefinition)obj;
            // Compares the stored outputName, so an unset name and an explicit name equal to the
            // default form are not equal.
            return (fieldName == objAsSubCalc.fieldName &&
                    outputName == objAsSubCalc.outputName &&
                    typeOfCalc == objAsSubCalc.typeOfCalc &&
                    string.Compare(_dataSource, objAsSubCalc._dataSource) == 0 &&
                    color == objAsSubCalc.color);
        }

        /// <summary>
        /// Only the built-in integer and floating-point types count as numeric; nullable forms such
        /// as int? do not.
        /// </summary>
        private static bool IsNumeric(Type type)
        {
            return (type == typeof(Byte) ||
                    type == typeof(sbyte) ||
                    type == typeof(float) ||
                    type == typeof(short) ||
                    type == typeof(int) ||
                    type == typeof(long) ||
                    type == typeof(ushort) ||
                    type == typeof(uint) ||
                    type == typeof(ulong) ||
                    type == typeof(decimal) ||
                    type == typeof(Double));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IObjectComparisonDescriptor Members

        /// <summary>
        /// Delegates to ToString, so the descriptor follows the stored name or the
        /// Aggregation(Field) fallback.
        /// </summary>
        public string Descriptor
        {
            get { return this.ToString(); }
        }

        #endregion
    }
}
