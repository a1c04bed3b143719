/*
 * Root category for a reflected object. ReflectionGeneratorFactory fills it with generators and
 * returns two maps: property name to accessor key, and property name to the accessors that depend
 * on that property. When the target raises PropertyChanged for a known property, the matching
 * generator is found by its path and passed to OnPropertyValueChanged. That method makes each
 * dependant ReflectionPropertyGenerator recompute its visibility before the base handling runs.
 * Dispose removes the subscription to the target.
 */
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class ReflectionRootCategoryGenerator : GenericCategoryGenerator
    {
        public ReflectionRootCategoryGenerator(ReflectionContextProvider provider)
            : base(String.Empty)
        {
            ReflectionGeneratorFactory.GenerateRootCategory(this, provider, out dependantAccessors, out accessorsByName);
            this.provider = provider;
            if (this.provider.Target is System.ComponentModel.INotifyPropertyChanged)
            {
                ((System.ComponentModel.INotifyPropertyChanged)provider.Target).PropertyChanged += this.OnTargetObjectPropertyChanged;
            }
        }

        /// <summary>
        /// Same as the first constructor, but the factory builds the category to show only the
        /// named property.
        /// </summary>
        public ReflectionRootCategoryGenerator(ReflectionContextProvider provider, string propertyName)
            : base(String.Empty)
        {
            ReflectionGeneratorFactory.GenerateRootCategoryShowSingleProperty(this, provider, propertyName, out dependantAccessors, out accessorsByName);
            this.provider = provider;
            if(this.provider.Target is System.ComponentModel.INotifyPropertyChanged)
            {
                ((System.ComponentModel.INotifyPropertyChanged)provider.Target).PropertyChanged += this.OnTargetObjectPropertyChanged;
            }
        }

        private ReflectionContextProvider provider;
        // keys are property names, values are the names of dependant properties
        // changes to the property name key will fire off performs of visibility of dependant properties
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<AccessorKey>> dependantAccessors;
        /// <summary>
        /// Maps a property name to its accessor key so that a name from PropertyChanged can be
        /// navigated to its generator.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, AccessorKey> accessorsByName;

        /// <summary>
        /// Ignores events from any object other than the provider's current target, events without
        /// a property name, and names with no known accessor.
        /// </summary>
        private void OnTargetObjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if(sender == null
                || this.provider == null
                || sender != this.provider.Target
                || this.accessorsByName == null
                || string.IsNullOrEmpty(args.PropertyName)
                || !this.accessorsByName.ContainsKey(args.PropertyName))
            {
                // can't use ProperyChanged event if it came from unknown sender, 
                // there are no accessors or accessorsByName is null, 
                // args does not contain a property name or there is no property with that name
                return;
            }

            AccessorKey accessor = this.accessorsByName[args.PropertyName];
            IPropertyGenerator property = this.Navigate(accessor.Path) as IPropertyGenerator;
            if (property != null)
                this.OnPropertyValueChanged(property);
        }

        /// <summary>
        /// Dependants are looked up by the property's Label, which is the raw member name, so
        /// properties with an overridden display name still match. Visibility is refreshed before
        /// the base class is notified.
        /// </summary>
        protected override void OnPropertyValueChanged(IPropertyGenerator rawProperty)
        {
            ReflectionPropertyGenerator property = rawProperty as ReflectionPropertyGenerator;
            if (property != null
                && this.dependantAccessors != null
                && this.dependantAccessors.ContainsKey(property.Label))
            {
                List<AccessorKey> list = this.dependantAccessors[property.Label];
                // A null entry in the map is treated as having no dependants.
                if (list == null)
                    list = new List<AccessorKey>();
                foreach (AccessorKey accessor in list)
                {
                    ReflectionPropertyGenerator dependant = this.Navigate(accessor.Path) as ReflectionPropertyGenerator;
                    if (dependant != null)
                        dependant.DependantPropertyChanged();
                }
            }
            base.OnPropertyValueChanged(rawProperty);
        }

        /// <summary>
        /// Unsubscribes from the target before dropping the provider, so that the target's event no
        /// longer references this category.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.provider != null)
            {
                if (this.provider.Target is System.ComponentModel.INotifyPropertyChanged)
                {
                    ((System.ComponentModel.INotifyPropertyChanged)this.provider.Target).PropertyChanged -= this.OnTargetObjectPropertyChanged;
                }
                this.provider = null;
            }
            base.Dispose(disposing);
        }
    }
}
