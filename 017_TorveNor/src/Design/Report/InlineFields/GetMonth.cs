/*
 * Renders the month of a row's date column either as its full name or as a two-digit number. An
 * unset column, a null or a non-date value gives an empty string.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.Runtime.Serialization;
using System.Data;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class GetMonth : SingleDateInlineField
    {
        #region Properties

        /// <summary>
        /// Defaults to text, so a new field shows month names until this is switched off.
        /// </summary>
        [WritableValue]
        private bool showMonthNameAsText = true;

        [DataMember]
        [PropertyClassification(0, "Show month name as text", new string[] { " Data" })]
        public bool ShowMonthNameAsText
        {
            get { return showMonthNameAsText; }
            set { showMonthNameAsText = value; OnPropertyChanged("ShowMonthNameAsText"); }
        }

        #endregion

        #region Methods

        public override object Calc(DataRow row)
        {
            if (string.IsNullOrEmpty(this.DateField))
            {
                return string.Empty;
            }

            object dataField = row[this.DateField];
            if (dataField != null && typeof(DateTime?).IsAssignableFrom(dataField.GetType()))
            {
                // MMMM gives the culture's full month name, such as "March"; MM gives "03",
                // keeping the leading zero.
                if (showMonthNameAsText)
                    return ((DateTime?)dataField).Value.ToString("MMMM");
                return ((DateTime?)dataField).Value.ToString("MM");
            }

            return string.Empty;
        }

        #endregion
    }
}
