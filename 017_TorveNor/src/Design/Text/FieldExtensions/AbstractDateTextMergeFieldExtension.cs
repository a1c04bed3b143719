/*
 * Base for merge field extensions that derive text from one date-typed data field chosen in the
 * settings. DateField holds that field's data path. At merge time subclasses pass it to
 * GetDateTime and format the returned value.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Text.FieldExtensions
{
    public abstract class AbstractDateTextMergeFieldExtension : AbstractTextMergeFieldExtension
    {
        private string dateField;
        [WritableValue]
        [PropertyClassification(new[] { "Settings" }, "Date", 1)]
        [RequiredProperty("Date is required")]
        [TextMergeFieldSelector(new Type[] { typeof(DateTime)})]
        public string DateField
        {
            get { return dateField; }
            set 
            { 
                dateField = value;
                OnPropertyChanged("DateField");
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        public override ValidationIssue[] GetValidationIssues()
        {
            // Adds data-path checks for DateField on top of the base issues. An empty DateField
            // gets no path check here.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            if (!string.IsNullOrEmpty(DateField))
            {
                issues.AddRange(GetValidationIssuesForDataPath(DateField, "DateField", new Type[] { typeof(DateTime) }));
            }

            return issues.ToArray();
        }

        //--------------------------------------------------------------------------------------------------------------
        protected DateTime? GetDateTime(string key, DataPair[] data)
        {
            DateTime? resault;
            object val;
            // A missing field throws a LoggedException naming the key. A field that is found but
            // holds null converts to DateTime.MinValue rather than to null.
            if (TextMerge.TryToGetDataFieldValue(data, key, out val, true))
                resault = Convert.ToDateTime(val);
            else
                throw new LoggedException(string.Format("'{0}' is not found in data", key));

            return resault;
        } 
    }
}
