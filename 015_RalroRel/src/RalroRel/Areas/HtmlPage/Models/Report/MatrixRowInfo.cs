/*
 * Describes one matrix row by its header infos, its own and parent ids, a style, a component id
 * and two flags.
 */
using TorveNor.Design.Report.Matrix;
using System;
using System.Collections.Generic;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class MatrixRowInfo
    {
        public List<HeaderInfo> HeaderInfos { get; set; }
        public String Id { get; set; }
        public String ParentId { get; set; }
        public String Style { get; set; }
        public String ComponentId { get; set; }
        public bool ShowConfiguration { get; set; }
        public bool IsFirstCall { get; set; }
        /// <summary>
        /// Leaves HeaderInfos null, so a caller must create the list before adding to it.
        /// </summary>
        public MatrixRowInfo()
        {
        }
    }
}
