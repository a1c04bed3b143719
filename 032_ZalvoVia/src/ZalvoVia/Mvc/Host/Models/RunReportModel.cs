/*
 * Carries the report, folder and component ids used to open a report, with the dialog flag; the
 * size and maximised state come from OpenElementRegistrationModel.
 */
using ZalvoVia.MVC.Host.Models.Home;
using System.Web;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Models
{
    public class RunReportModel : OpenElementRegistrationModel
    {
        public bool IsOpenInDialog { get; set; }
        public string ReportId { get; set; }
        public string DefaultReportId { get; set; }
        public string FolderId { get; set; }
        public string ComponentId { get; set; }
        public string DefaultFolderId { get; set; }
        public ElementRegistration Report { get; set; }
        public RunReportModel(string sizeX, string sizeY)
            : base(sizeX, sizeY)
        {
        }

        /// <summary>
        /// Sets Width and Height directly after the base's parameterless constructor and starts not
        /// maximised, while the string overload passes both sizes to the base.
        /// </summary>
        public RunReportModel(double sizeX, double sizeY)
        {
            Width = sizeX;
            Height = sizeY;
            Maximized = false;
        }
    }
}
