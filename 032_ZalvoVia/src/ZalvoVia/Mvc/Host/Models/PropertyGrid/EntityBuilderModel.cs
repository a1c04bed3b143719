/*
 * Data-contract models for building and picking entities; the picker content model marks every
 * member except SessionID for serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    [DataContract]
    public class EntityBuilderModel
    {
        public EntityBuilderModel(string editorId, string pathString, string typeName)
        {
            EditorId = editorId;
            PathString = pathString;
            TypeName = typeName;
        }
        public string EditorId { get; private set; }
        public string PathString { get; set; }
        public string TypeName { get; set; }
        /// <summary>
        /// Takes the text after the last Type.Delimiter ('.'), so "A.B.Customer" gives "Customer",
        /// a name without a dot comes back whole, and a null TypeName throws.
        /// </summary>
        public string ShortTypeName => TypeName.Split(Type.Delimiter).Last();
    }

    [DataContract]
    public class EntityPickerContentModel
    {
        public EntityPickerContentModel()
        {
        }

        [DataMember]
        public string RootFolderId { get; set; }

        [DataMember]
        public TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] ElementTypes { get; set; }

        [DataMember]
        public TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo[] EntityTypeInfos { get; set; }
        [DataMember]
        public string EditingContextID { get; set; }
        public string SessionID { get; set; }
    }
}
