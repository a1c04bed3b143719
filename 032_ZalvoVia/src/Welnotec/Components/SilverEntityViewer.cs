/*
 * A designer component that stores how to find one entity: either a fixed entity type name and ID,
 * or the data names from which to read them. The two data-name getters fall back to a default
 * built from DataName when no value is set. GetElementUsages reports the configured ID as an
 * element link with role "Entity". Each setter stores its value and then calls OnPropertyChanged
 * with the property's name.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI;
using TorveNor.Design;
using TorveNor.Design.Properties.Attributes;


namespace Welnotec.Components
{
    public class SilverEntityViewer : ContentBase<object>, IElementLinkProvider
    {
        
        /// <summary>
        /// Null or empty means "not set"; EntityTypeDataName then builds a default from DataName
        /// rather than returning this field.
        /// </summary>
        private string entityTypeDataName;
        /// <summary>
        /// Follows the same rule as entityTypeDataName, but EntityIdDataName appends " Id Data
        /// Name".
        /// </summary>
        private string entityIdDataName;
        private string entityID;
        private string entityTypeName;
        /// <summary>
        /// Both static flags start false. The PropertyHiddenByValue attributes on the four data
        /// properties are keyed on them.
        /// </summary>
        private bool staticEntityType = false;
        private bool staticEntityID = false;


        [WritableValue]
        [PropertyClassification(0, "Static Entity Type", "Data")]
        public bool StaticEntityType
        {
            get { return this.staticEntityType; }
            set { this.staticEntityType = value; this.OnPropertyChanged("StaticEntityType"); }
        }

        [WritableValue]
        [PropertyClassification(3, "Static Entity ID", "Data")]
        public bool StaticEntityID
        {
            get { return this.staticEntityID; }
            set { this.staticEntityID = value; this.OnPropertyChanged("StaticEntityID"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Entity Type Data Name", "Data")]
        [PropertyHiddenByValue("StaticEntityType", true)]
       
        public string EntityTypeDataName
        {
            // Example: DataName "Order" with no stored value returns "Order Type Data Name". Once
            // a non-empty string is set, that string is returned.
            get { if(string.IsNullOrEmpty(this.entityTypeDataName)) return this.DataName + " Type Data Name"; else return entityTypeDataName; }
            set { this.entityTypeDataName = value; this.OnPropertyChanged("EntityTypeDataName"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Entity ID Data Name", "Data")]
        [PropertyHiddenByValue("StaticEntityID", true)]
        public string EntityIdDataName
        {
            get { if (string.IsNullOrEmpty(this.entityIdDataName)) return this.DataName + " Id Data Name"; else return entityIdDataName; }
            set { this.entityIdDataName = value; this.OnPropertyChanged("EntityIdDataName"); }
        }

        [ClientOption]
        [WritableValue]
        [TypePickerEditor(TypePick.EntityType)]
        [PropertyHiddenByValue("StaticEntityType", true, false)]
        [PropertyClassification(1, "Entity Type Name", "Data")]
        
        public string EntityTypeName
        {
            get { return entityTypeName; }
            set { entityTypeName = value; this.OnPropertyChanged("EntityTypeName"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("StaticEntityID", true, false)]
        [PropertyClassification(4, "Entity ID", "Data")]
        public string EntityID
        {
            get { return entityID; }
            set { entityID = value; this.OnPropertyChanged("EntityID"); }
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // A blank or whitespace-only EntityID counts as absent, so "  " yields null. Callers
            // get null, not an empty array, when there is no link.
            if (!string.IsNullOrWhiteSpace(this.EntityID))
                return new ElementUsageData[]{
                    new ElementUsageData { ToEntityId = this.EntityID,Role="Entity" }
                };
            else
                return null;
        }
    }
}
