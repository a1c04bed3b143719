/*
 * Holds one mapping of type TMapping for a piece of data in a property-editor tree, and keeps the
 * category's child generators matched to that mapping's type. The type is exposed as a string, and
 * setting it creates a new mapping through the subclass. The subclass also supplies the allowed
 * type names and adds the generators for each type. SetMapping removes the children tagged with
 * the old type, adds the ones for the new type and raises change notifications. Callers can check
 * or force the current type with TestCurrentMapping, and validation flags a missing or unsupported
 * type.
 */
namespace TorveNor.Design.Flow.Service.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;
    using TorveNor.Design.Flow.Service.Contexts.Common;
    using TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Internal;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.ServiceLayer;
    using TorveNor.Utilities;
    using System.Linq;

    internal abstract class MappingCategoryBase<TMapping> : TorveNor.Design.Flow.Service.CategoryGeneratorBase, ICategoryGeneratorWithConverter<TMapping>, IMappingGenerator where TMapping : class
    {
        private DataDescription data;
        private TMapping mapping;

        /// <summary>
        /// The property generator behind the mapping-type selector, added as a child in the
        /// constructor. Its value-changed event is raised when the type changes or the category was
        /// marked dirty.
        /// </summary>
        protected MappingTypePropertyGenerator<TMapping> propertyMapping;

        public MappingCategoryBase(ICategoryGenerator parent, DataDescription data, TMapping mapping, string label) : base(parent, label)
        {
            this.data = data;
            this.mapping = mapping;

            this.AddGenerator(propertyMapping = new MappingTypePropertyGenerator<TMapping>(this));
        }


        #region General

        internal DataDescription Data
        {
            get { return data; }
        }

        /// <summary>
        /// Set by SetDirty and cleared at the end of every SetMapping. It forces a property-change
        /// event on the next SetMapping even when the type name stays the same.
        /// </summary>
        private bool isDirty;
        internal void SetDirty()
        {
            this.isDirty = true;
        }

        public virtual string GetMappingValueString()
        {
            return this.MappingType;
        }

        #endregion

        #region Mapping type

        /// <summary>
        /// The string "Unknown" stands for no mapping. A null mapping reads as "Unknown", and
        /// assigning "Unknown" sets the mapping to null instead of calling CreateMapping.
        /// </summary>
        internal string MappingType
        {
            get
            {
                if (mapping != null)
                {
                    return GetMappingType(mapping);
                }
                else
                {
                    return "Unknown";
                }
            }
            set
            {
                // Assigning the current type does nothing, so the existing mapping and its child
                // generators are kept rather than replaced with fresh ones.
                if (this.MappingType == value)
                {
                    return;
                }

                SetMapping(value == "Unknown" ? default(TMapping) : CreateMapping(value));
                this.OnPropertyChanged("MappingType");
            }
        }

        internal TMapping GetMapping()
        {
            return mapping;
        }

        internal virtual TMapping GetFinalMapping()
        {
            return this.GetMapping();
        }

        /// <summary>
        /// Order matters here. The old type name is read before the field is replaced, so the
        /// children it owned can be found and removed before the new type's generators are added.
        /// </summary>
        internal void SetMapping(TMapping mapping)
        {
            string oldMapping = this.MappingType;

            this.mapping = mapping;

            // The matches are copied with ToArray first, so removing generators does not change
            // the sequence being enumerated.
            foreach (IMappingGenerator generator in this.Children.OfType<IMappingGenerator>().Where(p => p != null && p.OwnerMappingType == oldMapping).ToArray())
            {
                this.RemoveGenerator(generator);
            }

            this.AddMappingGenerator(this.MappingType);

            OnMappingTypeChanged(oldMapping);

            // For example, switching from "Unknown" to a concrete type always notifies, while
            // setting a mapping of the same type notifies only after SetDirty was called.
            if (this.MappingType != oldMapping || isDirty)
            {
                OnPropertyValueChanged(this.propertyMapping);
            }

            isDirty = false;
        }

        protected virtual void OnMappingTypeChanged(string oldMappingType)
        {
        }

        protected abstract void AddMappingGenerator(string mappingType);

        protected abstract string GetMappingType(TMapping mapping);

        protected abstract TMapping CreateMapping(string mappingType);

        #endregion

        internal abstract string[] GetMappingTypes();

        /// <summary>
        /// Passes crash as true, so a type mismatch without force throws.
        /// </summary>
        internal T TestCurrentMapping<T>(string expectedMappingType, bool force) where T : class
        {
            return TestCurrentMapping<T>(expectedMappingType, force, true);
        }

        /// <summary>
        /// With force, a wrong type is replaced by assigning MappingType, which builds a fresh
        /// mapping through CreateMapping. Without force, a mismatch throws when crash is true and
        /// returns null otherwise. Even when the type matches, a mapping that is not a T throws
        /// under crash; otherwise null is returned.
        /// </summary>
        internal T TestCurrentMapping<T>(string expectedMappingType, bool force, bool crash) where T : class
        {
            if (this.MappingType != expectedMappingType)
            {
                if (force)
                {
                    this.MappingType = expectedMappingType;
                }
                else
                {
                    if (crash)
                    {
                        throw new InvalidOperationException(string.Format("Invalid mapping type (expected: {0}, was: {1}).", expectedMappingType, this.MappingType));
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            T retval = this.mapping as T;

            if (retval == null)
            {
                if (crash)
                {
                    throw new InvalidOperationException("Could not convert current mapping to the desired type.");
                }
            }

            return retval;
        }

        /// <summary>
        /// Yields at most one fatal issue, pointing at the selector's path joined with backslashes.
        /// The issue is raised for an empty or "Unknown" type, or for a type that is not listed by
        /// GetMappingTypes.
        /// </summary>
        public virtual ValidationIssue[] ValidationIssues
        {
            get
            {
                List<ValidationIssue> list = new List<ValidationIssue>();

                if (string.IsNullOrEmpty(this.MappingType) || this.MappingType == "Unknown")
                {
                    list.Add(new ValidationIssue(this, "No mapping selected", string.Empty, BreakLevel.Fatal, string.Join("\\", propertyMapping.GetPath())));
                }
                else if (!this.GetMappingTypes().Contains(this.MappingType))
                {
                    list.Add(new ValidationIssue(this, "Invalid mapping type", string.Empty, BreakLevel.Fatal, string.Join("\\", propertyMapping.GetPath())));
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Raises a value change for each property child and an Update structure event for each
        /// category child owned by the current type. Children of other types are left alone, and a
        /// null Children counts as empty.
        /// </summary>
        internal void CurrentMappingPropertiesChanged()
        {
            // Notify a change the current mapping properties.

            var x = this.MappingType;

            foreach (IMappingGenerator generator in (this.Children ?? new IGenerator[0]).OfType<IMappingGenerator>().Where(mg => mg.OwnerMappingType == this.MappingType))
            {
                if (generator is IPropertyGenerator)
                {
                    this.OnPropertyValueChanged((IPropertyGenerator)generator);
                }
                else if (generator is ICategoryGenerator)
                {
                    this.OnStructureChanged(new CategoryGeneratorEventArgs(generator, ContextProviderEventType.Update));
                }
            }
        }

        /// <summary>
        /// The mapping type this generator belongs to when it is a child of another mapping
        /// category. The parent's SetMapping and CurrentMappingPropertiesChanged select children by
        /// this value.
        /// </summary>
        public string OwnerMappingType { get; internal set; }

        public abstract bool IsInRunConverterMode { get; }

        public abstract string RunFlowId { get; set; }

        public abstract TMapping[] RunFlowMappings { get; set; }

        public abstract TMapping ConverterMapping { get; }

        internal object Tag { get; set; }

        internal virtual void ExecuteMappingAction(string action)
        {
            // Do nothing
        }

        internal virtual void ExecuteAction(string action)
        {
            // Do nothing
        }

        /// <summary>
        /// Returns false if either side or its type is null, or if only one side is a list. When
        /// a's type is a QuameVex with a numeric native type, b only has to be a QuameVex with a
        /// numeric native type too, so two different numeric types compare as equal. Otherwise the
        /// types must be Equal.
        /// </summary>
        protected bool AreTypesEqual(DataDescription a, DataDescription b)
        {
            if (a == null || a.Type == null || b == null || b.Type == null || a.IsList != b.IsList)
            {
                return false;
            }
            else if (a.Type is QuameVex && ((QuameVex)a.Type).ToNativeType() != null && ((QuameVex)a.Type).ToNativeType().IsNumeric())
            {
                return b.Type is QuameVex && ((QuameVex)b.Type).ToNativeType().IsNumeric();
            }
            else
            {
                return a.Type.Equals(b.Type);
            }
        }
    }
}
