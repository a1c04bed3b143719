/*
 * Joins several named sub-providers under one generator-based provider. A
 * CompositeRootCategoryGenerator becomes the root generator and holds the sub-providers. This
 * class passes add, lookup, removal, editor collection, cancel checks, reset and AutoReset through
 * to that root or to each sub-provider. The constructor sets up the root, so the other members can
 * reach it.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Properties{
    public class CompositeContextProvider : GeneratorBasedContextProvider
    {
        /// <summary>
        /// This is the same object as RootGenerator, kept with its own type so that Providers,
        /// AddProvider and RemoveProvider can be reached without a cast.
        /// </summary>
        CompositeRootCategoryGenerator root;

        public CompositeContextProvider(){
            this.RootGenerator = root = new CompositeRootCategoryGenerator();
        }

        protected IEnumerable<IContextProvider> Providers { get { return root.Providers; } }

        public CompositeContextProvider AddProvider(string name, IContextProvider provider){
            // AutoReset is copied after the add so that a new provider follows the value already
            // set on the composite; the AutoReset setter handles later changes. Returning this
            // lets calls be chained.
            root.AddProvider(this,name,provider);
            provider.AutoReset = this.AutoReset;
            return this;
        }

        public IContextProvider[] GetProviders()
        {
            return this.root.Providers;
        }

        public bool ProviderExists(string name)
        {
            // A name counts as an existing provider when a one-element path with that name leads
            // to a category generator under the root.
            return this.root.Navigate<ICategoryGenerator>(new string[] {name},false)!=null;
        }

        public IContextProvider GetProvider(string name)
        {
            return root.GetProvider(name);
        }

        public void RemoveProvider(string name)
        {
            // Removing a provider by name reports the edit result as Canceled.
            root.RemoveProvider(name, EditCompleteType.Canceled);
        }

        public override ObjectEditorInformation GetObjectEditors(){
            var objectEditors = new List<EditorInformation>();
            foreach (var subProvider in root.Providers) {
                var providerObjectEditors = subProvider.GetObjectEditors();
                // Sub-providers that return null, a null array or an empty array are skipped; the
                // others' editors are joined in provider order.
                if (providerObjectEditors != null && providerObjectEditors.Editors != null && providerObjectEditors.Editors.Length > 0)
                    objectEditors.AddRange(providerObjectEditors.Editors);
            }
            return new ObjectEditorInformation(objectEditors);
        }

        public override bool CanCancel(){
            // Until root is assigned, the base provider's rule decides.
            if (root == null) return base.CanCancel();
            foreach (var provider in root.Providers){
                // Cancel is allowed only when every sub-provider allows it. One refusal returns
                // false, and with no sub-providers the result is true.
                if (!provider.CanCancel()) return false;
            }
            return true;
        }

        public override void Reset()
        {
            base.Reset();

            if (GetProviders() != null)
                Array.ForEach(GetProviders(), a => a.Reset());
        }

        public override bool AutoReset
        {
            get { return base.AutoReset; }
            set
            {
                // The new value is stored on the composite first and then pushed to each current
                // sub-provider, so all of them match.
                base.AutoReset = value;
                if (GetProviders() != null)
                    Array.ForEach(GetProviders(), a => a.AutoReset = value);
            }
        }
    }
    }
