/*
 * Holds the values a date picker view needs: an attribute dictionary for each of its nested
 * elements, an instance id, a format, the date in several string forms and the raw DateTime.
 * Nothing here fills or checks these values, so every dictionary stays null until a caller assigns
 * it.
 */
using System;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models
{
    public class DatePickerModel
    {
        public IDictionary<string,object> MainDivAttrbs{ get; set; }

        public IDictionary<string, object> FieldValueDivAttrbs { get; set; }

        public IDictionary<string, object> CalenderLoaderDivAttribs { get; set; }

        public IDictionary<string, object> DatePickerDivAttribs { get; set; }

        public IDictionary<string, object> DatePickerActionDivAttribs { get; set; }

        public IDictionary<string, object> DatePickerImageDivAttribs { get; set; }

        public IDictionary<string, object> DatePickerInputParentDivAttribs { get; set; }

        public IDictionary<string, object> DatePickerInputAttribs { get; set; }

        public string InstanceId { get; set; }

        public string DateFormat { get; set; }

        public string DateValueForMobile { get; set; }

        public string DateValue { get; set; }

        public string DateValueForPicker { get; set; }

        public string DataName { get; set; }

        public string PlaceHolder { get; set; }

        public DateTime RawDate { get; set; }
    }
}
