using System;
using System.Collections.Generic;

namespace RalroRel.Models
{
    /// <summary>
    /// Model for the time picker view
    /// </summary>
    public class TimePickerModel
    {
        /// <summary>
        /// Dictionary for the attributes for the main div element
        /// </summary>
        public IDictionary<string, object> MainDivAttrbs { get; set; }
        /// <summary>
        /// Dictionary for the error parent div attributes
        /// </summary>
        public IDictionary<string, object> ErrorParentDivAttrbs { get; set; }
        /// <summary>
        /// Dictionary for the error text span attributes
        /// </summary>
        public IDictionary<string, object> ErrorTextSpanAttribs { get; set; }
        /// <summary>
        /// Dictionary for the time picker parent div attributes
        /// </summary>
        public IDictionary<string, object> TimePickerParentDIvAttribs { get; set; }
        /// <summary>
        /// Dictionary for the image parent div attributes
        /// </summary>
        public IDictionary<string, object> ImageParentDivAttribs { get; set; }
        /// <summary>
        /// Dictionary for the image span attributes
        /// </summary>
        public IDictionary<string, object> ImageSpanAttribs { get; set; }
        /// <summary>
        /// Dictionary for the input formatted text span attributes
        /// </summary>
        public IDictionary<string, object> InputAttribs { get; set; }
        /// <summary>
        /// Dictionary for the up arrow element attributes
        /// </summary>
        public IDictionary<string, object> UpArrowAttribs { get; set; }
        /// <summary>
        /// Dictionary for the down arrow element attributes
        /// </summary>
        public IDictionary<string, object> DownArrowAttribs { get; set; }
        /// <summary>
        /// Dictionary for the clock element attributes
        /// </summary>
        public IDictionary<string, object> ClockAttribs { get; set; }
        /// <summary>
        /// The date time picker instance Id
        /// </summary>
        public string InstanceId { get; set; }
        /// <summary>
        /// Placeholder text in the date picker entry box
        /// </summary>
        public string TimeFormat { get; set; }
        /// <summary>
        /// Text value for the date picker entry box
        /// </summary>
        public string TimeValue { get; set; }
        /// <summary>
        /// Placeholder name for the picker
        /// </summary>
        public string DataName { get; set; }

        /// <summary>
        /// The time value being used by the time picker
        /// </summary>
        public TimeSpan Time { get; set; }
    }
}
