using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Base of every registered data type (structures, value lists, native types). A type is kept
    /// in a folder and keyed by its full name, namespace plus name.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public abstract class AbstractDataType : AbstractFolderEntity, ISearchContentEntity
    {
        /// <summary>
        /// State of a type whose generated code failed to build.
        /// </summary>
        public const string INVALID = "INVALID";

        [WritableValue]
        [ORMPrimaryKeyField]
        private string dataTypeFullName;

        [WritableValue]
        [ORMField]
        private string dataTypeName;

        [WritableValue]
        [ORMField]
        private string dataTypeNameSpace;

        [ORMField(typeof(TextFieldConverter))]
        private string searchContents;

        /// <summary>
        /// The namespace of the types in the folder at folderPath: the names in the path, each made
        /// an identifier, joined by dots. An empty path gives "Undefined".
        /// </summary>
        public static string GetNamespaceForFolderPath(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
                return "Undefined";
            return string.Join(".", folderPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => StringUtils.StripInvalidCharactersFromLanguageName(part, null, "_")));
        }

        /// <summary>
        /// Places a new type in folder and takes the folder's namespace.
        /// </summary>
        public void SetupInitialNamespace(Folder folder)
        {
            EntityFolderID = folder.FolderID;
            DataTypeNameSpace = GetNamespaceForFolderPath(folder.FullPath);
        }

        [DataMember]
        [PropertyClassification(0, "Name", "Type")]
        [WritableValue]
        public virtual string DataTypeName
        {
            get { return dataTypeName; }
            set
            {
                dataTypeName = value;
                UpdateFullName();
            }
        }

        [DataMember]
        [PropertyClassification(1, "Namespace", "Type")]
        [WritableValue]
        public virtual string DataTypeNameSpace
        {
            get { return dataTypeNameSpace; }
            set
            {
                dataTypeNameSpace = value;
                UpdateFullName();
            }
        }

        /// <summary>
        /// Namespace and name joined by a dot; the name alone when there is no namespace.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string DataTypeFullName
        {
            get { return dataTypeFullName; }
            set { dataTypeFullName = value; }
        }

        private void UpdateFullName()
        {
            if (string.IsNullOrEmpty(dataTypeName))
                return;
            dataTypeFullName = string.IsNullOrEmpty(dataTypeNameSpace) ? dataTypeName : dataTypeNameSpace + "." + dataTypeName;
        }

        [PropertyHidden]
        public string SearchContents
        {
            get { return searchContents; }
            set { searchContents = value; }
        }

        /// <summary>
        /// Rebuilds the indexed text from the split name, its word prefixes down to four
        /// characters and the namespace, and stores it.
        /// </summary>
        public void UpdateSearchContents()
        {
            List<string> contentList = new List<string>();
            if (!string.IsNullOrEmpty(dataTypeName))
            {
                string split = dataTypeName.SplitCamelCaseString();
                contentList.Add(split);
                foreach (string word in split.Split(' '))
                {
                    string partial = word;
                    while (partial.Length > 4)
                    {
                        partial = partial.Substring(0, partial.Length - 1);
                        contentList.Add(partial);
                    }
                }
            }
            if (!string.IsNullOrEmpty(dataTypeNameSpace))
                contentList.Add(dataTypeNameSpace);
            searchContents = string.Join(" ", contentList);
            Store();
        }

        /// <summary>
        /// A type stored without a name of its own is listed in its folder under its type name.
        /// </summary>
        public override void BeforeSave()
        {
            // A full name belongs to one kind of data type: a type stored under the name that a
            // type of another kind holds is refused (native types, registered for loaded classes,
            // give way to the kinds that define them).
            if (!(this is NativeDataType) && !string.IsNullOrEmpty(dataTypeFullName))
            {
                DynamicORM orm = new DynamicORM();
                foreach (Type kind in TypeUtilities.FindAllPublicTypes(typeof(AbstractDataType)).Where(t => !t.IsAbstract && t != GetType() && t != typeof(NativeDataType)))
                {
                    object found = orm.Fetch(kind, dataTypeFullName, false);
                    if (found != null && found.GetType() != GetType())
                        throw new BusinessRuleException(string.Format("The data type with the name {0} exists already", dataTypeFullName));
                }
            }
            if (string.IsNullOrEmpty(EntityName))
                EntityName = dataTypeName;
            base.BeforeSave();
        }
    }
}
