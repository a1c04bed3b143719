/*
 * Holds the designer settings of a tile strip: the flow chosen for it, tile size, separator width
 * and colour, fill mode, orientation and CSS classes. FlowId overrides the base property only to
 * attach its own editor and validation attributes. Every other setter stores its value and raises
 * OnPropertyChanged without an equality check.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components.Page;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties.Attributes;
using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page.Tiles
{
    /// <summary>
    /// FlowId comes from AbstractMetroTileSilverPart. The remaining fields start at default values:
    /// isHorizontal explicitly false, the sizes 0, and the colour and CSS classes null.
    /// </summary>
    public class TilesPart : AbstractMetroTileSilverPart
    {
        private string tilecssClass;
        private bool isHorizontal = false;
        private int _tileHeight;
        private int _sepratorWidth;
        private DesignerColor _sepratorColor;
        private int tileWidth;
        private string cssClass;
        private TilesFillMode _fillMode;

        /// <summary>
        /// The picker only offers Flow elements with the TilesReturnFlowBehavior type named in the
        /// attribute, and RequiredProperty attaches the "Please select the flow" message. Get and
        /// set pass straight through to the base, so storage and notification are whatever the base
        /// does.
        /// </summary>
        [WritableValue]
        [ElementRegistrationPickerEditor(new ElementType[] {ElementType.Flow},
            BehaviorTypeName = "TorveNor.Design.Flow.CoreSteps.Metro.TilesReturnFlowBehavior")]
        [RequiredProperty("Please select the flow")]
        [PropertyClassification(0, "Flow", new string[] {"Common Properties"})]
        public override string FlowId
        {
            get { return base.FlowId; }
            set { base.FlowId = value; }
        }

        /// <summary>
        /// TileHeight and TileWidth are hidden by opposite values of IsHorizontal (true here, false
        /// for TileWidth), so the two settings are keyed to opposite orientations.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("IsHorizontal", true, true)]
        [PropertyClassification(3, "Tile Height", new String[] { "View"})]
        public int TileHeight
        {
            get { return _tileHeight; }
            set
            {
                _tileHeight = value;
                OnPropertyChanged("TileHeight");
            }
        }
        
        [WritableValue]
        [PropertyHiddenByValue("IsHorizontal", false, true)]
        [PropertyClassification(3, "Tile Width", new String[] { "View" })]
        public int TileWidth
        {
            get { return tileWidth; }
            set
            {
                tileWidth = value;
                OnPropertyChanged("TileWidth");
            }
        }

        /// <summary>
        /// Widths and heights are plain ints with no range check here, so zero or negative values
        /// are stored as given.
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Seprator Width", new String[] { "View" })]
        public int SepratorWidth
        {
            get { return _sepratorWidth; }
            set
            {
                _sepratorWidth = value;
                OnPropertyChanged("SepratorWidth");
            }
        }
        [WritableValue]
        [PropertyClassification(5, "Seprator Color", new String[] { "View" })]
        public DesignerColor SepratorColor
        {
            get { return _sepratorColor; }
            set { _sepratorColor = value;
            OnPropertyChanged("SepratorColor");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Fill Mode", new String[] { "View" })]
        public TilesFillMode FillMode
        {
            get { return _fillMode; }
            set { _fillMode = value;
                OnPropertyChanged("FillMode");
            }
        }

        [WritableValue]
        [PropertyClassification(7, "Is Horizontal", new String[] { "View" })]
        public bool IsHorizontal
        {
            get { return isHorizontal; }
            set { isHorizontal = value;
                OnPropertyChanged("IsHorizontal");
                }
        }

     

        /// <summary>
        /// The two CSS settings use orders 0 and 1 in View, ahead of the sizes at 3 and 4; FlowId's
        /// order 0 is in Common Properties and does not clash.
        /// </summary>
        [WritableValue, PropertyClassification(0, "Css Class", new String[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue, PropertyClassification(1, "Tile Css Class", new String[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string TileCssClass
        {
            get { return tilecssClass; }
            set
            {
                tilecssClass = value;
                OnPropertyChanged("TileCssClass");
            }
        }


    }
}
