/*
 * Carries the data for one matrix cell: a list of HeaderInfo objects, its own and parent ids, a
 * style string, component and instance ids, two flags and a maximum row level, with no behavior.
 */
using TorveNor.Design.Report.Matrix;
using System.Collections.Generic;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class MatrixCellInfo
    {
        public List<HeaderInfo> headerInfos { get; set; }
        
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Style { get; set; }
      
        public string ComponentId { get; set; }
        public bool ShowConfiguration { get; set; }
     
        public bool IsFirstCall { get; set; }
       
        public string InstanceId { get; set; }
        public int MaxRowLevel { get; set; }
    }
}
