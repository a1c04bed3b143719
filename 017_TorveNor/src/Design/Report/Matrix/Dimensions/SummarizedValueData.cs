using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// One entry of a summarized value dimension: the rows whose field holds any of Values are
    /// shown together under Label.
    /// </summary>
    [DataContract]
    [Writable]
    public class SummarizedValueData : INotifyPropertyChanged
    {
        [WritableValue]
        private string id = Guid.NewGuid().ToString();

        [WritableValue]
        private string label;

        [WritableValue]
        private string[] values = new string[0];

        public event PropertyChangedEventHandler PropertyChanged;

        [PropertyHidden]
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// The dimension this entry belongs to; set by the dimension, not stored.
        /// </summary>
        [PropertyHidden]
        public SummarizedValueDimension ParentDimension { get; set; }

        [DataMember]
        [PropertyClassification(0, "Label", new string[] { "Edit" })]
        public string Label
        {
            get { return this.label; }
            set
            {
                this.label = value;
                OnPropertyChanged("Label");
            }
        }

        [DataMember]
        [PropertyClassification(1, "Values", new string[] { "Edit" })]
        public string[] Values
        {
            get { return this.values; }
            set
            {
                this.values = value ?? new string[0];
                OnPropertyChanged("Values");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return this.Label;
        }
    }
}
