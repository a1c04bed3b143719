/*
 * Carries an editor id, a path string and a type name. ShortTypeName is the part after the last
 * '.', so "A.B.Customer" gives "Customer". It throws when TypeName is null.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor;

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

        public string ShortTypeName
        {
            get
            {
                return TypeName.Split(System.Type.Delimiter, StringSplitOptions.None).Last();
            }
        }
    }
}
