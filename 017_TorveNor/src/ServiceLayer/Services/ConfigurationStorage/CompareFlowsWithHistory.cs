/*
 * Backs a property-editor panel that compares a registered flow with one of its saved history
 * snapshots. The registration given to the constructor supplies both the live flow id and the
 * history folder, and AllHistoryItems lists that folder's entity names for the dropdown named in
 * HistoryFlowName's editor attribute. Setting HistoryFlowName or ShowSecondaryComparison reruns
 * RunComparison inside the setter, then raises change notices for that property and Results.
 * RunComparison deserializes the chosen snapshot, copies registration-held values onto it and
 * diffs it against the live flow, writing either the report or error text into Results.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using TorveNor.Annotations;
using TorveNor.Design;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data.ObjectComparison;
using DA = TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    class CompareFlowsWithHistory : INotifyPropertyChanged
    {
        private bool showSecondaryComparison = false;
        private string results;
        /// <summary>
        /// Registration of the live flow; its ComponentRegistrationId and HistoryFolderID drive
        /// every lookup in this class.
        /// </summary>
        private ElementRegistration myER;

        public CompareFlowsWithHistory(ElementRegistration myER)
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

        string _historyFlowName;
        [PropertyClassification(0, "Pick Flow", new string[] { "Compare Setup" })]
        [SelectStringEditor("AllHistoryItems", SelectStringEditorType.DropdownList, true)]
        public string HistoryFlowName
        {
            get => _historyFlowName;
            set
            {
                _historyFlowName = value;
                RunComparison();
                OnPropertyChanged(nameof(this.HistoryFlowName));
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
                // The live flow is loaded before the selection check, so a failed load shows as
                // error text even when no snapshot has been picked yet.
                Flow flow1 = FlowEngine.LoadFlowByID(myER.ComponentRegistrationId, true, true);

                if (string.IsNullOrEmpty(this.HistoryFlowName))
                {
                    this.Results = "Select Flow";
                    return;
                }

                // Snapshots are matched by EntityName; if several share the chosen name, the first
                // one returned is used.
                ElementRegistration er = Folder.Folder
                    .GetEntitiesInFolder<ElementRegistration>(myER.HistoryFolderID)
                    .FirstOrDefault(ee => ee.EntityName == HistoryFlowName);

                if (er == null)
                    throw new BusinessRuleException("Flow not found.");

                Flow flow2 = null;
                // A registration without stored data throws, and the outer catch turns that into
                // error text.
                if (er.HasConfiguratonData)
                {
                    try
                    {
                        // The graph is read with ReferenceUpdatePolicy.NoUpdate; the inner catch
                        // wraps any failure, including a null result, in an
                        // InvalidOperationException, which the outer catch then renders.
                        flow2 = DA.ObjectGraphSerializer.Deserialize<Flow>(er.GetData(false), ReferenceUpdatePolicy.NoUpdate);
                        if (flow2 == null)
                        {
                            throw new LoggedException("Deserialization returned a null object.");
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new System.InvalidOperationException("Could not deserialize flow.", e);
                    }
                }
                else
                {
                    throw new LoggedException("No Configuration Data For Flow");
                }

                //assign some props to this flow from the ER
                flow2.Name = er.Name;
                // These values come from the history registration rather than the stored graph, so
                // the snapshot carries the registration's id, dates, enabled state and folder
                // before the diff.
                flow2.Id = er.ComponentRegistrationId;
                flow2.beginDate = er.beginDate;
                flow2.endDate = er.endDate;
                flow2.disabled = !er.Enabled;
                flow2.FolderId = er.EntityFolderID;
                // True only when BehaviorType exactly equals the full type name of
                // AgentFlowBehavior; calling Equals on that name means a null BehaviorType gives
                // false.
                flow2.IsAgentFlow = typeof(TorveNor.ServiceLayer.Agent.AgentFlowBehavior).FullName.Equals(er.BehaviorType);
                // When REST calls are disallowed the integration type is forced to None; otherwise
                // the deserialized value stays.
                if (!er.AllowRESTAPICalls)
                {
                    flow2.IntegrationType = IntegrationType.None;
                }

                ObjectNodeReturn returnNode = new ObjectNodeService().CompareObjects(flow1, flow2, this.showSecondaryComparison);
                returnNode.Node1.OutputResults(false);
                StringBuilder results = new StringBuilder();
                results.AppendLine();
                results.AppendLine(returnNode.Node1.OutputCombinedResults(flow1.Name, flow2.Name));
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
