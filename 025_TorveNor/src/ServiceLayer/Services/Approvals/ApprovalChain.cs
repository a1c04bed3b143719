/*
 * Holds an approval chain as two arrays, the approval levels and the flow input data descriptions,
 * and stores them through the Writable storage in Read and Save under the keys "Levels" and
 * "ApprovalData". The property setters raise PropertyChanged with the property's name, but Read
 * assigns the fields directly, so loading raises no change events. A null array is treated as an
 * empty one when the ApprovalData getter reads it, when Save writes it and when ToString counts
 * it.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using Decisions.SerializationExtenders;
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Writable]
    public class ApprovalChain : INotifyPropertyChanged, IWritable
    {
        private ApprovalData[] levels = null;
        private FlowInputDataDescription[] approvalData = null;

        
        public ApprovalChain() { }

        [WritableValue]
        public virtual ApprovalData[] Levels
        {
            get
            {
                return levels;
            }
            set
            {
                levels = value;
                OnPropertyChanged("Levels");
            }
        }

        [WritableValue]
        public FlowInputDataDescription[] ApprovalData
        {
            get
            {
                // A null field reads as a new empty array, and the field itself stays null until
                // it is set.
                return approvalData ?? new FlowInputDataDescription[0];
            }
            set
            {
                approvalData = value;
                OnPropertyChanged("ApprovalData");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Read(ReadStream stream)
        {
            // The second argument is the fallback that GetValue is given for this key, an empty
            // array rather than null.
            approvalData = stream.GetValue<FlowInputDataDescription[]>("ApprovalData", new FlowInputDataDescription[0]);
            levels = stream.GetValue<ApprovalData[]>("Levels", new ApprovalData[0]);
        }

        public void Save(WriteStream stream)
        {
            stream.Add("ApprovalData", approvalData ?? new FlowInputDataDescription[0]);
            stream.Add("Levels", levels ?? new ApprovalData[0]);
        }

        public override string ToString()
        {
            // A null Levels counts as zero, giving "Approval Chain - Levels : 0".
            return $"Approval Chain - Levels : {(levels ?? new ApprovalData[0]).Length}";
        }
    }
}
