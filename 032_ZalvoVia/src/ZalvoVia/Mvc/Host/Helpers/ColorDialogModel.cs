/*
 * View model for a color dialog with three panels (solid color, gradients and theme brushes), each
 * paired with a tab. Every panel is created with the dialog's InstanceId, and the event names are
 * built from that id so each dialog instance raises its own events. The Show* setters push
 * visibility or option flags to the matching panel and tab. The second constructor picks the
 * opening tab and hands the initial color to the panel that edits its type.
 */
using System;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class ColorDialogModel
    {
        public string ParentInstanceId { get; set; }
        public string InstanceId { get; set; }
        /// <summary>
        /// The constructor creates these, so the Show* setters normally find them; the null checks
        /// matter only if a field is set to null afterwards.
        /// </summary>
        public ColorPanelModel ColorPanel;
        public GradientPanelModel GradientsPanelModel;
        public BrushesPanel BrushesPanel;
        public TabItem TabColors;
        public TabItem TabGradients;
        public TabItem TabTheme;
        private bool showColors;
        private bool showGradients;
        private bool showBrushes;
        private bool showRecentColorOption;
        private bool showGradientsCopyButton;
        public string SuccessCallBackEventName = string.Empty;
        public string TabChangedEventName = string.Empty;
        public bool ShowClearButton;


        /// <summary>
        /// The getter reports only what was last assigned here, and it is false until then. It does
        /// not read the panel's or tab's IsVisible back.
        /// </summary>
        public bool ShowColors
        {
            get { return showColors; }
            set
            {
                showColors = value;
                if (ColorPanel != null)
                {
                    ColorPanel.IsVisible = value;
                }
                if (TabColors != null)
                {
                    TabColors.IsVisible = value;
                }
            }
        }
        public bool ShowGradients
        {
            get { return showGradients; }
            set
            {
                showGradients = value;
                if (GradientsPanelModel != null)
                {
                    GradientsPanelModel.IsVisible = value;
                }
                if (TabGradients != null)
                {
                    TabGradients.IsVisible = value;
                }
            }
        }
        public bool ShowBrushes
        {
            get { return showBrushes; }
            set
            {
                showBrushes = value;
                if (BrushesPanel != null)
                {
                    BrushesPanel.IsVisible = value;
                }
                if (TabTheme != null)
                {
                    TabTheme.IsVisible = value;
                }
            }
        }
        /// <summary>
        /// Changes only the color panel's recent-colors option; no tab is involved.
        /// </summary>
        public bool ShowRecentColorOption
        {
            get { return showRecentColorOption; }
            set
            {
                showRecentColorOption = value;
                if (ColorPanel != null)
                {
                    ColorPanel.ShowRecentColors = value;
                }
            }
        }
        public bool ShowGradientsCopyButton
        {
            get { return showGradientsCopyButton; }
            set
            {
                showGradientsCopyButton = value;
                if (GradientsPanelModel != null)
                {
                    GradientsPanelModel.ShowCopyButton = value;
                }
            }
        }
        /// <summary>
        /// Name of the opening tab; the constructor below sets it to Color, Gradient or Theme.
        /// </summary>
        public string CurrentTabSelected = "Color";

        public DesignerColor DesignerColor;

        public ColorDialogModel()
        {

            // Removing the hyphens from a GUID leaves 32 hex characters, so the event names below
            // contain no hyphens and differ for each instance.
            InstanceId = Guid.NewGuid().ToString().Replace("-", "");
            ColorPanel = new ColorPanelModel(InstanceId);
            GradientsPanelModel = new GradientPanelModel(InstanceId);
            BrushesPanel = new BrushesPanel(InstanceId);
            TabColors = new TabItem();
            TabGradients = new TabItem();
            TabTheme = new TabItem();
            SuccessCallBackEventName = "ColorDialogSuccessCallbackEvent_" + InstanceId.Replace("-","");
            TabChangedEventName = "ColorPickerModelTabChangedEvent_" + InstanceId.Replace("-","");
        }

        /// <summary>
        /// Builds the default dialog first, then selects the tab for the color's type. A null color
        /// leaves the Color tab selected, and no panel receives a color.
        /// </summary>
        public ColorDialogModel(string parentInstanceId, DesignerColor designerColor)
            : this()
        {
            ParentInstanceId = parentInstanceId;
            DesignerColor = designerColor;
            if (DesignerColor != null)
            {
                switch (DesignerColor.Type)
                {
                    case TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor:
                        CurrentTabSelected = "Color";
                        ColorPanel.DesignerColor = designerColor;
                        break;
                    case TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.LinearGradient:
                        CurrentTabSelected = "Gradient";
                        GradientsPanelModel.DesignerColor = designerColor;
                        break;
                    // A radial gradient opens the Gradient tab without passing the color to the
                    // gradient panel.
                    case TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.RadialGradient:
                        CurrentTabSelected = "Gradient";
                        break;
                    case TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Key:
                        CurrentTabSelected = "Theme";
                        BrushesPanel.DesignerColor = designerColor;
                        break;
                    // Any other type throws ArgumentOutOfRangeException, so a new
                    // ThemeGradientType value needs its own case here.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
