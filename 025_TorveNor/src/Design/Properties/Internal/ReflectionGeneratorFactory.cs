/*
 * Builds a property-grid category tree from a ReflectionContextProvider's target object.
 * GenerateRootCategory and GenerateRootCategoryShowSingleProperty walk the target's data members
 * and turn each one that has an editor into a ReflectionPropertyGenerator. Each generator is
 * placed in a category whose path comes from GetAccessorKey. Along the way they fill two lookup
 * tables: accessor keys by member name, and the keys of conditionally hidden properties grouped by
 * the member names they depend on. Attributes on the target then adjust sort order, dialog and
 * collapse settings of categories that already exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
	/// <summary>
	/// Static helper class for generating a root generator based on a ReflectionContextProvider.
	/// </summary>
	internal static class ReflectionGeneratorFactory
	{
		/// <summary>
		/// The two out dictionaries are always new and start empty; the caller gets them filled
		/// only for members that were actually added to the tree.
		/// </summary>
		internal static void GenerateRootCategory(GenericCategoryGenerator root, ReflectionContextProvider provider, out Dictionary<string, List<AccessorKey>> dependantAccessors, out Dictionary<string, AccessorKey> accessorsByName)
		{
			if (provider == null || provider.Target == null)
				throw new ArgumentNullException("provider");

			dependantAccessors = new Dictionary<string, List<AccessorKey>>();
			accessorsByName = new Dictionary<string, AccessorKey>();

			// An enum target has no settable data members, so its last reflected member is wrapped
			// and renamed "Value" to expose the enum value itself as one property.
			if (provider.Target.GetType().IsEnum)
			{
        var members = provider.Target.GetType().GetMembers();
        TorveNor.Utilities.Data.DataMemberAccessor dma = new TorveNor.Utilities.Data.DataMemberAccessor(members.LastOrDefault(), true);
				dma.Name = "Value";
				var key = GetAccessorKey(dma);
				var member = new ReflectionPropertyGenerator(provider, key, dma);
				// The category path is the key path without its last element, which is the member
				// name; for example ["[Settings]", "Value"] gives ["[Settings]"].
				var category = root.EnsureGenericCategory(key.Path.Take(key.Path.Length - 1).ToArray(), -1, null);
				category.AddGenerator(member);
				// Dictionary.Add throws on a duplicate name, so each member name must be unique.
				accessorsByName.Add(dma.Name, key);
			}
			else
			{
        foreach (TorveNor.Utilities.Data.DataMemberAccessor dma in TorveNor.Utilities.Data.DataUtilities.GetDataMemberAccessorsForClass(provider.Target.GetType(), true, true, true))
				{
					string[] dependsOn;
          AbstractPropertyHiddenAttribute[] attributes;
          // Members that are always hidden are still added, with a single PropertyHiddenAttribute
          // and no dependency list.
          if (IsPropertyHidden(dma, out attributes, out dependsOn))
					{
						attributes = new AbstractPropertyHiddenAttribute[] { new PropertyHiddenAttribute() };
						dependsOn = null;
					}

					AccessorKey key = GetAccessorKey(dma);
					var member = new ReflectionPropertyGenerator(provider, key, dma);
					// A member with no editor class name cannot be shown, so it is skipped before
					// it reaches the tree or accessorsByName.
					if (String.IsNullOrEmpty(member.EditorClassName))
						continue;

					var category = root.EnsureGenericCategory(key.Path.Take(key.Path.Length - 1).ToArray(), -1, null);
					category.AddGenerator(member);
					accessorsByName.Add(dma.Name, key);

					// This records reverse dependencies: if property B is conditionally hidden
					// depending on "A", dependantAccessors["A"] gets B's key.
					if (!ArrayUtilities.IsEmpty(dependsOn))
					{
						foreach (string depends in dependsOn)
						{
							if (!dependantAccessors.ContainsKey(depends))
								dependantAccessors[depends] = new List<AccessorKey>();
							dependantAccessors[depends].Add(key);
						}
					}
				}

				#region Process Category Classificatons

				foreach (var attribute in CategoryClassificationAttribute.GetAttributes(provider.Target))
				{
          // Navigate is called with false, and a null result means no such category was built, so
          // attributes for empty paths are ignored.
          CategoryGeneratorBase categoryBase = root.Navigate<CategoryGeneratorBase>(attribute.Path, false);
					if (categoryBase == null)
						continue;
					categoryBase.SortKey = attribute.SortKey;
				}
				#endregion Process Category Classificatons

				#region Process Category Popup Editor

				foreach (var attribute in AbstractCategoryInDialogAttribute.GetAttributes(provider.Target))
				{
          CategoryGeneratorBase categoryBase = root.Navigate<CategoryGeneratorBase>(attribute.Path, false);

					if (categoryBase == null)
						continue;
					
          // Both flags are evaluated against the current target, so they can differ per instance.
          categoryBase.IsPopupEditor = attribute.IsInDialog(provider.Target);

          categoryBase.IsInitiallyCollapsed = attribute.IsCollapsed(provider.Target);
				}
				#endregion Process Category Popup Editor
			}
		}

    /// <summary>
    /// Same as GenerateRootCategory, except that every member other than propertyName is added with
    /// IsVisible set to false; the enum path ignores propertyName.
    /// </summary>
    internal static void GenerateRootCategoryShowSingleProperty(GenericCategoryGenerator root, ReflectionContextProvider provider, string propertyName, out Dictionary<string, List<AccessorKey>> dependantAccessors, out Dictionary<string, AccessorKey> accessorsByName)
    {
      if (provider == null || provider.Target == null)
        throw new ArgumentNullException("provider");

      dependantAccessors = new Dictionary<string, List<AccessorKey>>();
      accessorsByName = new Dictionary<string, AccessorKey>();

      if (provider.Target.GetType().IsEnum)
      {
        var members = provider.Target.GetType().GetMembers();
        TorveNor.Utilities.Data.DataMemberAccessor dma = new TorveNor.Utilities.Data.DataMemberAccessor(members.LastOrDefault(), true);
        dma.Name = "Value";
        var key = GetAccessorKey(dma);
        var member = new ReflectionPropertyGenerator(provider, key, dma);
        var category = root.EnsureGenericCategory(key.Path.Take(key.Path.Length - 1).ToArray(), -1, null);
        category.AddGenerator(member);
        accessorsByName.Add(dma.Name, key);
      }
      else
      {
        foreach (TorveNor.Utilities.Data.DataMemberAccessor dma in TorveNor.Utilities.Data.DataUtilities.GetDataMemberAccessorsForClass(provider.Target.GetType(), true, true, true))
        {
          string[] dependsOn;
          AbstractPropertyHiddenAttribute[] attributes;
          if (IsPropertyHidden(dma, out attributes, out dependsOn))
          {
            attributes = new AbstractPropertyHiddenAttribute[] { new PropertyHiddenAttribute() };
            dependsOn = null;
          }

          AccessorKey key = GetAccessorKey(dma);
          var member = new ReflectionPropertyGenerator(provider, key, dma);
          if (String.IsNullOrEmpty(member.EditorClassName))
            continue;

          var category = root.EnsureGenericCategory(key.Path.Take(key.Path.Length - 1).ToArray(), -1, null);
          // Hidden members stay in the tree so that accessorsByName and dependantAccessors still
          // cover every editable member; the name match is case-sensitive.
          if (dma.Name != propertyName) 
          {
            member.IsVisible = false;
          }
          category.AddGenerator(member);
          accessorsByName.Add(dma.Name, key);

          if (!ArrayUtilities.IsEmpty(dependsOn))
          {
            foreach (string depends in dependsOn)
            {
              if (!dependantAccessors.ContainsKey(depends))
                dependantAccessors[depends] = new List<AccessorKey>();
              dependantAccessors[depends].Add(key);
            }
          }
        }

        #region Process Category Classificatons

        foreach (var attribute in CategoryClassificationAttribute.GetAttributes(provider.Target))
        {
          CategoryGeneratorBase categoryBase = root.Navigate<CategoryGeneratorBase>(attribute.Path, false);
          if (categoryBase == null)
            continue;
          categoryBase.SortKey = attribute.SortKey;
        }
        #endregion Process Category Classificatons

        #region Process Category Popup Editor

        foreach (var attribute in AbstractCategoryInDialogAttribute.GetAttributes(provider.Target))
        {
          CategoryGeneratorBase categoryBase = root.Navigate<CategoryGeneratorBase>(attribute.Path, false);

          if (categoryBase == null)
            continue;

          categoryBase.IsPopupEditor = attribute.IsInDialog(provider.Target);

          categoryBase.IsInitiallyCollapsed = attribute.IsCollapsed(provider.Target);
        }
        #endregion Process Category Popup Editor
      }
    }

		/// <summary>
		/// Returns true only when a PropertyHiddenAttribute is found, and it returns at once with
		/// empty outputs. In every other case it returns false and reports the hidden attributes it
		/// collected and the dependency names.
		/// </summary>
		private static bool IsPropertyHidden(TorveNor.Utilities.Data.DataMemberAccessor dma, out AbstractPropertyHiddenAttribute[] hiddenAttributes, out string[] dependsOn)
		{
      List<AbstractPropertyHiddenAttribute> hiddenAttributesList = new List<AbstractPropertyHiddenAttribute>();
			List<string> dependsOnList = new List<string>();
			bool isUnconditionallyHidden = false;
      object[] attribs = dma.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true);
			if (!ArrayUtilities.IsEmpty(attribs))
			{
				foreach (var attrib in attribs)
				{
					if (attrib is PropertyHiddenAttribute)
					{
            hiddenAttributes = new AbstractPropertyHiddenAttribute[0];
						dependsOn = new String[0];
						return true;
					}
					// Dependency names are gathered without duplicates, but only until a
					// non-conditional attribute is seen.
					if (attrib is ConditionalPropertyHiddenAttribute && !isUnconditionallyHidden)
					{
						
						foreach (string name in ((ConditionalPropertyHiddenAttribute)attrib).DependsOn)
						{
							if (!dependsOnList.Contains(name))
								dependsOnList.Add(name);
						}
					}
					else
						isUnconditionallyHidden = true;

          AbstractPropertyHiddenAttribute hiddenAttribute = attrib as AbstractPropertyHiddenAttribute;
					if (hiddenAttribute == null)
						continue;

          hiddenAttributesList.Add(hiddenAttribute);
				}
			}

			// An unconditionally hidden member reports no dependencies, since no other value can
			// make it visible.
			dependsOn = isUnconditionallyHidden ? new String[0] : dependsOnList.ToArray();
      hiddenAttributes = hiddenAttributesList.ToArray();
			return false;
		}

		#region Method GetAccessorKey

		/// <summary>
		/// Builds the category path plus member name that identifies a member in the tree.
		/// </summary>
		internal static AccessorKey GetAccessorKey(TorveNor.Utilities.Data.DataMemberAccessor member)
		{
			if (member == null)
				throw new ArgumentNullException("member");

			// A null attribute array is treated as empty, so members without a
			// PropertyClassificationAttribute fall back to the default path.
			var attribute = (member.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0])
        .OfType<PropertyClassificationAttribute>().FirstOrDefault();
			if (attribute == null)
				return new AccessorKey(new[] { "[Settings]", member.Name });

			// A null or empty Node also falls back to "[Settings]"; otherwise the member name is
			// added after the Node path, for example Node ["General", "Advanced"] and name
			// "Timeout" give ["General", "Advanced", "Timeout"].
			return new AccessorKey(
				(attribute.Node == null || attribute.Node.Length == 0 ? new[] { "[Settings]" } : attribute.Node)
				.Concat<String>(new[] { member.Name })
				.ToArray()
				);
		}

		#endregion
	}
}
