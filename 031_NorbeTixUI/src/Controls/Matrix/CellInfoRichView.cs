/*
 * A themed view for a cell that has display entries, taking the CellInfo as its DataContext. After
 * its template is applied, it passes the cell's item sizes, size mode, entries and per-row count
 * to the template's flex panel, and registers the template's highlight part with the base
 * highlighter.
 */
using NorbeTix.UI.Themes;
using TorveNor.Design.Report.Matrix;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls.Matrix
{
    public class CellInfoRichView: CellHighlighter
    {
        private MatrixFlexPanel flexPanel;

        /// <summary>
        /// The template key is set here, and the public constructor chains to this one so every
        /// instance gets it.
        /// </summary>
        protected CellInfoRichView()
        {
            ThemeManager.SetTemplateKey(this, "CellInfoRichViewTemplate");
        }

        public CellInfoRichView(CellInfo cellInfo)
            : this()
        {
            DataContext = cellInfo;
        }
        public CellInfo CellInfo
        {
            get { return DataContext as CellInfo; }
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            flexPanel = GetTemplateChild("PART_FlexPanel") as MatrixFlexPanel;
            hightlighter = GetTemplateChild("PART_Hightlight") as FrameworkElement;
            // SetData needs the flex panel from the template, so it runs only here; later
            // DataContext changes are not copied over.
            SetData();
        }

        protected void SetData()
        {
            CellInfo cInfo = CellInfo;
            // A missing panel part, or a DataContext that is not a CellInfo, leaves the panel
            // untouched.
            if (cInfo != null && flexPanel != null)
            {
                flexPanel.ItemWidth = CellInfo.ItemWidth;
                flexPanel.ItemHeight = CellInfo.ItemHeight;
                flexPanel.ItemSizeMode = CellInfo.ItemSizeMode;
                flexPanel.ItemsSource = CellInfo.CellDisplayData;
                flexPanel.ItemsPerRow = CellInfo.ItemsPerRow;
            }
        }

    }
}
