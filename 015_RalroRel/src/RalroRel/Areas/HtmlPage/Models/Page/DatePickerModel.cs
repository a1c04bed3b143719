/*
 * Gathers everything a date picker view needs: one attribute dictionary for each element it
 * renders, the instance id, the format and placeholder, and the date held both as strings and as a
 * DateTime.
 */
using System;
using System.Collections.Generic;

namespace RalroRel.Areas.HtmlPage.Models.Page
{
    public class DatePickerModel
    {
        /// <summary>
        /// Each dictionary stays null until assigned, so a view must not read one without setting
        /// it first.
        /// </summary>
        public IDictionary<String, Object> MainDivAttrbs { get; set; }
        public IDictionary<String, Object> FieldValueDivAttrbs { get; set; }
        public IDictionary<String, Object> CalenderLoaderDivAttribs { get; set; }
        public IDictionary<String, Object> DatePickerDivAttribs { get; set; }
        public IDictionary<String, Object> DatePickerActionDivAttribs { get; set; }
        public IDictionary<String, Object> DatePickerImageDivAttribs { get; set; }
        public IDictionary<String, Object> DatePickerInputParentDivAttribs { get; set; }
        public IDictionary<String, Object> DatePickerInputAttribs { get; set; }
        public String InstanceId { get; set; }
        public String DateFormat { get; set; }
        /// <summary>
        /// Three separate string forms of the date are kept; nothing here derives one from another
        /// or from RawDate.
        /// </summary>
        public string DateValueForMobile { get; set; }
        public string DateValue { get; set; }
        public string DateValueForPicker { get; set; }
        public string DataName { get; set; }
        public string PlaceHolder { get; set; }
        /// <summary>
        /// Holds default(DateTime) when never assigned.
        /// </summary>
        public DateTime RawDate { get; set; }
    }
}
