/*
 * Plain holder for a table's row and column counts, with no behaviour of its own. Both properties
 * carry the same PropertyClassification listing "Table", and the class is marked
 * DataMemberAccessorIgnoreParent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    [DataMemberAccessorIgnoreParent]
    public class EditTableElement
    {
        [PropertyClassification(0, "Rows", new String[] { "Table" })]
        public Int32 Rows
        {
            get;
            set;
        }
        [PropertyClassification(0, "Columns", new String[] { "Table" })]
        public Int32 Columns
        {
            get;
            set;
        }
    }
}
