/*
 * Holds one range of elapsed time and the text GetDateAge shows when its gap falls inside that
 * range. The range runs from From to To, and it has no upper bound while SpecifyTo is false.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// Serializable tuple to represent select parameters for <see cref="GetDateAge"/>
    /// </summary>
    [DataContract]
    [Writable]
    public class IntervalDescription : INotifyPropertyChanged
    {
        [WritableValue]
        [DataMember]
        [PropertyClassification(1, "From", new string[] { " Data", "Interval" })]
        public TimeSpan From { get; set; }


        /// <summary>
        /// Only this member raises PropertyChanged; From, To and Description are plain
        /// auto-properties and change without notice.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(1, "Specify to", new string[] { " Data", "Interval" })]
        public bool SpecifyTo
        {
            get { return specifyTo; }
            set { specifyTo = value; OnPropertyChanged("SpecifyTo"); }
        }

        private bool specifyTo;


        [WritableValue]
        [DataMember]
        [PropertyClassification(2, "To", new string[] { "Data", "Interval" })]
        [PropertyHiddenByValue("SpecifyTo", true)]
        public TimeSpan To { get; set; }


        [WritableValue]
        [DataMember]
        [PropertyClassification(3, "Description", new string[] { " Data", "Interval" })]
        public string Description { get; set; }


        /// <summary>
        /// Blank constructor for serialization
        /// </summary>
        public IntervalDescription()
        {
        }


        /// <summary>
        /// Does not set SpecifyTo, so GetDateAge ignores the given To until SpecifyTo is turned on.
        /// </summary>
        public IntervalDescription(TimeSpan from, TimeSpan to, string description)
        {
            this.From = from;
            this.To = to;
            this.Description = description;
        }

        /// <summary>
        /// Shown in place of To when the range has no upper bound.
        /// </summary>
        private const string INFINITE_CHAR = "∞";

        /// <summary>
        /// Crudbones output, for quick and dirty serialization
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, From of one hour with no upper bound and the description Recent gives
            // "01:00:00 - ∞ : Recent"; a null description prints as empty.
            return string.Format("{0} - {1} : {2}", this.From, this.specifyTo ? this.To.ToString() : INFINITE_CHAR, this.Description ?? "");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
