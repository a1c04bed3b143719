namespace ZalvoVia.Mvc.Host.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Seprate model with just the properties of timepicker
    /// </summary>
    public class TimePickerModel
    {
        /// <summary>
        /// Gets or sets the main div attrbs. This contains all the classes and id of main div
        /// </summary>
        /// <value>
        /// The main div attrbs.
        /// </value>
        public IDictionary<string, object> MainDivAttrbs { get; set; }

        /// <summary>
        /// Gets or sets the error parent div attrbs. This contains all the classes and id of error div
        /// </summary>
        /// <value>
        /// The error parent div attrbs.
        /// </value>
        public IDictionary<string, object> ErrorParentDivAttrbs { get; set; }

        /// <summary>
        /// Gets or sets the error text span attribs. This contains all the classes and id of error span
        /// </summary>
        /// <value>
        /// The error text span attribs.
        /// </value>
        public IDictionary<string, object> ErrorTextSpanAttribs { get; set; }

        /// <summary>
        /// Gets or sets the time picker parent dIv attribs. This contains all the classes and id of picker div
        /// </summary>
        /// <value>
        /// The time picker parent dIv attribs.
        /// </value>
        public IDictionary<string, object> TimePickerParentDIvAttribs { get; set; }

        /// <summary>
        /// Gets or sets the image parent div attribs. This contains all the classes and id of image div
        /// </summary>
        /// <value>
        /// The image parent div attribs.
        /// </value>
        public IDictionary<string, object> ImageParentDivAttribs { get; set; }

        /// <summary>
        /// Gets or sets the image span attribs. This contains all the classes and id of image div
        /// </summary>
        /// <value>
        /// The image span attribs.
        /// </value>
        public IDictionary<string, object> ImageSpanAttribs { get; set; }

        /// <summary>
        /// Gets or sets the input attribs. This contains all the classes and id of input tag
        /// </summary>
        /// <value>
        /// The input attribs.
        /// </value>
        public IDictionary<string, object> InputAttribs { get; set; }

        /// <summary>
        /// Gets or sets the up arrow attribs. This contains all the classes and id of up arrow tag
        /// </summary>
        /// <value>
        /// The up arrow attribs.
        /// </value>
        public IDictionary<string, object> UpArrowAttribs { get; set; }

        /// <summary>
        /// Gets or sets the down arrow attribs.This contains all the classes and id of down arrow tag
        /// </summary>
        /// <value>
        /// The down arrow attribs.
        /// </value>
        public IDictionary<string, object> DownArrowAttribs { get; set; }

        /// <summary>
        /// Gets or sets the clock attribs. This contains all the classes and id of clock tag
        /// </summary>
        /// <value>
        /// The clock attribs.
        /// </value>
        public IDictionary<string, object> ClockAttribs { get; set; }

        /// <summary>
        /// Gets or sets the instance id. This contains the id of the control
        /// </summary>
        /// <value>
        /// The instance id.
        /// </value>
        public string InstanceId { get; set; }

        /// <summary>
        /// Gets or sets the time format. This contains 12 hour or 24 hour time format
        /// </summary>
        /// <value>
        /// The time format.
        /// </value>
        public string TimeFormat { get; set; }

        /// <summary>
        /// Gets or sets the time value
        /// </summary>
        /// <value>
        /// The time value.
        /// </value>
        public string TimeValue { get; set; }

        /// <summary>
        /// Gets or sets the name of the data. This contains the name of the data on which the control is bind
        /// </summary>
        /// <value>
        /// The name of the data.
        /// </value>
        public string DataName { get; set; }

        /// <summary>
        /// Gets or sets the time span. This contains the added timespan from dateandtimeeditor control
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        public TimeSpan Time { get; set; }
    }
}
