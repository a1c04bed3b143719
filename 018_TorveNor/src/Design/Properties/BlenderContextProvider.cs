using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// A context provider that "mixes" existing context providers into one.
	/// </summary>
    public class BlenderContextProvider : GeneratorBasedContextProvider
    {
	    /// <summary>
	    /// This is the same object as RootGenerator, kept with its concrete type so providers can
	    /// be added and removed.
	    /// </summary>
	    private WrapperRootCategoryGenerator root;

	    /// <summary>
	    /// Null means category order is left untouched by ProcessNodes.
	    /// </summary>
	    private string[] orderList;

		/// <summary>
		/// Initializes a new instance of the <see cref="BlenderContextProvider"/> class.
		/// </summary>
	    public BlenderContextProvider()
	    {
			// The provider starts with no sources. Sources are added later through AddProvider.
			RootGenerator = root = new WrapperRootCategoryGenerator(this, new IContextProvider[] { });
		}

		/// <summary>
		/// Adds the specified provider.
		/// </summary>
		/// <param name="provider">The provider.</param>
	    public void AddProvider(IContextProvider provider)
	    {
		    root.AddProvider(provider);
	    }

		/// <summary>
		/// Removes the specified provider.
		/// </summary>
		/// <param name="provider">The provider.</param>
	    public void RemoveProvider(IContextProvider provider)
	    {
		    root.RemoveProvider(provider);
	    }

		/// <summary>
		/// Removes the specified provider.
		/// </summary>
		/// <param name="contextId">The context id of the provider.</param>
		public void RemoveProvider(string contextId)
		{
			root.RemoveProvider(contextId);
		}

        /// <summary>
        /// Editors from all blended providers are concatenated in provider order. Providers that
        /// return null or no editors add nothing.
        /// </summary>
        public override ObjectEditorInformation GetObjectEditors()
	    {
		    var result = new List<EditorInformation>();

		    foreach (var provider in root.Providers)
		    {
			    var ei = provider.GetObjectEditors(); 
				if (ei != null &&  ei.Editors != null && ei.Editors.Length > 0)
				{
		            result.AddRange(ei.Editors);
				}
		    }

		    return new ObjectEditorInformation(result);
	    }

        /// <summary>
        /// The blended dialog can be cancelled only if every source allows it. With no sources, it
        /// returns true.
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

		/// <summary>
		/// Removes every provider added so far, so the context can be built again.
		/// </summary>
		public void RemoveChildContexts()
		{
			foreach (var provider in GetProviders())
			{
				RemoveProvider(provider);
			}
		}

	    public IContextProvider[] GetProviders()
	    {
		    if (root == null)
		    {
			    return new IContextProvider[0];
		    }

			// Callers always get an array, never null.
			return root.Providers ?? new IContextProvider[0];
	    }

		public void SetOrderList(string[] order)
	    {
		    orderList = order;
	    }

	    /// <summary>
	    /// Categories named in the order list take their position in that list. Unnamed categories
	    /// are sorted by name and indexed from 1000, so they follow the listed ones while the list
	    /// has fewer than 1000 entries. For example, with the list {"B","A"}, categories A, B, Z
	    /// and C get indexes 1, 0, 1001 and 1000. The same node array is returned, with its Index
	    /// values changed in place.
	    /// </summary>
	    public override ContextNode[] ProcessNodes(ContextNode[] nodes)
	    {
		    if (orderList == null)
		    {
			    return nodes;
		    }

			var cdat = base.ProcessNodes(nodes).OfType<ContextCategoryNode>();

			var unknownList = new List<string>();
		    foreach (var cat in cdat)
		    {
				if (orderList.Contains(cat.Name))
				{
					cat.Index = Array.IndexOf(orderList, cat.Name);
					continue;
				}

				unknownList.Add(cat.Name);
		    }
			unknownList.Sort();

		    foreach (var cat in cdat)
		    {
				if (unknownList.Contains(cat.Name))
				{
					// The offset of 1000 keeps unlisted categories after the listed ones.
					cat.Index = unknownList.IndexOf(cat.Name) + 1000; // arbitrary
					continue;
				}
		    }

		    return nodes;
	    }
	}
}
