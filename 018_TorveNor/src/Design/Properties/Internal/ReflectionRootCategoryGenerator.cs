/*
 * Builds a root property category for a reflection context provider and keeps its property
 * generators in step with the target object. ReflectionGeneratorFactory fills the category either
 * with all properties or with one named property, and it also fills two lookup tables. When the
 * target implements INotifyPropertyChanged, a change on the target finds the matching property
 * generator by name. Each value change then tells the properties that depend on it before base
 * handling runs, and Dispose detaches from the target.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class ReflectionRootCategoryGenerator : GenericCategoryGenerator
    {
        public ReflectionRootCategoryGenerator(ReflectionContextProvider provider)
            : base(string.Empty)
        {
            // The factory adds the child generators and fills both lookup tables through out
            // parameters before the provider field is set.
            ReflectionGeneratorFactory.GenerateRootCategory(this, provider, out this.dependantAccessors, out this.accessorsByName);
            this.provider = provider;
            if (this.provider.Target is INotifyPropertyChanged)
                ((INotifyPropertyChanged)provider.Target).PropertyChanged += new PropertyChangedEventHandler(OnTargetObjectPropertyChanged);
        }

        public ReflectionRootCategoryGenerator(ReflectionContextProvider provider, string propertyName)
            : base(string.Empty)
        {
            // Same setup as the other constructor, but the factory shows only the property named
            // by propertyName.
            ReflectionGeneratorFactory.GenerateRootCategoryShowSingleProperty(this, provider, propertyName, out this.dependantAccessors, out this.accessorsByName);
            this.provider = provider;
            if (this.provider.Target is INotifyPropertyChanged)
                ((INotifyPropertyChanged)provider.Target).PropertyChanged += new PropertyChangedEventHandler(OnTargetObjectPropertyChanged);
        }

        private void OnTargetObjectPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only events raised by the current target for a name known to accessorsByName are
            // handled; once Dispose clears provider, every event is ignored.
            if (sender != null && this.provider != null && object.ReferenceEquals(sender, this.provider.Target) && this.accessorsByName != null &&
                args.PropertyName != null && this.accessorsByName.ContainsKey(args.PropertyName))
            {
                AccessorKey key = this.accessorsByName[args.PropertyName];
                // If the stored path no longer resolves to a property generator, nothing is
                // refreshed.
                IPropertyGenerator property = this.Navigate(key.Path, false) as IPropertyGenerator;
                if (property != null)
                    this.OnPropertyValueChanged(property);
            }
        }

        protected override void OnPropertyValueChanged(IPropertyGenerator rawProperty)
        {
            ReflectionPropertyGenerator property = rawProperty as ReflectionPropertyGenerator;
            // Dependants are looked up by the changed property's Label, so labels must match the
            // keys the factory stored.
            if (property != null && this.dependantAccessors != null && this.dependantAccessors.ContainsKey(property.Label))
            {
                List<AccessorKey> accessors = this.dependantAccessors[property.Label];
                // A null dependant list is treated as empty.
                if (accessors == null)
                    accessors = new List<AccessorKey>();

                foreach (AccessorKey accessor in accessors)
                {
                    ReflectionPropertyGenerator relatedProperty = this.Navigate(accessor.Path, false) as ReflectionPropertyGenerator;
                    if (relatedProperty == null)
                        continue;

                    // Dependants that are missing or not reflection properties are skipped, and
                    // the remaining ones are still notified.
                    relatedProperty.DependantPropertyChanged();
                }
            }

            // The base handler runs after the dependants are refreshed, and also for properties
            // that have no dependants or are not reflection properties.
            base.OnPropertyValueChanged(rawProperty);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.provider != null)
            {
                if (this.provider.Target is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)provider.Target).PropertyChanged -= new PropertyChangedEventHandler(this.OnTargetObjectPropertyChanged);

                this.provider = null;
            }

            base.Dispose(disposing);
        }

        private ReflectionContextProvider provider;
        /// <summary>
        /// Maps a property label to the accessors of properties whose values depend on it.
        /// </summary>
        private Dictionary<string, List<AccessorKey>> dependantAccessors;
        /// <summary>
        /// Maps a target property name, as raised in PropertyChanged, to the accessor path of its
        /// generator.
        /// </summary>
        private Dictionary<string, AccessorKey> accessorsByName;
    }
}
