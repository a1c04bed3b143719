/*
 * A content step that is built from a report context id and an add-column handler. Its constructor
 * creates a QuickAddColumnsNodeModel for that report, and Submit checks IsValid inside a
 * try/finally block.
 */
using System;
using System.Web;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models.Tree;
using ZalvoVia.Mvc.Host.Models;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public class QuickAddColumnStep : ContentStepBase
    {
        public QuickAddColumnStep(string reportContextId, Action<string, bool> addColumnHandler)
        {
            IHtmlNodeModel nodes = new QuickAddColumnsNodeModel(reportContextId);
        }

        public override void Submit(string button)
        {
            try
            {
                if (IsValid)
                {
                }
            }
            finally
            {
            }
        }
    }
}
