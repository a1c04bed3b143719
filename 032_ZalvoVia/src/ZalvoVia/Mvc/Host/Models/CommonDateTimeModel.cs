using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public class CommonDateTimeModel
    {
        /// <summary>
        /// Instance table to identify input, image and button elements related to datetime picker
        /// </summary>
        public CommonDateTimeModel(DateTime dateTimeValue)
        {
            // Dashes removed so the id can be used inside element ids and selectors.
            this.InstanceId = Guid.NewGuid().ToString().Replace("-","");
            this.DateTimeValue = dateTimeValue;
        }

        public DateTime DateTimeValue { get; set; }
        public string InstanceId { get; set; }
        
    }
}
