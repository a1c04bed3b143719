using Microsoft.AspNetCore.Cors;
using System.Collections.Generic;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    public partial class CaseInsensitiveComparer : IComparer<string>
    {
        /// <summary>
        /// Takes no arguments, so callers construct it without any configuration.
        /// </summary>
        public CaseInsensitiveComparer()
        {
        }
    }
}
