/*
 * Wraps a form's validation issues in an array that is serialized and shown as an editable
 * property. Each issue overrides the base ValidationIssue members only to attach attributes,
 * forwarding every get and set to the base. Level, Reason and ReferenceProperty are serialized and
 * shown under Validation in order 1, 2 and 10, while Details, Source and ValidationCode are hidden
 * and, lacking DataMember, not serialized.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// List of validation issue for a form.
    /// </summary>
    [DataContract]
    [Writable]
    public class FormValidationIssues
    {
        [DataMember]
        [WritableValue]
        [PropertyClassification(1, "Validation Issues", new string[] { "Settings" })]
        public FormValidationIssue[] ValidationIssues { get; set; }
    }

    /// <summary>
    /// Represents an issue that occurred during validation of a form
    /// </summary>
    [DataContract]
    [Writable]
    public class FormValidationIssue : ValidationIssue
    {
        [DataMember]
        [PropertyClassification(1, "Break Level", new string[] { "Validation" })]
        public override BreakLevel Level
        {
            get => base.Level;
            set => base.Level = value;
        }

        /// <summary>
        /// Reason is the only member here carrying EmptyStringRule, and it is shown as the issue's
        /// message.
        /// </summary>
        [DataMember]
        [PropertyClassification(2, "Message", new string[] { "Validation" })]
        [EmptyStringRule]
        public override string Reason
        {
            get => base.Reason;
            set => base.Reason = value;
        }

        [PropertyHidden]
        public override string Details
        {
            get => base.Details;
            set => base.Details = value;
        }

        [DataMember]
        [PropertyClassification(10, "Data Name", new string[] { "Validation" })]
        public override string ReferenceProperty
        {
            get => base.ReferenceProperty;
            set => base.ReferenceProperty = value;
        }

        [PropertyHidden]
        public override object Source
        {
            get => base.Source;
            set => base.Source = value;
        }

        [PropertyHidden]
        public override ushort ValidationCode
        {
            get => base.ValidationCode;
            set => base.ValidationCode = value;
        }

        public override string ToString()
        {
            // Yields the level, a hyphen with no space before it, then the message; a Reason of
            // "Required" gives "<level>- Message: Required".
            return string.Format("{0}- Message: {1}", Level, Reason);
        }
    }
}
