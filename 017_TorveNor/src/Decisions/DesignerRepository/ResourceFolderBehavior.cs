/*
 * Folder behavior for resource folders. These folders cannot be root folders, cannot be renamed
 * and are hidden from the tree view. Resource deletes and documents stored in them use the
 * "Default.MemoryCache" cache configuration, and all other types defer to the base behavior.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository.Client.Service;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Decisions.DesignerRepository
{
    class ResourceFolderBehavior : DefaultFolderBehavior
    {
        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool CanChangeNameAndDescription()
        {
            return false;
        }

        public override bool? ShowInTreeView()
        {
            return false;            
        }

        /// <summary>
        /// Types are matched exactly, so subclasses of RepositoryResourceDelete or Document fall
        /// through to the base behavior.
        /// </summary>
        protected override string GetCacheConfigurationNameForType(Type t)
        {
            if (t == typeof(RepositoryResourceDelete))
                return "Default.MemoryCache";

            if (t == typeof(Document))
                return "Default.MemoryCache";

            return base.GetCacheConfigurationNameForType(t);
        }
    }
}
