/*
 * Backs a property-editor panel that compares one fixed flow, given by id at construction, with a
 * flow the user picks, and shows the differences as text. Setting either the picked id or the
 * secondary-comparison flag reruns the comparison synchronously inside the setter, then raises
 * PropertyChanged for that property and for Results. RunComparison loads both flows, diffs them
 * with ObjectNodeService and stores the combined report in Results; any exception becomes error
 * text in Results instead of escaping the setter.
 */
using System.ComponentModel;
using System.Text;
using TorveNor.Annotations;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    class CompareFlows : INotifyPropertyChanged
    {
        private bool showSecondaryComparison = false;
        private string results;
        /// <summary>
        /// Id of the flow on the left side of every comparison; it is set once by the constructor.
        /// </summary>
        private string myId;

        public CompareFlows(string myId)
        {
            this.myId = myId;
        }

        [PropertyClassification(0, "Non Critical Elements", new string[] { "Compare Setup" })]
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


        private string id;

        /// <summary>
        /// The editor lets the user pick a Flow registration, and the id it supplies becomes the
        /// right-hand flow.
        /// </summary>
        [PropertyClassification(0, "Pick Flow", new string[] { "Compare Setup" })]
        [TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Flow, false)]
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
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a null reference.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RunComparison()
        {

            try
            {
                Flow flow1 = FlowEngine.LoadFlowByID(this.myId, true, true);
                Flow flow2 = FlowEngine.LoadFlowByID(this.id, true, true);

                ObjectNodeReturn returnNode = new ObjectNodeService().CompareObjects(flow1, flow2, this.showSecondaryComparison);
                returnNode.Node1.OutputResults(false);
                StringBuilder results = new StringBuilder();
                results.AppendLine();
                // The report is labelled with the two flow names, the fixed flow first, after a
                // leading blank line.
                results.AppendLine(returnNode.Node1.OutputCombinedResults(flow1.Name, flow2.Name));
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
