/*
 * Wraps one report output item and two layout flags, and exposes the item's row colours through
 * read-only properties that return null instead of throwing when the item or its colours are
 * missing.
 */
using TorveNor.Design.Report.Service.Comunication;
using NorbeTix.UI.Utilities;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class ReportTextCellModel
    {
        private ReportCustomOutput data;
        private bool isLastSlot;
        private bool isAlternate;

        public ReportCustomOutput Data
        {
            get => data;
            set
            {
                // Compares by reference and assigns only when a different object arrives; no event
                // or other side effect follows either way.
                if (!ReferenceEquals(data, value))
                {
                    data = value;
                }
            }
        }

        public bool IsLastSlot
        {
            get => isLastSlot;
            set
            {
                // Stores the new value only when it differs; there are no side effects.
                if (isLastSlot != value)
                {
                    isLastSlot = value;
                }
            }
        }

        public bool IsAlternate
        {
            get => isAlternate;
            set
            {
                if (isAlternate != value)
                {
                    isAlternate = value;
                }
            }
        }

        /// <summary>
        /// If data is set but its RowColors is null, this returns null rather than throwing.
        /// </summary>
        public DesignerColor SelectedBackground
        {
            get
            {
                if (data == null)
                    return null;
                if (data.RowColors == null)
                    return null;
                return data.RowColors.SelectedBackground;
            }
        }

        /// <summary>
        /// Reads RowColors.Foreground with the same null rules as SelectedBackground.
        /// </summary>
        public DesignerColor CellForeground
        {
            get
            {
                if (data == null)
                    return null;
                if (data.RowColors == null)
                    return null;
                return data.RowColors.Foreground;
            }
        }

        /// <summary>
        /// Reads RowColors.Background with the same null rules.
        /// </summary>
        public DesignerColor CellBackground
        {
            get
            {
                if (data == null)
                    return null;
                if (data.RowColors == null)
                    return null;
                return data.RowColors.Background;
            }
        }
    }

}
