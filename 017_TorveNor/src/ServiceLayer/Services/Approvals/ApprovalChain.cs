/*
 * Holds an approval chain's levels and its input data descriptions, and raises PropertyChanged
 * when either is assigned through its property. It writes itself to a key-value stream and reads
 * itself back from one, using the same three keys in Save and Read. Save writes empty arrays in
 * place of null ones, so a null array is never persisted. The simple flag has no property and is
 * carried only by that round trip.
 */
namespace TorveNor.ServiceLayer.Services.Approvals
{
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;

    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [Writable]
    public class ApprovalChain : INotifyPropertyChanged, IWritable
    {
        public ApprovalChain()
        {
        }

        /// <summary>
        /// Persisted only through Read and Save under the key "_isSimple".
        /// </summary>
        bool _isSimple;

        /// <summary>
        /// Unlike ApprovalData, the Levels getter returns this field as is, so it can be null on a
        /// chain that was never read or assigned.
        /// </summary>
        ApprovalData[] levels;
        [WritableValue]
        public virtual ApprovalData[] Levels
        {
            get { return this.levels; }
            set
            {
                this.levels = value;
                OnPropertyChanged("Levels");
            }
        }

        FlowInputDataDescription[] approvalData;
        [WritableValue]
        public FlowInputDataDescription[] ApprovalData
        {
            // When the field is null this returns a new empty array on each call and leaves the
            // field null, so anything written into the returned array is lost.
            get { return this.approvalData ?? new FlowInputDataDescription[0]; }
            set
            {
                this.approvalData = value;
                OnPropertyChanged("ApprovalData");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            { this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns the backing fields directly, so reading raises no PropertyChanged events; the
        /// keys must stay identical to those in Save.
        /// </summary>
        public void Read(ReadStream stream)
        {
            this.approvalData = stream.GetValue("ApprovalData", new FlowInputDataDescription[0]);
            this.levels = stream.GetValue<ApprovalData[]>("Levels", new ApprovalData[0]);
            this._isSimple = stream.GetValue<bool>("_isSimple", false);
        }

        public void Save(WriteStream stream)
        {
            stream.Add("ApprovalData", this.approvalData ?? new FlowInputDataDescription[0]);
            stream.Add("Levels", this.levels ?? new ApprovalData[0]);
            stream.Add("_isSimple", this._isSimple);
        }
        public override string ToString()
        {
            // Example: a chain with three levels gives "Approval Chain - Levels : 3", and a null
            // level array counts as 0.
            return "Approval Chain - Levels : " + (this.levels ?? new ApprovalData[0]).Length.ToString();
        }
    }
}
