/*
 * Event arguments that carry one exception, set once at construction and read-only afterward.
 */
using System;

namespace ZalvoVia.Mvc.Host.Models.Tree
{
    public sealed class HtmlTreeAsyncModelErrorArgs : EventArgs
    {
        public Exception Error { get; private set; }

        public HtmlTreeAsyncModelErrorArgs(Exception error)
        {
            Error = error;
        }
    }
}
