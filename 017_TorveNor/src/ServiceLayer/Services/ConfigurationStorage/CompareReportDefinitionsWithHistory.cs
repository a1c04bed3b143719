/*
 * Compares the report definition stored for one element registration with a chosen entry from that
 * registration's history folder, and exposes the result as text for a property editor. Setting
 * HistoryReportDefinitionName or ShowSecondaryComparison reruns the comparison at once, so Results
 * holds the new text before the change notifications go out. AllHistoryItems supplies the dropdown
 * choices for HistoryReportDefinitionName from the same history folder that RunComparison
 * searches. Every failure inside RunComparison is caught and written into Results as an error text
 * instead of being thrown to the caller.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;
using System.Linq;
using System.Text;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data.ObjectComparison;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Design.Report;
using TorveNor.Annotations;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    internal class CompareReportDefinitionsWithHistory : INotifyPropertyChanged
    {
        /// <summary>
        /// The registration under comparison: its ComponentRegistrationId loads the current report,
        /// and its HistoryFolderID is where the history entries are looked up.
        /// </summary>
        ElementRegistration myER;

        public CompareReportDefinitionsWithHistory(ElementRegistration myER)
        {
            this.myER = myER;
        }

        bool showSecondaryComparison = false;
        [PropertyClassification(0, "Non Critical Properties",  new[] {"Compare Setup"})]
        public bool ShowSecondaryComparison
        {
            get { return showSecondaryComparison; }
            set
            {
                showSecondaryComparison = value;
                // The comparison runs before the notifications, so a listener that rereads Results
                // gets the text for the new setting.
                RunComparison();
                OnPropertyChanged();
                OnPropertyChanged(nameof(Results));
            }
        }

        string results;
        [PropertyClassification("Result Data")]
        [LongTextPropertyEditor(500)]
        public string Results
        {
            get { return results; }
            set
            {
                results = value;
                OnPropertyChanged();
            }
        }

        string _historyReportDefinitionName;
        [PropertyClassification(0, "Pick ReportDefinition", new[] { "Compare Setup" })]
        [SelectStringEditor("AllHistoryItems", SelectStringEditorType.DropdownList, true)]
        public string HistoryReportDefinitionName
        {
            get { return _historyReportDefinitionName; }
            set
            {
                _historyReportDefinitionName = value;
                RunComparison();
                OnPropertyChanged();
                OnPropertyChanged(nameof(Results));
            }
        }

        [PropertyHidden(true)]
        public string[] AllHistoryItems
        {
            get
            {
                // With no history folder set, the dropdown gets an empty list and the folder is
                // not queried.
                if (string.IsNullOrWhiteSpace(myER.HistoryFolderID))
                {
                    return new string[0];
                }
                return Folder.Folder.GetEntitiesInFolder<ElementRegistration>(myER.HistoryFolderID).Select(el => el.EntityName).ToArray();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        void RunComparison()
        {
            try
            {
                // Loads the current report definition under a system user context, not the
                // caller's.
                var myReportDef = Design.Report.Service.Utils.ReportHelper.LoadReport(new ServiceLayer.Utilities.SystemUserContext(), myER.ComponentRegistrationId);
              
                // Matches on EntityName and takes the first hit, so when several history entries
                // share a name only the first is compared. A null or unknown name finds nothing
                // and ends in the error text below.
                var erToCompare = Folder.Folder.GetEntitiesInFolder<ElementRegistration>(myER.HistoryFolderID).FirstOrDefault(ee=>ee.EntityName == HistoryReportDefinitionName);
                if (erToCompare == null)
                {
                    throw new BusinessRuleException("ReportDefinition not found.");
                }

                ReportDefinition erToCompareReportDef = null;

                if (erToCompare.HasConfiguratonData)
                {
                    // Any deserialization failure, including the null-result check just below, is
                    // wrapped in an InvalidOperationException that keeps the cause as its inner
                    // exception; the outer catch then turns it into text.
                    try
                    {
                        erToCompareReportDef = ObjectGraphSerializer.Deserialize<ReportDefinition>(erToCompare.GetData(false), DataGraph.ReferenceUpdatePolicy.NoUpdate);
                        if (erToCompareReportDef == null)
                        {
                            throw new LoggedException("Deserialization returned a null object.");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Could not deserialize ReportDefinition.", ex);
                    }
                }
                else
                {
                    throw new LoggedException("No Configuration Data For ReportDefinition");
                }
                var compareService = new ObjectNodeService();
                // The current definition is passed first and the history copy second.
                // showSecondaryComparison is passed through so the compare service can include the
                // non-critical properties.
                ObjectNodeReturn result = compareService.CompareObjects(myReportDef, erToCompareReportDef, showSecondaryComparison);
                result.Node1.OutputResults(false);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                // The two report names label the sides of the combined output, current first.
                sb.AppendLine(result.Node1.OutputCombinedResults(myReportDef.ReportName, erToCompareReportDef.ReportName));

                Results = sb.ToString();
            }
            catch (Exception ex)
            {
                // Error output is a header line, a blank line, then ex.ToString(), which includes
                // inner exceptions and the stack trace.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("--------- Could not process comparison ----------");
                sb.AppendLine();
                sb.AppendLine(ex.ToString());
                Results = sb.ToString();
            }
        }
    }
}
