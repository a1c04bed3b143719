/*
 * Holds one text block of report output: its values as a DynamicDataRow and background and
 * foreground colors as strings. The private fields are marked [WritableValue] for configuration
 * storage, and the properties pass values through unchanged.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.Design.Report
{
    [Writable]
    public class TextOutputData
    {
        [WritableValue]
        private DynamicDataRow values;
        [WritableValue]
        private String background, foreground;

        public DynamicDataRow Values
        {
            get { return this.values; }
            set { this.values = value; }
        }

        public String Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }

        public String Foreground
        {
            get
            {
                return this.foreground;
            }
            set
            {
                this.foreground = value;
            }
        }
    }
}
