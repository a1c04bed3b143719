/*
 * Extends the tile part with a CSS class chosen from CssClassList and with an option to update
 * from a selection bus. The bus name field is shown or hidden according to that option. All three
 * setters notify on every assignment, with no equality check.
 */
using System.Web;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design;

namespace Welnotec.Components.Page.Tiles
{
    public class TilePart : AbstractMetroTileSilverPart
    {
        private string cssClass;
        [WritableValue]
        [SelectStringEditor("CssClassList")]
        [PropertyClassification(-5, "Css Class", "View")]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// False by default; SelectionBusName's visibility in the editor follows this flag through
        /// PropertyHiddenByValue.
        /// </summary>
        private bool updateDatafromSelectionBus;
        [WritableValue]
        [PropertyClassification(5, "Update on selection bus change", "Behavior")]
        public bool UpdateDatafromSelectionBus
        {
            get { return updateDatafromSelectionBus; }
            set
            {
                updateDatafromSelectionBus = value;
                OnPropertyChanged("UpdateDatafromSelectionBus");
            }
        }

        private string selectionBusName;
        [WritableValue]
        [PropertyClassification(6, "Selection Bus Name", "Behavior")]
        [PropertyHiddenByValue("UpdateDatafromSelectionBus", true)]
        public string SelectionBusName
        {
            get
            {
                return this.selectionBusName;
            }
            set
            {
                this.selectionBusName = value;
                this.OnPropertyChanged("SelectionBusName");
            }
        }

    }

}
