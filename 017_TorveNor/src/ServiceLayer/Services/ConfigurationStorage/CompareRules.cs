/*
 * Backs a property-editor panel that compares one fixed rule, given by id at construction, with a
 * rule the user picks, and shows the differences as text. Setting the picked id or the
 * secondary-comparison flag reruns the comparison synchronously inside the setter, then raises
 * PropertyChanged for that property and for Results. RunComparison loads both rules, diffs them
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
    class CompareRules : INotifyPropertyChanged
    {
        private bool showSecondaryComparison = false;
        private string results;
        /// <summary>
        /// Id of the left-hand rule in every comparison, set once by the constructor.
        /// </summary>
        private string myId;

        public CompareRules(string myId)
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
        /// The picker supplies a Rule registration id, which is used as the right-hand rule.
        /// </summary>
        [PropertyClassification(0, "Pick Rule", new string[] { "Compare Setup" })]
        [TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Rule, false)]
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
                // Toggling the flag before a rule is picked passes a null id to the loader;
                // whatever that throws is shown as error text.
                Rule r1 = RuleEngine.LoadRuleByID(this.myId, true, true);
                Rule r2 = RuleEngine.LoadRuleByID(this.id, true, true);

                ObjectNodeReturn on = new ObjectNodeService().CompareObjects(r1, r2, this.showSecondaryComparison);
                on.Node1.OutputResults(false);
                StringBuilder results = new StringBuilder();
                results.AppendLine();
                // Labels use the two rule names, the fixed rule first.
                results.AppendLine(on.Node1.OutputCombinedResults(r1.Name, r2.Name));
                this.Results = results.ToString();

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
