/*
 * Keeps a form's window and sub-dialog display settings next to a flow tracking ID. SetSize copies
 * each setting from a form instruction into a fresh FormSize, makes it CurrentForm and marks the
 * current form as initialized.
 */
using System.Collections.Concurrent;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Areas.Webform.Models
{
    public class FlowFormSize
    {

        public string FlowTrackingId { get; set; }

        public bool IsCurrentFormInitialize { get; set; }

        public bool IsPreviousFormInitialize { get; set; }

        public FormSize CurrentForm;

        public FlowFormSize()
        {
        }

        /// <summary>
        /// Builds a new FormSize rather than changing the old one, so anyone holding the earlier
        /// CurrentForm keeps its values. IsCurrentFormInitialize is set only after CurrentForm is
        /// assigned, and IsPreviousFormInitialize is left as it is.
        /// </summary>
        public void SetSize(BaseFormInSessionInstruction baseFormInSessionInstruction)
        {
            var current = new FormSize();
            current.SizeTypeInSubDialog = baseFormInSessionInstruction.SizeTypeInSubDialog;
            current.SizeTypeInOwnWindow= baseFormInSessionInstruction.SizeTypeInOwnWindow;
            current.OwnWindowSetSizeOnlyIfNotSpecified = baseFormInSessionInstruction.OwnWindowSetSizeOnlyIfNotSpecified;
            current.OwnWindowWidth= baseFormInSessionInstruction.OwnWindowWidth;
            current.OwnWindowHeight= baseFormInSessionInstruction.OwnWindowHeight;
            // The names differ on the two sides (OwnWindowSetBackgroundColorOnlyIfNotSpecified
            // feeds OwnWindowBackgroundColorIfNotSpecifiedInFormHost), so a rename on either side
            // must keep this pairing.
            current.OwnWindowBackgroundColorIfNotSpecifiedInFormHost = baseFormInSessionInstruction.OwnWindowSetBackgroundColorOnlyIfNotSpecified;
            current.OwnWindowBackgroundColor= baseFormInSessionInstruction.OwnWindowBackgroundColor;
            current.SubDialogSetSizeOnlyIfNotSpecified= baseFormInSessionInstruction.SubDialogSetSizeOnlyIfNotSpecified;
            current.SubDialogWidth= baseFormInSessionInstruction.SubDialogWidth;
            current.SubDialogHeight= baseFormInSessionInstruction.SubDialogHeight;
            current.SubDialogPositionType= baseFormInSessionInstruction.SubDialogPositionType;
            current.DoNotAllowResize= baseFormInSessionInstruction.DoNotAllowResize;
            current.SubDialogUseHideTiltleBarFromHost = baseFormInSessionInstruction.SubDialogUseHideTiltleBarFromHost;
            current.HideTitleBar = baseFormInSessionInstruction.HideTitleBar;
            current.TitleSettings = baseFormInSessionInstruction.TitleSettings;
            CurrentForm = current;
            IsCurrentFormInitialize = true;
        }
    }

    /// <summary>
    /// A flat holder for the copied settings. Widths and heights are plain ints with no range check
    /// here, and the only-if-not-specified flags are carried along unapplied for whatever code
    /// sizes the window.
    /// </summary>
    public class FormSize
    {
        public SizeType SizeTypeInSubDialog { get; set; }
        public SizeType SizeTypeInOwnWindow { get; set; }
        public bool OwnWindowSetSizeOnlyIfNotSpecified { get; set; }
        public int OwnWindowWidth { get; set; }
        public int OwnWindowHeight { get; set; }
        public bool SubDialogSetSizeOnlyIfNotSpecified { get; set; }
        public int SubDialogWidth { get; set; }
        public int SubDialogHeight { get; set; }
        public bool DoNotAllowResize { get; set; }
        public FormPositionType SubDialogPositionType { get; set; }
        public DesignerColor OwnWindowBackgroundColor { get; set; }
        public bool OwnWindowBackgroundColorIfNotSpecifiedInFormHost { get; set; }
        public bool SubDialogUseHideTiltleBarFromHost { get; set; }
        public bool HideTitleBar { get; set; }
        public FormTitleSettings TitleSettings { get; set; }

    }
}
