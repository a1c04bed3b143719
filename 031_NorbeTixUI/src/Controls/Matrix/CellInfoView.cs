/*
 * A themed plain-text view for a cell with no display entries. After its template is applied, it
 * fills the template's text part with the cell's caption, or else with the value formatted on the
 * spot, and passes the highlight part to the base highlighter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Matrix
{
    public class CellInfoView: CellHighlighter
    {
        private TextBlock textBlock;
        public CellInfoView(CellInfo cellInfo)
        {
            ThemeManager.SetTemplateKey(this, "CellInfoViewTemplate");
            DataContext = cellInfo;
        }

        public CellInfo CellInfo
        {
            get { return DataContext as CellInfo; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            textBlock = GetTemplateChild("PART_Text") as TextBlock;
            hightlighter = GetTemplateChild("PART_Hightlight") as FrameworkElement;
            SetData();
        }

        private void SetData()
        {
            // Without a text part in the template, nothing is set.
            if (textBlock != null)
            {
                // The result is used without a null check, so DataContext must still hold a
                // CellInfo when the template is applied.
                CellInfo cInfo = CellInfo;
                // A whitespace-only caption counts as absent and falls through to formatting the
                // value.
                if (!String.IsNullOrWhiteSpace(cInfo.Caption))
                {
                    textBlock.Text = cInfo.Caption;
                }
                else if (cInfo.Value != null)
                {
                    // The "{0}" fallback is written back to the CellInfo's ValueFormat. If both
                    // caption and value are missing, the text keeps whatever the template gave it.
                    if (String.IsNullOrWhiteSpace(cInfo.ValueFormat))
                        cInfo.ValueFormat = "{0}";
                    if (cInfo.Value != null)
                        textBlock.Text = String.Format(cInfo.ValueFormat, cInfo.Value);
                }
            }
        }
    }
}
