/*
 * Event arguments carrying one ContextBuilder for handlers; it is stored as given at construction,
 * even if null, and cannot be replaced afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Core
{
    public class ContextPopupArgs : EventArgs
    {
        public ContextBuilder ContextBuilder { get; private set; }
        public ContextPopupArgs(ContextBuilder builder)
        {
            this.ContextBuilder = builder;
        }

    }
}
