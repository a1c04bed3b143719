/*
 * Base for merge fields that take one string input. TextField holds the data path of that input.
 * Subclasses call GetText with it to resolve the value from the merge data. GetValidationIssues
 * adds data-path checks for the input to the base issues.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Text
{
    public abstract class AbstractStringFieldExtension : AbstractTextMergeFieldExtension
    {
        private string textField;

        [TextMergeFieldSelector(typeof(string))]
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, "Text", 1)]
        [RequiredProperty("Text is required")]
        public string TextField
        {
            get
            {
                return textField;
            }
            set
            {
                textField = value;
                OnPropertyChanged("TextField");
            }
        }

        protected string GetText(string key, DataPair[] data)
        {
            string result = null;
            object temp;
            // If the lookup fails, the result stays null. If it succeeds, Convert.ToString gives
            // an empty string for a null value.
            if (TextMerge.TryToGetDataFieldValue(data, key, out temp, true))
            {
                result = Convert.ToString(temp);
            }

            return result;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            // An empty path is skipped here. The RequiredProperty attribute carries the "Text is
            // required" message for that case.
            if (!string.IsNullOrEmpty(TextField))
            {
                issues.AddRange(GetValidationIssuesForDataPath(TextField, "TextField", typeof(string)));
            }

            return issues.ToArray();
        }
    }
}
