/*
 * Wraps another data description factory and passes most calls through to it, while adding members
 * of its own. For Read descriptions it appends the output data of extensions that DataRulesLoader
 * reports for the overridden type's native type. For every description type it also appends a
 * hidden, read-only member named "Extended_" plus the extended entity type's name, but only when
 * that native type carries an ExtensionForTypeAttribute. GetValue resolves that member to the
 * source's entity, and SetValue refuses to write it.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.ToolboxFilter
{
    internal class EntityExtensionFactory : DataDescriptionFactory
    {
        /// <summary>
        /// Set once by EnsureExtendedType from the attribute's EntityType. It stays null when the
        /// native type is missing or has no attribute, and then no Extended_ member is offered.
        /// </summary>
        private Type extendedType;
        private DecisionsType overridenType;
        private bool _isList;
        private DataDescriptionFactory original;

        /// <summary>
        /// Both overridenType and original must be non-null, and the extended type is resolved here
        /// once rather than on each call.
        /// </summary>
        public EntityExtensionFactory(DecisionsType overridenType, bool isList, DataDescriptionFactory original)
        {
            if (original == null)
            {
                throw new ArgumentNullException("original");
            }
            if (overridenType == null)
            {
                throw new ArgumentNullException("overridenType");
            }

            this.original = original;
            this.overridenType = overridenType;
            this._isList = isList;
            this.EnsureExtendedType();
        }

        /// <summary>
        /// Builds the whole description list only to test whether it is empty, so extension outputs
        /// and the Extended_ member both count.
        /// </summary>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            DataDescription[] descriptions = this.GetDescriptions(descriptionType);
            return descriptions != null && descriptions.Length != 0;
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // A null result from the wrapped factory becomes an empty list, so the extra members
            // can still be appended.
            var descriptions =
                (original.GetDescriptions(descriptionType) ?? new DataDescription[] { }).ToList();

            var dynamicProps = new List<string>();


            if (descriptionType == DataDescriptionType.Read)
            {
                var dynamicDescriptions =
                    DataRulesLoader.GetExtensionsForType(
                        DecisionsTypeExtensions.GetNativeType(this.overridenType), false);


                foreach (var extension in dynamicDescriptions)
                {
                    // Only extensions with exactly one outcome contribute; an extension with two
                    // outcomes adds nothing.
                    if (extension.OutcomeData != null && extension.OutcomeData.Length == 1)
                    {
                        descriptions.AddRange(extension.OutcomeData.FirstOrDefault().OutputData);
                        dynamicProps
                            .AddRange(extension.OutcomeData.FirstOrDefault().OutputData.Select(s => s.Name));
                    }
                }
            }


            // Its name must match the name tested in GetValue and SetValue, which both rebuild it
            // the same way.
            if (extendedType != null)
            {                                
                descriptions.Add(
                    new DataDescription(extendedType, "Extended_" + extendedType.Name)
                    {
                        IsHiddenForMapping = true,
                        IsReadOnly = true
                    });
            }
            
            return descriptions.ToArray();
        }

        private void EnsureExtendedType()
        {
            if (extendedType == null)
            {
                var nativeType = DecisionsTypeExtensions.GetNativeType(this.overridenType);
                if (nativeType != null)
                {
                    var extensionAttr = TorveNor.Data.ORMapper.ExtensionForTypeAttribute.Of(nativeType);
                    if (extensionAttr != null)
                    {
                        extendedType = extensionAttr.EntityType;
                    }
                }
            }
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
                        
            // Any other member goes to the wrapped factory; the Extended_ member yields the entity
            // only when the source is AbstractEntityExtensionData.
            if (member != "Extended_" + extendedType?.Name)
            {
                return original.GetValue(source, member, throwError);
            }
            else if(source is AbstractEntityExtensionData entityExtensionData)
            {
                return entityExtensionData.GetEntity();
            }
            return null;

        }

        internal override object SetValue(object target, string member, object value)
        {
            // The Extended_ member is read-only here, matching its description; every other write
            // is delegated.
            if (member == "Extended_" + extendedType?.Name)
            {
                throw new BusinessRuleException("you cannot set a value on a dynamic member: " + member);
            }

            return original.SetValue(target, member, value);
        }

        internal override object CreateInstance(params object[] args)
        {
            return original.CreateInstance(args);
        }

        internal override object GetDefaultValue()
        {
            return original.GetDefaultValue();
        }
    }
}
