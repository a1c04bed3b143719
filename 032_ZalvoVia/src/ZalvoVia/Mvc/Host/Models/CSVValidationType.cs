/*
 * Lists the value types a CSV field can be validated as.
 */
using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum CSVValidationType
    { 
        String,
        Boolean,
        Float,
        Integer,
        DateTime
    }
}
