/*
 * Picker settings fixed to ElementRegistration entities: the constructor stores the element filter
 * criteria, and the overridden Types and FilterNames getters compute their values from them on
 * each read, while their setters ignore any assigned value.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    [DataContract]
    public class ElementRegistrationPickerSettings : EntityPickerSettings
    {
        private ElementType[] elementTypes;
        private string subElementType;
        private bool includeEmptySubElementType;
        private string behaviorTypeName;

        /// <summary>
        /// Optional arguments default to no sub element type, no empty sub element types and no
        /// behavior type name.
        /// </summary>
        public ElementRegistrationPickerSettings(ElementType[] elementTypes, string subElementType = null, bool includeEmptySubElementType = false, string behaviorTypeName = null)
        {
            this.elementTypes = elementTypes;
            this.subElementType = subElementType;
            this.includeEmptySubElementType = includeEmptySubElementType;
            this.behaviorTypeName = behaviorTypeName;
        }

        [DataMember]
        public override EntityTypeInfo[] Types
        {
            // Always reports exactly one type, the full name of ElementRegistration; the empty
            // setter discards any value assigned, including one assigned during deserialization.
            get { return new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeof(ElementRegistration).FullName } }; }
            set { }
        }

        [DataMember]
        public override string[] FilterNames
        {
            get
            {
                // The filter names are rebuilt from the four stored constructor arguments every
                // time the property is read.
                return EntitySearchFiltersRegistry.BuildElementRegistrationFilters(elementTypes, subElementType, includeEmptySubElementType, behaviorTypeName);
            }
            set { }
        }
    }
}
