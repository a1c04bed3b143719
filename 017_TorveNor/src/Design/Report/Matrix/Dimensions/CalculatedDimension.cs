/*
 * Turns a list of subtotal definitions into matrix entries. ProcessDimension makes one summary
 * entry per non-null field, each over all incoming rows and computed by its own
 * SubCalcFieldCalculator. GetResultSetFields reports which source fields those calculations read.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.SubcalcFields;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// One entry per calculated field, named by the field's output name and computed by its
    /// calculation over all incoming rows.
    /// </summary>
    [DataContract]
    [Writable]
    public class CalculatedDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "Calculated";

        [WritableValue]
        private SubCalcFieldDefinition[] fields = new SubCalcFieldDefinition[0];

        public CalculatedDimension()
        {
            this.DimensionTypeName = DefaultDimensionName;
        }

        [DataMember]
        [PropertyClassification(0, "Fields", new string[] { "Edit" })]
        public SubCalcFieldDefinition[] Fields
        {
            get { return this.fields; }
            set
            {
                // A null assignment becomes an empty array, so ProcessDimension and
                // GetResultSetFields can enumerate Fields without a null check.
                this.fields = value ?? new SubCalcFieldDefinition[0];
                OnPropertyChanged("Fields");
            }
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            // Every entry gets the same fromRows and only the calculator and the field's Format
            // differ, so the order of Fields is the order of the entries on the axis.
            return this.Fields
                .Where(f => f != null)
                .Select(f => new DataDimension(this.Id, f.OutputName, fromRows, dataParent, this, new SubCalcFieldCalculator(f), DataDimensionType.Summary, f.Format, IsHidden))
                .ToList();
        }

        public override string[] GetResultSetFields()
        {
            // Fields with no FieldName, such as a plain row count, need nothing from the result
            // set and are left out.
            return this.Fields.Where(f => f != null && !string.IsNullOrEmpty(f.FieldName)).Select(f => f.FieldName).ToArray();
        }
    }
}
