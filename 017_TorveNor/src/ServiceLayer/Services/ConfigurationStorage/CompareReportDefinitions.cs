/*
 * Backs a property-editor panel that compares one fixed report definition, given by id at
 * construction, with a report the user picks, and shows the differences as text. Setting the
 * picked id or the secondary-comparison flag reruns the comparison inside the setter, then raises
 * PropertyChanged for that property and for Results. RunComparison loads both definitions, diffs
 * them with ObjectNodeService and stores the combined report in Results; failures become error
 * text there instead of propagating.
 */
using System.ComponentModel;
using System.Text;
using TorveNor.Annotations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    class CompareReportDefinitions : INotifyPropertyChanged
    {
        private bool showSecondaryComparison = false;
        private string results;
        /// <summary>
        /// Id of the left-hand report in every comparison, set once by the constructor.
        /// </summary>
        private string myId;

        public CompareReportDefinitions(string myId)
        {
            this.myId = myId;
        }

        [PropertyClassification(0, "Non Critical Properties", new string[] { "Compare Setup" })]
        public bool ShowSecondaryComparison
        {
            get => showSecondaryComparison;
            set
            {
                showSecondaryComparison = value;
                RunComparison();
                OnPropertyChanged(nameof(this.ShowSecondaryComparison));
                OnPropertyChanged(nameof(this.Results));
            }
        }

        [PropertyClassification("Result Data")]
        [LongTextPropertyEditor(500)]
        public string Results
        {
            get => results;
            set
            {
                results = value;
                OnPropertyChanged(nameof(this.Results));
            }
        }


        string id;

        /// <summary>
        /// The picker supplies a Report registration id, which is used as the right-hand report.
        /// </summary>
        [PropertyClassification(0, "Pick Report", new string[] { "Compare Setup" })]
        [TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Report, false)]
        public string Id
        {
            get => id;
            set
            {
                id = value;
                RunComparison();
                OnPropertyChanged(nameof(this.Id));
                OnPropertyChanged(nameof(this.Results));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // A local copy of the handler guards against it becoming null between the check and
            // the call.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RunComparison()
        {

            try
            {
                // Each load uses a fresh SystemUserContext rather than any caller's context.
                ReportDefinition r1 = ReportHelper.LoadReport(new SystemUserContext(), this.myId);
                ReportDefinition r2 = ReportHelper.LoadReport(new SystemUserContext(), this.id);

                ObjectNodeReturn on = new ObjectNodeService().CompareObjects(r1, r2, this.showSecondaryComparison);
                on.Node1.OutputResults(false);
                StringBuilder results = new StringBuilder();
                results.AppendLine();
                // Labels come from ReportName, the fixed report first; if either load throws,
                // nothing here runs and the catch writes the error text instead.
                results.AppendLine(on.Node1.OutputCombinedResults(r1.ReportName, r2.ReportName));
                this.Results = results.ToString();
            }
            catch (System.Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("--------- Could not process comparison ----------");
                sb.AppendLine();
                sb.AppendLine(ex.ToString());
                this.Results = sb.ToString();
                return;
            }
        }
    }
}
