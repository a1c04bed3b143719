using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using System.ComponentModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// <para>Builds a <see cref="GenericCategoryGenerator"/> and all of its decendants for an object.</para>
    /// </summary>
    internal sealed class ReflectionRootCategoryGenerator : GenericCategoryGenerator
    {
        private ReflectionContextProvider provider;
        private Dictionary<string, List<AccessorKey>> dependantAccessors = null;
        private Dictionary<string, AccessorKey> accessorsByName = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionRootCategoryGenerator"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public ReflectionRootCategoryGenerator(ReflectionContextProvider provider)
            : base(string.Empty)
        {
            // The factory fills the tree and the two lookup maps, which map member names to
            // accessors and to the accessors that depend on them.
            ReflectionGeneratorFactory.GenerateRootCategory(this, provider, out dependantAccessors, out accessorsByName);

            // Update members
            this.provider = provider;
            // Change events are taken from the target only when it notifies on its own. Dispose
            // detaches this handler.
            if (this.provider.Target is System.ComponentModel.INotifyPropertyChanged)
                ((System.ComponentModel.INotifyPropertyChanged)provider.Target).PropertyChanged += new PropertyChangedEventHandler(OnTargetObjectPropertyChanged);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionRootCategoryGenerator"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="propertyName">Name of the property.</param>
        public ReflectionRootCategoryGenerator(ReflectionContextProvider provider, string propertyName)
            : base(string.Empty)
        {
            ReflectionGeneratorFactory.GenerateRootCategoryShowSingleProperty(this, provider, propertyName, out dependantAccessors, out accessorsByName);

            // Update members
            this.provider = provider;
            if (this.provider.Target is System.ComponentModel.INotifyPropertyChanged)
                ((System.ComponentModel.INotifyPropertyChanged)provider.Target).PropertyChanged += new PropertyChangedEventHandler(OnTargetObjectPropertyChanged);
        }

        /// <summary>
        /// Called when [target object property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnTargetObjectPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only names the factory mapped are handled. Events from other senders, or after
            // disposal when provider is null, are ignored.
            if (sender != null && this.provider != null && sender == this.provider.Target && this.accessorsByName != null && args.PropertyName != null && this.accessorsByName.ContainsKey(args.PropertyName))
            {
                AccessorKey accessor = this.accessorsByName[args.PropertyName];
                IPropertyGenerator prop = this.Navigate(accessor.Path, false) as IPropertyGenerator;
                if (prop != null) this.OnPropertyValueChanged(prop);
            }
        }

        /// <summary>
        /// Called when [property value changed].
        /// </summary>
        /// <param name="rawProperty">The raw property.</param>
        protected override void OnPropertyValueChanged(IPropertyGenerator rawProperty)
        {
            ReflectionPropertyGenerator prop = rawProperty as ReflectionPropertyGenerator;
            // Dependants are looked up by Label, which is always the member name, not
            // DisplayLabel. Each dependant node recomputes its visibility.
            if (prop != null && this.dependantAccessors != null && this.dependantAccessors.ContainsKey(prop.Label))
            {
                List<AccessorKey> keys = this.dependantAccessors[prop.Label];
                if (keys == null) keys = new List<AccessorKey>();

                foreach (AccessorKey key in keys)
                {
                    ReflectionPropertyGenerator other = this.Navigate(key.Path, false) as ReflectionPropertyGenerator;
                    if (other == null) continue;
                    other.DependantPropertyChanged();
                }
            }

            base.OnPropertyValueChanged(rawProperty);
        }

        /// <summary>
        /// Releases the property from the target object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (this.provider != null)
            {
                if (this.provider.Target is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)provider.Target).PropertyChanged -= new PropertyChangedEventHandler(OnTargetObjectPropertyChanged);

                this.provider = null;
            }

            base.Dispose(disposing);
        }
    }
}
