using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Services.Context.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// This context provider only shows subproperties, and no other property or object editors.
    /// </summary>
    public sealed class SubContextProvider : GeneratorBasedContextProvider
    {
        IContextProvider provider;
        string[] rootPath;
        public SubContextProvider(IContextProvider provider, string[] rootPath) {

            // Both arguments are required. An empty root path is rejected as well, because its
            // last segment is used as the root label.
            if (provider == null)
                throw new ArgumentNullException("provider");

            if (rootPath == null || rootPath.Length == 0)
                throw new ArgumentNullException("rootPath");

            // A single "Root" category wraps the sub-context generator, so only the subproperties
            // under rootPath are shown.
            GenericCategoryGenerator rootCategory = new GenericCategoryGenerator("Root");

            rootCategory.AddGenerator(new SubContextRootCategoryGenerator(provider,rootPath,rootPath.Last()));
            this.RootGenerator = rootCategory;
        }

        /// <summary>
        /// A bit of a hack for certain editors that depend on having their property change or editComplete be ignored
        /// </summary>
        public bool IgnoreEditComplete { get; set; }
    }
}
