/*
 * Inline field that renders a link which, when clicked in a report, runs a chosen flow. Calc turns
 * each row into a reportaction address carrying the flow id, the display text merged with that
 * row's values, and the show-UI flag. GetExportEntities pulls in the flow's registration when the
 * field is exported. The column cannot be filtered, grouped or sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class RunFlowInlineField : InlineField, IExportable
    {
        [WritableValue]
        bool showUI;

        [WritableValue]
        string flowId;

        [WritableValue]
        string displayText;


        /// <summary>
        /// Marks the column's values as links so the string built by Calc is rendered as one.
        /// </summary>
        public RunFlowInlineField()
        {
            IsLink = true;
        }
        

        [DataMember]
        [PropertyClassification(0, "Flow Id", new string[] { "Column Action" })]
        [ElementRegistrationPickerEditor(new[] { ServiceLayer.Services.ConfigurationStorage.ElementType.Flow }, typeof(ReportFieldActionFlowBehavior), Properties.Attributes.PickerActions.All)]

        public string Flow
        {
            get
            {
                return flowId;
            }
            // Unlike ShowUI and DisplayText, this setter raises a change even when the id is
            // unchanged.
            set
            {
                flowId = value;
                OnPropertyChanged("Flow");
            }
        }
        
        [DataMember]
        [PropertyClassification(1, "Show UI", new string[] { "Column Action" })]
        public bool ShowUI
        {
            get
            {
                return showUI;
            }
            set
            {
                if (showUI != value)
                {
                    showUI = value;
                    OnPropertyChanged("ShowUI");
                }
            }
        }

        [DataMember]
        [ReportMergeEditor("ReportContextId")]
        [PropertyClassification(2, "Display Text", new string[] { "Column Action" })]
        public string DisplayText
        {
            get
            {
                return displayText;
            }
            set
            {
                if (displayText != value)
                {
                    displayText = value;
                    OnPropertyChanged("DisplayText");
                }
            }
        }

        public override string GetDefaultColumnTitle()
        {
            return "Run Flow";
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
       
        public override object Calc(DataRow row)
        {
            object result = null;
            if (row != null)
            {
                string calculatedDisplayText = displayText;
                if (string.IsNullOrEmpty(displayText) == false)
                {
                    Dictionary<string, object> dynamicRow = new Dictionary<string, object>();
                    foreach (DataColumn dataColumn in row.Table.Columns)
                        dynamicRow.Add(dataColumn.ColumnName, row[dataColumn]);
                    calculatedDisplayText = MergeDataUtility.GetRawMergedString(displayText, dynamicRow, false, null, true);
                }
                result = String.Format("reportaction://flow?id={0}&text={1}&showUI={2}", flowId ?? String.Empty , StringUtils.HtmlToAscii(calculatedDisplayText), showUI ? "true" : "false");
            }
            return result;
        }

        /// <summary>
        /// Ignores the entities passed in and returns only the referenced flow's
        /// ElementRegistration, fetched by id, or an empty array when no flow is chosen.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (!string.IsNullOrEmpty(Flow))
            {
                DynamicORM dynamicORM = new DynamicORM();
                return new IORMEntity[] { dynamicORM.Fetch(typeof(ElementRegistration), Flow, false, false) };
            }

            return new IORMEntity[0];
        }

        public override Type DataType
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Reports no dependence on other fields; the merge in Calc reads whatever columns the row
        /// holds.
        /// </summary>
        public override bool IsDependOnFields
        {
            get
            {
                return false;
            }
        }
    }
}
