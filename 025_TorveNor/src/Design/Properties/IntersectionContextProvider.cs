namespace TorveNor.Design.Properties
{
    #region

    using System.Collections.Generic;
    using System.Linq;

    using TorveNor.Design.Properties.Internal;

    #endregion

    /// <summary>
    /// Intersetion Context Provider (used for mutli selection)
    /// </summary>
    public sealed class IntersectionContextProvider : GeneratorBasedContextProvider
    {
        /// <summary>
        /// Gets the allowed editors.
        /// </summary>
        /// <value>
        /// The allowed editors.
        /// </value>
        internal static string[] AllowedEditors
        {
            // Returns a copy, so callers cannot change the shared list through the array they get
            // back.
            get
            {
                return allowedEditors.ToArray();
            }
        }
        
        /// <summary>
        /// Adds the allowed editor.
        /// </summary>
        /// <param name="mvcEditorClassName">Name of the MVC editor class.</param>
        public static void AddAllowedEditor(string mvcEditorClassName)
        {
            // Adding the same name twice does nothing, so the list holds each editor name at most
            // once.
            if (allowedEditors.Contains(mvcEditorClassName))
                return;

            allowedEditors.Add(mvcEditorClassName);
        }

        /// <summary>
        /// Is the editor allowed.
        /// </summary>
        /// <param name="mvcEditorClassName">Name of the MVC editor class.</param>
        /// <returns></returns>
        public static bool IsEditorAllowed(string mvcEditorClassName)
        {
            // Matching is exact and case-sensitive, because List.Contains uses the default string
            // equality.
            return allowedEditors.Contains(mvcEditorClassName);
        }

        /// <summary>
        /// Allowed editors
        /// </summary>
        static List<string> allowedEditors = new List<string>();

        /// <summary>
        /// root
        /// </summary>
        IntersectionRootCategoryGenerator root = null;
        /// <summary>
        /// initialized
        /// </summary>
        bool initialized = false;

        /// <summary>
        ///  constructor
        /// </summary>
        public IntersectionContextProvider(bool createInfoNode = false)
        {
            // The same generator is stored twice: as the base RootGenerator and as the typed
            // field, which is kept for Initialize and AddProvider.
            this.RootGenerator = this.root = new IntersectionRootCategoryGenerator(createInfoNode);
        }

        /// <summary>
        /// make sure the root generator knows to initialize.
        /// </summary>
        protected override void CheckRootGenerator()
        {
            // The base check runs first, then the one-time initialization of the intersection
            // root.
            base.CheckRootGenerator();
            if (!this.initialized)
            {
                // The flag is set before Initialize runs, so a failed Initialize is not retried
                // and AddProvider is refused from then on.
                this.initialized = true;
                try
                {
                    // The root is disconnected while Initialize builds its children and
                    // reconnected in the finally block, even when Initialize throws.
                    this.DisconnectRootGenerator();
                    this.root.Initialize();

                }
                finally
                {
                    this.ConnectRootGenerator();
                }
            }
        }

        /// <summary>
        /// Adds the provider.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        public IntersectionContextProvider AddProvider(string name, IContextProvider provider)
        {
            // Child providers must all be added before the first CheckRootGenerator call, because
            // the intersection is built only once.
            if (this.initialized)
                throw new System.InvalidOperationException("You cannot add a child provider after this provider was initialized.");

            this.root.AddProvider(name, provider);

            // Returns this provider so calls can be chained, as in p.AddProvider("a",
            // x).AddProvider("b", y).
            return this;
        }

    }
}
