using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A context provider that intersects two or more IContextProvider instances.
    /// </summary>
    public sealed class IntersectionContextProvider : GeneratorBasedContextProvider
    {
        #region static Allowed Editors

        /// <summary>
        /// List of all allowed editors.
        /// </summary>
        private static List<string> allowedEditors = new List<string>();

        /// <summary>
        /// Gets the array of allowed editors.
        /// </summary>
        internal static string[] AllowedEditors
        {
            // A copy is returned, so callers cannot change the shared list through this property.
            get { return allowedEditors.ToArray(); }
        }

        /// <summary>
        /// Adds a property editor class name to the list of allowed editors. Note that no check is made for the existence of
        /// such an editor.
        /// </summary>
        /// <param name="mvcEditorClassName"></param>
        public static void AddAllowedEditor(string mvcEditorClassName)
        {
            // The check and the add are separate steps on a static list with no lock, so
            // duplicates are kept out only when calls come one at a time.
            if(allowedEditors.Contains(mvcEditorClassName)) return;
            allowedEditors.Add(mvcEditorClassName);
        }

        /// <summary>
        /// Gets whether a given editor is allowed.
        /// </summary>
        /// <param name="mvcEditorClassName"></param>
        /// <returns></returns>
        public static bool IsEditorAllowed(string mvcEditorClassName)
        {
            return allowedEditors.Contains(mvcEditorClassName);
        }

        #endregion

        /// <summary>
        /// The root generator.
        /// </summary>
        /// <remarks>
        /// This is optional as the RootGenerator in the base class is set in the constructor.
        /// </remarks>
        private IntersectionRootCategoryGenerator root = null;

        /// <summary>
        /// Records whether we initialized the categories.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Creates the intersection context provider.
        /// </summary>
        public IntersectionContextProvider(bool createInfoNode = false)
        {
            // The field and the base property are given the same instance, which keeps the typed
            // reference used for Initialize and AddProvider.
            RootGenerator = root = new IntersectionRootCategoryGenerator(createInfoNode);
        }

        /// <summary>
        /// Checks the root generator.
        /// </summary>
        protected override void CheckRootGenerator()
        {
            base.CheckRootGenerator();

            // Initialize the generator if necessary.
            if(!initialized)
            {
                // The flag is set before Initialize runs, so a failed initialization is never
                // retried, and later AddProvider calls are rejected.
                initialized = true;
                try
                {
                    // Events are detached while the providers are merged, so building the tree
                    // raises no NodeChanged events. The finally block reattaches them even if
                    // Initialize throws.
                    DisconnectRootGenerator();
                    root.Initialize();
                }
                finally
                {
                    // Reconnect events.
                    ConnectRootGenerator();
                }
            }
        }

        /// <summary>
        /// Adds a named provider.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"> if the generator was already initialized.</exception>
        public IntersectionContextProvider AddProvider(string name, IContextProvider provider)
        {
            // No more providers should be added after the root generator is initialized.
            if(initialized) throw new InvalidOperationException("You cannot add a child provider after this provider was initialized.");
            // ReSharper disable once PossibleNullReferenceException
            root.AddProvider(name, provider);
            return this;
        }
    }
}
