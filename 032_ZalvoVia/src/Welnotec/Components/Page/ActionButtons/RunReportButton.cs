/*
 * Configures a page button bound to a report chosen through a report picker. ReportId is the
 * stored target. CanChangeReport is persisted but hidden, and it controls the visibility of the
 * picker and of the read-only ReportName. ReportName's visibility also follows HasReportId, which
 * is computed from the raw id. GetElementUsages adds the report to the base usages.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using Welnotec.Components.Page.Components;

namespace Welnotec.Components.Page.ActionButtons
{
    public sealed class RunReportButton : ActionButtonBase
    {
        string reportId;
        /// <summary>
        /// False by default; the report picker and ReportName both take their visibility from it.
        /// </summary>
        bool canChangeReport = false;
        string cssClass;

        [WritableValue]
        [ElementRegistrationPickerEditor(ElementType.Report)]
        [PropertyClassification(10, "Report", "Link Information")]
        [PropertyHiddenByValue("CanChangeReport", true)]
        public string ReportId
        {
            get { return reportId; }
            set
            {
                if (reportId == value)
                    return;
                reportId = value;
                OnPropertyChanged("ReportId");
            }
        }
        [WritableValue]
        [PropertyHidden]
        public bool CanChangeReport
        {
            get { return canChangeReport; }
            set
            {
                if (canChangeReport == value)
                    return;
                canChangeReport = value;
                OnPropertyChanged("CanChangeReport");
            }
        }
        /// <summary>
        /// ReportName is not marked WritableValue, and its second PropertyHiddenByValue passes an
        /// extra true argument.
        /// </summary>
        [PropertyHiddenByValue("HasReportId", true)]
        [PropertyClassification(10, "Report Name", "Link Information")]
        [PropertyHiddenByValue("CanChangeReport", true, true)]
        [ReadonlyEditor]
        public string ReportName { get; set; }
        [PropertyHidden]
        public bool HasReportId => !string.IsNullOrWhiteSpace(reportId);
        [WritableValue]
        [SelectStringEditor("CssClassList")]
        [PropertyClassification(-5, "Css Class", "View")]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // Assigns and notifies without an equality check.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        
        public override ElementUsageData[] GetElementUsages()
        {
            // Null base usages become an empty list, and a non-blank ReportId adds one Report
            // entry, so ReportId "r1" over two base entries yields three.
            List<ElementUsageData> result = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            if (!string.IsNullOrWhiteSpace(this.ReportId))
                result.Add(new ElementUsageData
                {
                    ToEntityId = ReportId,
                    Role = ElementUsageRole.Report
                });
            return result.ToArray();
        }
    }
}
