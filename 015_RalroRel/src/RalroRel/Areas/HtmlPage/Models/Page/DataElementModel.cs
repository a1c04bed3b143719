/*
 * Names a data element in a folder and carries its new value as an untyped object.
 */
using System;

namespace RalroRel.Areas.HtmlPage.Models.Page
{
    public class DataElementModel
    {
        public string FolderId { get; set; }
        public String DataName { get; set; }
        public object NewValue { get; set; }
    }
}
