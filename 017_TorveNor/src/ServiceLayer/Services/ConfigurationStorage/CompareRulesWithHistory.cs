/*
 * Backs a property-editor panel that compares a registered rule with one of its saved history
 * snapshots. The registration given to the constructor supplies the live rule id and the history
 * folder, and AllHistoryItems lists that folder's entity names for the dropdown named in
 * HistoryRuleName's editor attribute. Setting HistoryRuleName or ShowSecondaryComparison reruns
 * RunComparison inside the setter, then raises change notices for that property and Results.
 * RunComparison deserializes the chosen snapshot, copies registration-held values onto it and
 * diffs it against the live rule, putting either the report or error text into Results.
 */
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Utilities.Data.ObjectComparison;
using System.ComponentModel;
using System.Text;
using TorveNor.Annotations;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using DA = TorveNor.Design.ConfigurationStorage;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    class CompareRulesWithHistory : INotifyPropertyChanged
    {
        private bool showSecondaryComparison = false;
        private string results;
        /// <summary>
        /// Registration of the live rule; its ComponentRegistrationId and HistoryFolderID drive
        /// every lookup in this class.
        /// </summary>
        private ElementRegistration myER;

        public CompareRulesWithHistory(ElementRegistration myER)
        {
            this.myER = myER;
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

        string _historyRuleName;
        [PropertyClassification(0, "Pick Rule", new string[] { "Compare Setup" })]
        [SelectStringEditor("AllHistoryItems", SelectStringEditorType.DropdownList, true)]
        public string HistoryRuleName
        {
            get => _historyRuleName;
            set
            {
                _historyRuleName = value;
                RunComparison();
                OnPropertyChanged(nameof(this.HistoryRuleName));
                OnPropertyChanged(nameof(this.Results));
            }
        }

        [PropertyHidden(true)]
        public string[] AllHistoryItems
        {
            get
            {
                // With no history folder the dropdown list is empty and no folder lookup happens.
                if (string.IsNullOrWhiteSpace(this.myER.HistoryFolderID))
                    return new string[0];

                return Folder.Folder.GetEntitiesInFolder<ElementRegistration>(myER.HistoryFolderID).Select(el => el.EntityName).ToArray();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RunComparison()
        {

            try
            {
                Rule r1 = RuleEngine.LoadRuleByID(this.myER.ComponentRegistrationId, true, true);

                // There is no separate empty-selection check: a null name matches only an entry
                // whose EntityName is null, so otherwise "Rule not found." is thrown and shown as
                // error text. With duplicate names the first match is used.
                ElementRegistration er = Folder.Folder
                    .GetEntitiesInFolder<ElementRegistration>(myER.HistoryFolderID)
                    .FirstOrDefault(ee => ee.EntityName == HistoryRuleName);

                if (er == null)
                    throw new BusinessRuleException("Rule not found.");

                Rule r2 = null;
                // A registration without stored data throws, and the outer catch renders that as
                // error text.
                if (er.HasConfiguratonData)
                {
                    try
                    {
                        // The inner catch wraps any deserialization failure, including a null
                        // result, in an InvalidOperationException for the outer catch to render.
                        r2 = DA.ObjectGraphSerializer.Deserialize<Rule>(er.GetData(false), ReferenceUpdatePolicy.NoUpdate);
                        if (r2 == null)
                        {
                            throw new LoggedException("Deserialization returned a null object.");
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new System.InvalidOperationException("Could not deserialize Rule.", e);
                    }
                }
                else
                {
                    throw new LoggedException("No Configuration Data For Rule");
                }

                //assign some props to this Rule from the ER
                r2.Name = er.Name;
                // These values come from the history registration, not the stored graph, so the
                // snapshot carries its id, dates, enabled state and folder; unlike the flow
                // comparison, no agent flag is set.
                r2.Id = er.ComponentRegistrationId;
                r2.beginDate = er.beginDate;
                r2.endDate = er.endDate;
                r2.disabled = !er.Enabled;
                r2.FolderId = er.EntityFolderID;
                // IntegrationType is forced to None only when REST calls are disallowed; otherwise
                // the deserialized value stays.
                if (!er.AllowRESTAPICalls)
                {
                    r2.IntegrationType = IntegrationType.None;
                }

                ObjectNodeReturn on = new ObjectNodeService().CompareObjects(r1, r2, this.showSecondaryComparison);
                on.Node1.OutputResults(false);
                StringBuilder results = new StringBuilder();
                results.AppendLine();
                // Labels use the two rule names, the live rule first.
                results.AppendLine(on.Node1.OutputCombinedResults(r1.Name, r2.Name));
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
