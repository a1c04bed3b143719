/*
 * Dialog that edits the merge text of one report column with a MergeEditor and sends the result to
 * the reporting service. The loader and context ids given to the constructor are applied when the
 * window loads and used again when OK is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.SL;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class MergeTextInlineFieldControl : SilverChildWindow
    {
        public event EventHandler OnOkClicked;
        private IMergeDataLoader dataLoader;
        private string columnContextId;
        private string reportContextId;

        /// <summary>
        /// Reads and writes the editor's XML directly, so it always matches what the editor holds.
        /// </summary>
        public string ContainerText
        {
            get
            {
                return this.Editor.rich.XmlText;
            }
            set
            {
                this.Editor.rich.XmlText = value;
            }
        }

        public MergeTextInlineFieldControl(string reportContextId, string columnContextId, IMergeDataLoader dataLoader)
        {
            this.InitializeComponent();
            this.dataLoader = dataLoader;
            this.columnContextId = columnContextId;
            this.reportContextId = reportContextId;
            this.Loaded += MergeTextInlineFieldControl_Loaded;
        }

        private void MergeTextInlineFieldControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Editor.DataLoader = this.dataLoader;
            // Writes the editor's existing XML back through Editor.Text after the loader has been
            // assigned; skipped when there is no text.
            if (!string.IsNullOrEmpty(this.ContainerText))
            {
                this.Editor.Text = this.ContainerText;
            }
        }

        private void OnOkButton_Click(object sender, RoutedEventArgs e)
        {
            this.ContainerText = this.Editor.rich.XmlText;
            // Values are copied to locals so the background call uses what was captured at the
            // click.
            string content = this.ContainerText;
            string columnContext = this.columnContextId;
            AbstractUserContext ctx = NorbeTix.UI.SilverServices.Context;
            
            TorveNor.SL.SilverDispatcher.StartThread(() =>
                {
                    NorbeTix.UI.SilverServices.ReportingService.UpdateInlineMergeFieldData(ctx, reportContextId, 
                            columnContext,
                            content);
                    
                });

            // Listeners are told, and the window closes, right after the update is passed to
            // StartThread.
            if (this.OnOkClicked != null)
                this.OnOkClicked(this, EventArgs.Empty);

            this.Close();
        }
    }
}
