/*
 * Class attribute that registers a report element under a name and categories, reporting its kind
 * as ElementType.ReportElement.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;

namespace TorveNor.Design.Report
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class AutoRegisterReportElementAttribute : BaseAutoRegisterElementAttribute
    {
        public AutoRegisterReportElementAttribute(string name, params string[] category)
            : base(name, category)
        {
        }

        public override ElementType TypeOfElement
        {
            get { return ElementType.ReportElement; }
        }
    }
}
