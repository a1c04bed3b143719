/*
 * Holds a report view's size plus report, folder and component identifiers, built from string
 * sizes passed to the base model or from numeric sizes set directly.
 */
using RalroRel.Models.Home;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Models
{
    public class RunReportModel : OpenElementRegistrationModel
    {
        public RunReportModel(string sizeX, string sizeY) : base(sizeX, sizeY)
        {
            
        }

        /// <summary>
        /// Runs the base parameterless constructor, then sets Width and Height here and clears
        /// Maximized.
        /// </summary>
        public RunReportModel(double sizeX, double sizeY)
        {
            this.Width = sizeX;
            this.Height = sizeY;
            this.Maximized = false;
        }

        public bool IsOpenInDialog { get; set; }
        public string ReportId { get; set; }
        public string DefaultReportId { get; set; }
        public string FolderId { get; set; }
        public string ComponentId { get; set; }
        public string DefaultFolderId { get; set; }

        public ElementRegistration Report { get; set; }
    }
}
