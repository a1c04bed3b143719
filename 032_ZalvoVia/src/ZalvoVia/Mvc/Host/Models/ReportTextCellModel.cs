/*
 * Wraps one report output as a single grid cell, together with two layout flags set by
 * ReportDataBuilder: IsLastSlot and IsAlternate. The color properties read through the output's
 * RowColors and return null when there is no output or no RowColors. This lets views bind them
 * without null checks.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report.Service.Comunication;


namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportTextCellModel
    {
        /// <summary>
        /// The report output shown in this cell; every color property below reads from it.
        /// </summary>
        ReportCustomOutput data;
        public ReportCustomOutput Data
        {
            get { return data; }
            set
            {
                // Assigns only when the value differs; nothing else happens on change.
                if (data != value)
                {
                    data = value;

                }
                
            }
        }

        bool isLastSlot;
        /// <summary>
        /// Set on the text cells of a row that ends a group or ends the data, including rows cut
        /// short by a group change.
        /// </summary>
        public bool IsLastSlot
        {
            get { return isLastSlot; }
            set
            {
                if (isLastSlot != value)
                {
                    isLastSlot = value;
                  
                }
              
            }
        }

        bool isAlternate;
        /// <summary>
        /// Computed from the row index and the cell position, to shade neighbouring cells
        /// differently.
        /// </summary>
        public bool IsAlternate
        {
            get { return isAlternate; }
            set
            {
                if (isAlternate != value)
                {
                    isAlternate = value;

                }
              
            }
        }

        /// <summary>
        /// Null when the cell has no data or no row colors, and the same holds for the other two
        /// colors.
        /// </summary>
        public DesignerColor SelectedBackground
        {
            get
            {
                if (data == null)
                {
                    return null;
                }

                if (data.RowColors == null)
                {
                    return null;
                }

                return data.RowColors.SelectedBackground;
                
            }
        }

        public DesignerColor CellForeground
        {
            get
            {
                if (data == null)
                {
                    return null;
                }

                if (data.RowColors == null)
                {
                    return null;
                }

                return data.RowColors.Foreground;
            }
        }

        public DesignerColor CellBackground
        {
            get
            {
                if (data == null)
                {
                    return null;
                }

                if (data.RowColors == null)
                {
                    return null;
                }

                return data.RowColors.Background;
                
            }
        }
    }
}
