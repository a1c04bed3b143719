/*
 * Turns the public data members of a target object into property generators, filed in a tree of
 * categories under a root generator. Both entry points work the same way. GetAccessorKey gives
 * each member its category path. IsPropertyHidden reads the member's hiding attributes and
 * collects the names of the properties those attributes depend on. The two out dictionaries let
 * callers look members up by name and find the members to refresh when a property they depend on
 * changes. Category sort keys and dialog or collapse flags are applied only after every generator
 * is placed, so the categories those flags target already exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal static class ReflectionGeneratorFactory
    {
        /// <summary>
        /// Fills root with one generator per member that has an editor class. accessorsByName maps
        /// each member name to its key. dependantAccessors maps a property name to the keys of the
        /// members whose hiding depends on it. For example, if member B depends on "A", then
        /// dependantAccessors["A"] holds B's key.
        /// </summary>
        internal static void GenerateRootCategory(GenericCategoryGenerator root, ReflectionContextProvider provider, out Dictionary<String, List<AccessorKey>> dependantAccessors, out Dictionary<String, AccessorKey> accessorsByName)
        {
            // The check covers a null Target as well as a null provider, since everything below
            // reflects on Target's type.
            if (provider == null || provider.Target == null)
            {
                throw new ArgumentNullException("provider");
            }
            dependantAccessors = new Dictionary<String, List<AccessorKey>>();
            accessorsByName = new Dictionary<String, AccessorKey>();
            // An enum target has no members to walk, so it becomes a single property named
            // "Value". This branch returns early and skips the category attributes.
            if (provider.Target.GetType().IsEnum)
            {
                // Builds the accessor from the last member reported by GetMembers on the enum
                // type.
                DataMemberAccessor dma = new DataMemberAccessor(provider.Target.GetType().GetMembers().LastOrDefault(), true);
                dma.Name = "Value";
                AccessorKey accessorKey = GetAccessorKey(dma);
                ReflectionPropertyGenerator propertyGenerator = new ReflectionPropertyGenerator(provider, accessorKey, dma);
                // The generator's category path is the key path minus its last element, which is
                // the member name. A key of ["[Settings]","Value"] files it under "[Settings]".
                root.EnsureGenericCategory(accessorKey.Path.Take(accessorKey.Path.Length - 1).ToArray(), -1).AddGenerator(propertyGenerator);
                accessorsByName.Add(dma.Name, accessorKey);
                return;
            }
            // Hidden members still get a generator. In that case dynamicHiding is replaced by one
            // PropertyHiddenAttribute and dependsOn is cleared.
            foreach (DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(provider.Target.GetType(), true, true, true))
            {
                string[] dependsOn;
                AbstractPropertyHiddenAttribute[] dynamicHiding;
                if (IsPropertyHidden(dma, out dynamicHiding, out dependsOn))
                {
                    dynamicHiding = new PropertyHiddenAttribute[] { new PropertyHiddenAttribute() };
                    dependsOn = null;
                }
                AccessorKey accessorKey = GetAccessorKey(dma);
                ReflectionPropertyGenerator propertyGenerator = new ReflectionPropertyGenerator(provider, accessorKey, dma);
                // Members whose generator has no editor class name are dropped entirely. They are
                // not registered by name and do not take part in dependencies.
                if (!string.IsNullOrEmpty(propertyGenerator.EditorClassName))
                {
                    root.EnsureGenericCategory(accessorKey.Path.Take<string>(accessorKey.Path.Length - 1).ToArray<string>(), -1).AddGenerator(propertyGenerator);
                    // Dictionary.Add throws ArgumentException if two members report the same name.
                    accessorsByName.Add(dma.Name, accessorKey);
                    if (!ArrayUtilities.IsEmpty(dependsOn))
                    {
                        foreach (string dependsOnProperty in dependsOn)
                        {
                            if (!dependantAccessors.ContainsKey(dependsOnProperty))
                            {
                                dependantAccessors[dependsOnProperty] = new List<AccessorKey>();
                            }
                            dependantAccessors[dependsOnProperty].Add(accessorKey);
                        }
                    }
                }
            }

            // This loop must run after the member loop. Navigate is called with false, and an
            // attribute path that no generator created returns null and is skipped.
            foreach (CategoryClassificationAttribute attr in CategoryClassificationAttribute.GetAttributes(provider.Target))
            {
                CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(attr.Path, false);
                if (category != null)
                {
                    category.SortKey = attr.SortKey;
                }
            }

            // IsInDialog and IsCollapsed receive the target, so the flags can depend on the
            // object's current state.
            foreach (AbstractCategoryInDialogAttribute attr in AbstractCategoryInDialogAttribute.GetAttributes(provider.Target))
            {
                CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(attr.Path, false);
                if (category != null)
                {
                    category.IsPopupEditor = attr.IsInDialog(provider.Target);
                    category.IsInitiallyCollapsed = attr.IsCollapsed(provider.Target);
                }
            }

        }

        /// <summary>
        /// Works like GenerateRootCategory, but only the member named propertyName is left visible.
        /// Every other member is still added and registered, so lookups by name and dependency
        /// entries stay complete.
        /// </summary>
        internal static void GenerateRootCategoryShowSingleProperty(GenericCategoryGenerator root, ReflectionContextProvider provider,
            string propertyName, out Dictionary<String, List<AccessorKey>> dependantAccessors, out Dictionary<String, AccessorKey> accessorsByName)
        {
            if (provider == null || provider.Target == null)
            {
                throw new ArgumentNullException("provider");
            }
            dependantAccessors = new Dictionary<String, List<AccessorKey>>();
            accessorsByName = new Dictionary<String, AccessorKey>();
            // propertyName plays no part for enum targets: the single "Value" property is added as
            // it is.
            if (provider.Target.GetType().IsEnum)
            {
                DataMemberAccessor dma = new DataMemberAccessor(provider.Target.GetType().GetMembers().LastOrDefault(), true);
                dma.Name = "Value";
                AccessorKey accessorKey = GetAccessorKey(dma);
                ReflectionPropertyGenerator propertyGenerator = new ReflectionPropertyGenerator(provider, accessorKey, dma);
                root.EnsureGenericCategory(accessorKey.Path.Take(accessorKey.Path.Length - 1).ToArray(), -1).AddGenerator(propertyGenerator);
                accessorsByName.Add(dma.Name, accessorKey);
                return;
            }
            foreach (DataMemberAccessor dma in DataUtilities.GetDataMemberAccessorsForClass(provider.Target.GetType(), true, true, true))
            {
                string[] dependsOn;
                AbstractPropertyHiddenAttribute[] dynamicHiding;
                if (IsPropertyHidden(dma, out dynamicHiding, out dependsOn))
                {
                    dynamicHiding = new PropertyHiddenAttribute[] { new PropertyHiddenAttribute() };
                    dependsOn = null;
                }
                AccessorKey accessorKey = GetAccessorKey(dma);
                ReflectionPropertyGenerator propertyGenerator = new ReflectionPropertyGenerator(provider, accessorKey, dma);
                if (!string.IsNullOrEmpty(propertyGenerator.EditorClassName))
                {
                    GenericCategoryGenerator category = root.EnsureGenericCategory(
                        accessorKey.Path.Take<string>(accessorKey.Path.Length - 1).ToArray<string>(), -1);
                    // The comparison is ordinal and case-sensitive. If no member matches, every
                    // generator ends up invisible.
                    if (dma.Name != propertyName)
                    {
                        propertyGenerator.IsVisible = false;
                    }
                    category.AddGenerator(propertyGenerator);
                    accessorsByName.Add(dma.Name, accessorKey);
                    if (!ArrayUtilities.IsEmpty(dependsOn))
                    {
                        foreach (string dependsOnProperty in dependsOn)
                        {
                            if (!dependantAccessors.ContainsKey(dependsOnProperty))
                            {
                                dependantAccessors[dependsOnProperty] = new List<AccessorKey>();
                            }
                            dependantAccessors[dependsOnProperty].Add(accessorKey);
                        }
                    }
                }
            }

            foreach (CategoryClassificationAttribute attr in CategoryClassificationAttribute.GetAttributes(provider.Target))
            {
                CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(attr.Path, false);
                if (category != null)
                {
                    category.SortKey = attr.SortKey;
                }
            }

            foreach (AbstractCategoryInDialogAttribute attr in AbstractCategoryInDialogAttribute.GetAttributes(provider.Target))
            {
                CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(attr.Path, false);
                if (category != null)
                {
                    category.IsPopupEditor = attr.IsInDialog(provider.Target);
                    category.IsInitiallyCollapsed = attr.IsCollapsed(provider.Target);
                }
            }

        }

        /// <summary>
        /// Returns true as soon as a PropertyHiddenAttribute is found, with both out arrays empty,
        /// whatever attributes came before it. Otherwise it returns false. hiddenAttributes then
        /// holds every hiding attribute found, and dependsOn holds the de-duplicated names from the
        /// conditional attributes.
        /// </summary>
        private static bool IsPropertyHidden(DataMemberAccessor dma, out AbstractPropertyHiddenAttribute[] hiddenAttributes, out string[] dependsOn)
        {
            List<AbstractPropertyHiddenAttribute> hidingAttributes = new List<AbstractPropertyHiddenAttribute>();
            List<string> dependsOnAccessors = new List<string>();
            bool hasUnconditionalPropertyHiddenAttribute = false;
            // Searches inherited attributes too, so the results may include subclasses of
            // AbstractPropertyHiddenAttribute.
            object[] hidingAttrs = dma.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true);
            if (!ArrayUtilities.IsEmpty(hidingAttrs))
            {
                foreach (object attr in hidingAttrs)
                {
                    if (attr is PropertyHiddenAttribute)
                    {
                        hiddenAttributes = (new AbstractPropertyHiddenAttribute[0]);
                        dependsOn = new string[0];
                        return true;
                    }
                    else if (attr is ConditionalPropertyHiddenAttribute && !hasUnconditionalPropertyHiddenAttribute)
                    {
                        // Names are merged in order without duplicates. Conditions on ("A","B")
                        // and ("B","C") yield ["A","B","C"].
                        foreach (string dependsOnProp in ((ConditionalPropertyHiddenAttribute)attr).DependsOn)
                        {
                            if (!dependsOnAccessors.Contains(dependsOnProp))
                            {
                                dependsOnAccessors.Add(dependsOnProp);
                            }
                        }
                    }
                    else
                    {
                        // Any other hiding attribute counts as unconditional. Conditional
                        // attributes seen after it add no further names.
                        hasUnconditionalPropertyHiddenAttribute = true;
                    }


                    AbstractPropertyHiddenAttribute ha = attr as AbstractPropertyHiddenAttribute;
                    if (ha != null)
                    {
                        hidingAttributes.Add(ha);
                    }
                }
            }

            // An unconditional attribute empties dependsOn, even if names were collected before
            // it.
            dependsOn = hasUnconditionalPropertyHiddenAttribute ? new string[0] : dependsOnAccessors.ToArray();
            hiddenAttributes = hidingAttributes.ToArray();
            return false;
        }

        /// <summary>
        /// Builds the path for a member from its first PropertyClassificationAttribute. Without
        /// one, or with a null or empty Node, the path is ["[Settings]", name].
        /// </summary>
        internal static AccessorKey GetAccessorKey(DataMemberAccessor member)
        {
            if (member == null)
            {
                throw new ArgumentNullException("member");
            }
            // A null result from GetCustomAttributes is treated as no attributes.
            PropertyClassificationAttribute attr = ((member.GetCustomAttributes(typeof(PropertyClassificationAttribute), true)
                ?? new object[0]).OfType<PropertyClassificationAttribute>()).FirstOrDefault();
            if (attr == null)
            {
                return new AccessorKey(new string[] { "[Settings]", member.Name });
            }
            // Node supplies the category levels and the member name is appended. Node
            // ["Display","Colors"] with member "Background" gives
            // ["Display","Colors","Background"].
            return new AccessorKey(
               Enumerable.Concat(attr.Node == null || attr.Node.Length == 0 ? new string[] { "[Settings]" } : attr.Node, new string[] { member.Name }).ToArray());
        }

    }
}
