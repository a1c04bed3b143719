/*
 * Keeps a controller context, report colours and two CSS class names, all set through one
 * constructor.
 */
using Microsoft.AspNetCore.Mvc;
using TorveNor.Design.Report.Service.Comunication;


namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class ReportRowStyleGenrator
    {
        private readonly ControllerContext controllerContext;
        public ReportColors ReportColors { get; set; }
        public string BaseClass { get; set; }
        public string SelectedClass { get; set; }

        /// <summary>
        /// Stores every argument exactly as given, with no null checks. Afterwards the three public
        /// properties can still be replaced, but the context cannot.
        /// </summary>
        public ReportRowStyleGenrator(ControllerContext controllerContext, ReportColors reportColors, string baseClass, string selectedClass)
        {
            this.controllerContext = controllerContext;
            ReportColors = reportColors;
            BaseClass = baseClass;
            SelectedClass = selectedClass;
        }
    }
}
