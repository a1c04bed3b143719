/*
 * Holds one rich text view row: position, item id, actions, text output, instance and folder ids,
 * entity type name, selected item id and a list of style builders.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using Microsoft.AspNetCore.Mvc;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class RichTextViewRow
    {
        public int Index { get; set; }
        public string ItemId { get; set; }
        public EntityReportAction[] Actions { get; set; }
        public ReportTextOutput OutputData { get; set; }
        public string InstanceId { get; set; }
        public string FolderId { get; set; }
        public string EntityTypeName { get; set; }
        public string SelectedItemId { get; set; }
        /// <summary>
        /// The list is null until assigned.
        /// </summary>
        public List<ReportRowStyleGenrator> StyleBuilder { get; set; }
    }
}
