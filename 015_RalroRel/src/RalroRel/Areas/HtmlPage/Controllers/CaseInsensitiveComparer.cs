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

        /// <summary>
        /// Orders strings without regard to case; an ordinal comparison, so the order never depends
        /// on the thread culture. A null sorts before any string.
        /// </summary>
        public int Compare(string x, string y)
        {
            return string.Compare(x, y, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
