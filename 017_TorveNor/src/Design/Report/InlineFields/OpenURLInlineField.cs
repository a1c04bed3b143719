/*
 * Calculated link column whose Url and DisplayText templates may name row fields. Calc merges the
 * row into both templates and packs them into the action url. Filtering, grouping and sorting are
 * switched off for the column. GetUsedFields reports each field named in either template once. The
 * window settings are edited properties, and Window Name is hidden while Use Existing Window is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// A calculated column showing a link that opens a url. The url and the link text may name
    /// the row's fields, which are merged in; the cell holds a "reportaction://url" platform url
    /// the report views turn into the link.
    /// </summary>
    [DataContract]
    public class OpenURLInlineField : InlineField
    {
        [WritableValue]
        private string url;

        [WritableValue]
        private string displayText;

        [WritableValue]
        private bool useExistingWindow;

        [WritableValue]
        private string windowName;

        public OpenURLInlineField()
        {
            Name = "Open URL";
            // IsLink marks the column's cells as links from creation on.
            IsLink = true;
        }

        [DataMember]
        [ReportMergeEditor("ReportContextId")]
        [PropertyClassification(0, "URL", new string[] { "Column Action" })]
        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                OnPropertyChanged("Url");
            }
        }

        [DataMember]
        [ReportMergeEditor("ReportContextId")]
        [PropertyClassification(1, "Display Text", new string[] { "Column Action" })]
        public string DisplayText
        {
            get { return displayText; }
            set
            {
                displayText = value;
                OnPropertyChanged("DisplayText");
            }
        }

        [DataMember]
        [PropertyClassification(2, "Use Existing Window", new string[] { "Column Action" })]
        public bool UseExistingWindow
        {
            get { return useExistingWindow; }
            set
            {
                useExistingWindow = value;
                OnPropertyChanged("UseExistingWindow");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("UseExistingWindow", true)]
        [PropertyClassification(3, "Window Name", new string[] { "Column Action" })]
        public string WindowName
        {
            get { return windowName; }
            set
            {
                windowName = value;
                OnPropertyChanged("WindowName");
            }
        }

        public override Type DataType
        {
            get { return typeof(string); }
        }

        public override string GetDefaultColumnTitle()
        {
            return "Open URL";
        }

        public override bool GetCanFilter()
        {
            return false;
        }

        public override bool GetCanGroup()
        {
            return false;
        }

        public override bool GetCanSort()
        {
            return false;
        }

        public override bool IsMergeText()
        {
            return true;
        }

        public override string[] GetUsedFields()
        {
            // Starts empty so that an empty url or text adds nothing; Distinct drops a field named
            // in both templates.
            IEnumerable<string> fields = new string[0];
            if (!string.IsNullOrEmpty(url))
                fields = fields.Concat(MergeDataUtility.GetDataFields(url));
            if (!string.IsNullOrEmpty(displayText))
                fields = fields.Concat(MergeDataUtility.GetDataFields(displayText));
            return fields.Distinct().ToArray();
        }

        public override object Calc(DataRow row)
        {
            // Unlike MergeTextInlineField, a missing row gives null rather than an empty string.
            if (row == null)
                return null;

            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (DataColumn dataColumn in row.Table.Columns)
                values[dataColumn.ColumnName] = row[dataColumn];

            // An empty url gives an empty target rather than an error.
            string target = string.IsNullOrEmpty(url) ? string.Empty : MergeDataUtility.GetRawMergedString(url, values);
            // Without display text the link shows the merged url itself.
            string linkText = string.IsNullOrEmpty(displayText) ? target : MergeDataUtility.GetRawMergedString(displayText, values);
            return string.Format("reportaction://url?target={0}&text={1}", target, linkText);
        }
    }
}
