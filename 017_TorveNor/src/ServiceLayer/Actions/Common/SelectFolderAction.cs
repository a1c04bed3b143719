/*
 * Narrows the single-entity picker to folders. Every constructor leads to the six-argument one.
 * That constructor turns optional extension type names into folder type filters through
 * BuildEntityTypes, then replaces the handler properties that SelectEntityAction set with
 * folder-specific handlers. The shorter overloads pass default, which is null, for category,
 * extension types or root folder ID.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Utilities;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectFolderAction : SelectEntityAction
    {
        /// <summary>
        /// Field initializers run before the base constructor, so this handler already exists when
        /// the constructor body assigns it.
        /// </summary>
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.SelectFolderActionHandler");

        public SelectFolderAction(string name, string description, string category, string[] extensionTypes, string rootFolderId, InvokeServiceParamMethod<string> invokeServiceMethod)
            : base(name, description, category, BuildEntityTypes(extensionTypes), rootFolderId, invokeServiceMethod)
        {
            // These assignments run after the base constructor body and override the SelectEntity
            // handlers it set.
            WebFormActionHandler = webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SelectFolderActionHandler");
            MvcActionHandler = new MvcActionHandler("SelectFolderActionHandler", true);
        }

        /// <summary>
        /// When ArrayUtilities.IsEmpty is true it yields one Folder entry with no extension;
        /// otherwise it yields one Folder entry per extension, e.g. ["a","b"] gives two entries
        /// with ExtensionTypeName "a" and "b".
        /// </summary>
        private static EntityTypeInfo[] BuildEntityTypes(string[] extensionTypes)
        {
            if (ArrayUtilities.IsEmpty(extensionTypes))
            {
                return new[] { new EntityTypeInfo() { EntityTypeName = typeof(Folder).FullName } };
            }

            return extensionTypes.Select(ext => new EntityTypeInfo() { EntityTypeName = typeof(Folder).FullName, ExtensionTypeName = ext }).ToArray();
        }

        /// <summary>
        /// Passes null for both extension types and root folder, so only plain Folder entries are
        /// allowed.
        /// </summary>
        public SelectFolderAction(string name, string description, string category, InvokeServiceParamMethod<string> invokeServiceMethod)
            : this(name, description, category, default, default, invokeServiceMethod)
        {
        }

        public SelectFolderAction(string name, string description, InvokeServiceParamMethod<string> invokeServiceMethod)
            : this(name, description, default, default, default, invokeServiceMethod)
        {
        }

        public SelectFolderAction(string name, string description, string category, InvokeServiceParamMethod<string> invokeServiceMethod, string rootFolderID)
            : this(name, description, category, default, rootFolderID, invokeServiceMethod)
        {
        }

        public SelectFolderAction(string name, string description, InvokeServiceParamMethod<string> invokeServiceMethod, string rootFolderID)
            : this(name, description, default, default, rootFolderID, invokeServiceMethod)
        {
        }
    }
}
