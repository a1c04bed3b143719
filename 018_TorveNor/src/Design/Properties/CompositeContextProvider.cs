using System.Collections.Generic;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A context provider that contains multiple providers (each of which is rendered like a separate tab in the dialog).
	/// </summary>
    public class CompositeContextProvider : GeneratorBasedContextProvider
    {
	    private CompositeRootCategoryGenerator root;

		/// <summary>
		/// Gets the providers.
		/// </summary>
		/// <value>The providers.</value>
	    protected IEnumerable<IContextProvider> Providers
	    {
		    // This reads the live generator's list, so added and removed providers show up right
		    // away.
		    get { return root.Providers; }
	    }

		/// <summary>
		/// Initializes a new instance of the <see cref="CompositeContextProvider"/> class.
		/// </summary>
	    public CompositeContextProvider()
	    {
		    RootGenerator = root = new CompositeRootCategoryGenerator();
	    }

		/// <summary>
		/// Adds the provider.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="provider">The provider.</param>
		public CompositeContextProvider AddProvider(string name, IContextProvider provider)
		{
			// Returns this provider so calls can be chained.
			root.AddProvider(name, provider);
            return this;
		}

	    public IContextProvider[] GetProviders()
	    {
		    return root.Providers;
	    }

		/// <summary>
		/// Determines whether the specified provider exists.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns><c>true</c> if the provider exists; otherwise,<c>false</c>.</returns>
	    public bool ProviderExists(string name)
	    {
		    // A provider counts as present when a generator exists at the single-segment path of
		    // its name. The false argument is passed to Navigate as given.
		    return root.Navigate<ICategoryGenerator>(new string[] { name }, false) != null;
	    }

		/// <summary>
		/// Gets the provider.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The provider attached to the name.</returns>
	    public IContextProvider GetProvider(string name)
	    {
		    return root.GetProvider(name);
	    }

		/// <summary>
		/// Removes the provider.
		/// </summary>
		/// <param name="name">The name.</param>
	    public void RemoveProvider(string name)
	    {
		    // Removing a provider reports the edit as Canceled to it.
		    root.RemoveProvider(name, EditCompleteType.Canceled);
	    }

        /// <summary>
        /// Editors from all tabs are merged in provider order. Providers with null or empty editor
        /// lists are skipped.
        /// </summary>
        public override ObjectEditorInformation GetObjectEditors()
        {
			var result = new List<EditorInformation>();

			foreach (var provider in root.Providers)
			{
				ObjectEditorInformation ei = provider.GetObjectEditors();
				if (ei != null && ei.Editors != null && ei.Editors.Length > 0)
				{
					result.AddRange(ei.Editors);
				}
			}
	
			return new ObjectEditorInformation(result);
        }

        /// <summary>
        /// Cancel is offered only if every contained provider allows it. If no providers are
        /// present, it returns true.
        /// </summary>
        public override bool CanCancel()
        {
	        if (root == null) return base.CanCancel();

	        foreach (var p in root.Providers)
	        {
		        if (!p.CanCancel()) return false;
	        }

	        return true;
        }
    }
}
