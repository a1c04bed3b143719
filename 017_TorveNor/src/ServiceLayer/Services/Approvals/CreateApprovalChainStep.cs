/*
 * Synchronous flow step that emits an approval chain configured in the designer. The chain is
 * edited through two properties: Chain sets it whole, and ApprovalData reads and writes its
 * DataDescriptions, creating a chain on the first write. Both setters raise change notifications
 * for both properties, so either editor refreshes. Run ignores its input and returns the one
 * outcome declared in OutcomeScenarios.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts;
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete(ApprovalsHelper.ApprovalChainObsoleteMessage)]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|create_approval_chain_data.svg")]
    public sealed class CreateApprovalChainStep : ISyncStep, INotifyPropertyChanged
    {
        /// <summary>
        /// Only this field carries WritableValue; ApprovalData keeps no state of its own.
        /// </summary>
        [WritableValue]
        private ApprovalChainEntityDto chain;

        public CreateApprovalChainStep() { }

        [PropertyClassification(10, "Levels", new string[] { "Approval Chain" })]
        [PropertyEditor("default:approvalLevels")]
        public ApprovalChainEntityDto Chain
        {
            get
            {
                return this.chain;
            }
            set
            {
                this.chain = value;
                this.OnPropertyChanged("Chain");
                this.OnPropertyChanged("ApprovalData");
            }
        }

        [PropertyClassification(20, "Approval Data", new string[] { "Approval Chain" })]
        [LinkArrayEditor(ArraySortOrder.None)]
        public FlowInputDataDescription[] ApprovalData
        {
            get
            {
                if (this.chain != null)
                {
                    return this.chain.DataDescriptions;
                }
                // With no chain there are no descriptions, so the getter returns null rather than
                // an empty array.
                return null;
            }
            set
            {
                if (this.chain == null)
                {
                    // Going through the Chain setter means a first write raises each notification
                    // twice.
                    this.Chain = new ApprovalChainEntityDto();
                }
                this.chain.DataDescriptions = value;
                this.OnPropertyChanged("ApprovalData");
                this.OnPropertyChanged("Chain");
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // The data name 'Chain' in this single outcome must match the key Run puts in its
                // result dictionary, and both use the outcome name held in DONE.
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData(DONE, new DataDescription[] { new DataDescription(new QuameVex(typeof(ApprovalChainEntityDto)), "Chain", false, false, false) })
                };
            }
        }

        private static string DONE = "Done";

        public ResultData Run(StepStartData data)
        {
            Dictionary<string, object> resultingData = new Dictionary<string, object>();
            // The stored instance itself is returned, and it is null if nothing was configured.
            resultingData.Add("Chain", this.chain);
            return new ResultData(CreateApprovalChainStep.DONE, resultingData);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
