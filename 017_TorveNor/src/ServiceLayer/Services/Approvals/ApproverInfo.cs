/*
 * Describes one approver as a Type and a Name, plus optional Details, and reports changes through
 * INotifyPropertyChanged so bound editors can refresh. Type and Name raise PropertyChanged only
 * when the new value differs, whereas Details raises it on every assignment, even of the same
 * reference. Only Type and Name carry WritableValue.
 */
using TorveNor.ServiceLayer.Services.Assignments;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete(ApprovalsHelper.ApprovalChainObsoleteMessage)]
    [DataContract]
    [Writable]
    public sealed class ApproverInfo : INotifyPropertyChanged
    {
        public ApproverInfo() { }

        [DataMember]
        [WritableValue]
        public ApproverType Type
        {
            get { return this.type; }
            set
            {
                if (this.type == value)
                {
                    return;
                }
                this.type = value;
                OnPropertyChanged("Type");
            }
        }
        [DataMember]
        [WritableValue]
        public string Name
        {
            get { return this.name; }
            set
            {
                // The comparison is ordinal string equality, so a change of case counts as a
                // change.
                if (this.name == value)
                {
                    return;
                }
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private ApproverType type;
        /// <summary>
        /// A newly constructed instance starts with a non-null Name.
        /// </summary>
        private string name = String.Empty;

        [DataMember]
        public ApproverInfoDetails Details
        {
            get
            {
                return details;
            }
            set
            {
                details = value;
                OnPropertyChanged(nameof(Details));
            }
        }

        private ApproverInfoDetails details;
    }
}
