/*
 * Holds the settings for a titled tile that shows two string lists, left and right, with a bullet
 * style and list font settings. Each of the six properties is a plain getter and setter over a
 * private field. Each one is marked for data-contract serialization and for writing into
 * configuration storage, and carries a classification index from 0 through 5 in declaration order.
 */
using System.Runtime.Serialization;
using System;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.Flow;
using System.Web;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
    // Marking the class as Writeable allows it to be stored directly in the Configuration Storage as a its own instance.
    [DataContract]
    [Writable]
    public class TileDoubleList : AbstractTitledTile
    {
        /// <summary>
        /// Both lists stay null until set, because nothing in this class supplies empty arrays.
        /// </summary>
        private string[] leftList;
        private string[] rightList;
        private TileBulletStyle bulletStyle;
        private string listFontFamily;
        [PropertyClassification("Left List", 0)]
        [DataMember]
        [WritableValue]
        public string[] LeftList
        {
            get { return leftList; }
            set { leftList = value; }
        }
        [PropertyClassification("Right List", 1)]
        [DataMember]
        [WritableValue]
        public string[] RightList
        {
            get { return rightList; }
            set { rightList = value; }
        }
        [PropertyClassification("Bullet Style", 2)]
        [DataMember]
        [WritableValue]
        public TileBulletStyle BulletStyle
        {
            get { return bulletStyle; }
            set { bulletStyle = value; }
        }
        [PropertyClassification("List FontSize", 3)]
        [DataMember]
        [WritableValue]
        public int ListFontSize
        {
            get { return listFontSize; }
            set { listFontSize = value; }
        }
        [PropertyClassification("List FontColor", 4)]
        [DataMember]
        [WritableValue]
        public DesignerColor ListFontColor
        {
            get { return listFontColor; }
            set { listFontColor = value; }
        }
        [PropertyClassification("List FontFamily", 5)]
        [DataMember]
        [WritableValue]
        public string ListFontFamily
        {
            get { return listFontFamily; }
            set { listFontFamily = value; }
        }
        /// <summary>
        /// The default of 12 applies to every new instance. Field initializers run before any
        /// constructor body, even though these fields are declared after the properties.
        /// </summary>
        private int listFontSize = 12;
        /// <summary>
        /// Each instance builds its own DesignerColor, solid black by default, so changing the
        /// color object of one tile leaves other tiles unchanged.
        /// </summary>
        private DesignerColor listFontColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
    }
}
