/*
 * Defines a tag restriction entity, stored through the ORM, that holds a type's display name and
 * its full type name. TypeList is built on first read by collecting the types that
 * TypeUtilities.FindAllPublicTypes returns for AbstractEntity and AbstractEntityExtensionData. It
 * fills a sorted map from display name to full name. Setting TypeName looks the name up in that
 * map to fill FullTypeName. So TypeList must be read before TypeName is set, or FullTypeName is
 * left unchanged.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Runtime.Serialization;


using TorveNor.Data.ORMapper;

using TorveNor.Design.Properties;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    [ValidationRules]
    [Exportable]
    [ORMEntity]
    [DataContract]
    public class TagRestrictions : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string tagRestrictionId;
	    [DataMember]
	    [PropertyHidden(false)]
        public string TagRestrictionId
        {
            get { return this.tagRestrictionId; }
            set { this.tagRestrictionId = value; }
        }

        [ORMField]
        private string typeName;

        /// <summary>
        /// Display name to full type name, kept sorted by key. Empty until ConstructTypesList runs.
        /// </summary>
        private SortedDictionary<string, string> typeNames = new SortedDictionary<string, string>();

	    [DataMember]
	    [RequiredProperty("Type Name cannot be empty")]
        [SelectStringEditor("TypeList", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Type Name", new string[] { "Tag Restriction Info" })]
        public string TypeName
        {
            get { return this.typeName; }
            set 
            { 
                this.typeName = value;
                SetTypeFullName(this.typeName);
            }
        }

        [ORMField]
        private string fullTypeName;

	    [DataMember]
	    [PropertyHidden]
        public string FullTypeName
        {
            get { return this.fullTypeName; }
            set { this.fullTypeName = value; }
        }

        private string[] typeList;
        [PropertyHidden]
        [ExcludeInDescription]
        public string[] TypeList
        {
            get
            {
                // A null or empty cached array triggers a build, so the first read pays the
                // reflection cost.
                if((typeList == null) || (typeList.Length == 0))
                    return (typeList = ConstructTypesList());
                else
                    return typeList;
            }
        }

        private string[] ConstructTypesList()
        {
            List<Type> rootTypes = new List<Type>(TypeUtilities.FindAllPublicTypes(typeof(AbstractEntity), true));
            // Dictionary Add throws on a key already present, so two types sharing a short name
            // stop the build.
            rootTypes.ForEach(t => typeNames.Add(t.Name, t.FullName));

            List<Type> extTypes = new List<Type>(TypeUtilities.FindAllPublicTypes(typeof(AbstractEntityExtensionData), true));
            extTypes.ForEach(t => 
            {
                if (ExtensionForTypeAttribute.Of(t) != null)
                {
                    Type stype = ExtensionForTypeAttribute.Of(t).EntityType;
                    // An extension type is keyed as "Name [EntityName]". For example, an extension
                    // Foo for entity Bar becomes "Foo [Bar]".
                    typeNames.Add(String.Format("{0} [{1}]", t.Name, stype.Name), t.FullName);
                }
                else
                {
                    typeNames.Add(t.Name, t.FullName);
                }
            });

            IEnumerable<String> names = this.typeNames.Keys;

            return names.ToArray<String>();
        }

        private void SetTypeFullName(String shortTypeName)
        {
            if (shortTypeName == null)
                return;

            // A name missing from the map leaves FullTypeName as it was.
            if (typeNames != null && typeNames.ContainsKey(shortTypeName))
                this.FullTypeName = typeNames[shortTypeName];
        }

        public override string ToString()
        {
            // An unset or empty name shows as "Undefined".
            return String.IsNullOrEmpty(typeName)? "Undefined" : typeName;
        }
    }
}
