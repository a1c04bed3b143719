/*
 * Attribute that stores a report field name; ReportServiceGenerator attaches it to each generated
 * data-structure member.
 */
using System;

namespace TorveNor.Design.Report
{
    public class ReportFieldInfoAttribute : Attribute
    {
        public string FieldName { get; set; }

        public ReportFieldInfoAttribute()
        {
        }

        public ReportFieldInfoAttribute(string fieldName)
        {
            FieldName = fieldName;
        }
    }
}
