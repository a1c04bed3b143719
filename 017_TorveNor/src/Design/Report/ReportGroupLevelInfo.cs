/*
 * Formatting settings for one grouping level of a report: a hidden level index, a font size and an
 * indentation. The validation attributes bound the editable values. The constructor gives defaults
 * inside those bounds, and ToString numbers levels starting at one for display.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [Writable]
    [DataContract]
    [ValidationRules]
    public class ReportGroupLevelInfo
    {
        public ReportGroupLevelInfo()
        {
            // Defaults of 12 and 20 fall between the bounds named on FontSize (10 and 36) and
            // IndentationLevel (3 and 100).
            this.FontSize = 12;
            this.IndentationLevel = 20;
        }

        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public int Level { get; set; }

        [WritableValue]
        [DataMember]
        [NumberAboveRule(10)]
        [NumberBelowRule(36)]
        [PropertyClassification(0, "Font Size", new [] {"Settings"})]
        public int FontSize { get; set; }

        [WritableValue]
        [DataMember]
        [NumberAboveRule(3)]
        [NumberBelowRule(100)]
        [PropertyClassification(1, "Indentation", new [] { "Settings" })]
        public int IndentationLevel { get; set; }


        public override string ToString()
        {
            // Level is zero-based, so Level 0 shows as "Format Level 1".
            return String.Format("Format Level {0}", this.Level + 1);
        }

    }
}
