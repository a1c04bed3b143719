/*
 * Extends the workbook-level header/footer settings with the zero-based index of the worksheet
 * they apply to. The rule's bound of -1, together with its message, makes 0 the lowest accepted
 * index. The setter raises a change notice on every assignment, even when the value does not
 * change.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [Writable]
    [DataContract]
    [ValidationRules]
    public class ExcelWorksheetHeadersFooters : ExcelWorkbookHeadersFooters, INotifyPropertyChanged
    {
        [WritableValue]
        private int worksheetIndex;
        
        [DataMember]
        [PropertyClassification("Worksheet Index", 0)]
        [NumberAboveRule(-1, "Worksheet Index cannot be less than 0")]
        public int WorksheetIndex 
        {
            get => worksheetIndex;
            set
            {
                worksheetIndex = value;
                this.OnPropertyChanged("WorksheetIndex");
            }
        }
    }
}
