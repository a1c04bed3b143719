using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Carries the table template being designed together with the loaders that supply its merge
    /// fields.
    /// </summary>
    public class TableTemplateDesignerModel
    {
        public TableTemplate TableTemplate { get; set; }
        
        public IMergeDataLoader DataLoader { get; set; }
        

        /// <summary>
        /// We're going to have to support multiple types of loaders to supply image information with and without 
        /// Data table restrictions, in the same source data loader as the image.  This property says to pull picture
        /// information from this loader instead of the default one
        /// </summary>
        public IMergeDataLoader ImagesDataLoader { get; set; }
    }
}
