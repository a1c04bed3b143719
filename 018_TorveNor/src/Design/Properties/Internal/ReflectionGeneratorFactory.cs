using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
namespace TorveNor.Design.Properties.Internal
{
	/// <summary>
	/// Builds category trees of property generators from an object's fields and properties by
	/// reflection.
	/// </summary>
	internal static class ReflectionGeneratorFactory
	{
		/// <summary>
		/// Method iterates the children of <paramref name="provider"/> and creates a property generator for each. The property parents are based on the identifier of each property mapping. If one of the sub generators does not exist then a category generator is created. Property generators are added to the end of the collection of generators on a category generator.
		/// </summary>
		/// <param name="root">Generator to generate properties for.</param>
		/// <param name="provider">Class that provides objects to generate properties for.</param>
		/// <param name="dependantAccessors">When the method returns, contains a collection of generators keyed by accessor names that other accessors depend on. In other words, the keys are the source properties and the list is a collection of properties that have dependencies on the key property.</param>
		/// <param name="accessorsByName">When the method returns, contains a collection of accessors that were used to generate the properties in the root category.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="provider"/> cannot be null.
		/// <br/> - or - <br/>
		/// <paramref name="provider"/>.Target cannot be null.
		/// </exception>
		/// <remarks>
		/// During the generation of properties, attributes that affect the display of a property are checked and property source information is stored.
		/// 
		/// Attributes used:
		/// <br/><br/>
		/// <list type="table">
		/// <listheader>
		/// <description>attribute</description>
		/// <description>on</description>
		/// <description>for</description>
		/// </listheader>
		/// <item>
		/// <description>PropertyHidden</description>
		/// <description>class field or property</description>
		/// <description>root generator</description>
		/// </item>
		/// </list>
		/// </remarks>
		internal static void GenerateRootCategory(GenericCategoryGenerator root, ReflectionContextProvider provider, out Dictionary<string, List<AccessorKey>> dependantAccessors, out Dictionary<string, AccessorKey> accessorsByName)
		{
			if (provider == null || provider.Target == null)
				throw new ArgumentNullException("provider");
				
			dependantAccessors = new Dictionary<string, List<AccessorKey>>();
			accessorsByName = new Dictionary<string, AccessorKey>();
			
			// An enum value has no editable members of its own, so one property named "Value" is
			// built from the last member that reflection returns for the type.
			if (provider.Target.GetType().IsEnum)
			{
				MemberInfo[] members = provider.Target.GetType().GetMembers();
				MemberInfo fieldInfo = members.LastOrDefault();

				DataMemberAccessor dataMemberAccessor = new DataMemberAccessor(fieldInfo, true);
				
				dataMemberAccessor.Name = "Value";
				var accessorKey = GetAccessorKey(dataMemberAccessor);
				var pgEnum = new ReflectionPropertyGenerator(provider, accessorKey, dataMemberAccessor);
				// The category path is the accessor path without its last part, the member name;
				// e.g. ["[Settings]", "Value"] gives the category ["[Settings]"].
				GenericCategoryGenerator genericCategoryGenerator = root.EnsureGenericCategory(accessorKey.Path.Take(accessorKey.Path.Length - 1).ToArray(), -1, null);
				genericCategoryGenerator.AddGenerator(pgEnum);
				accessorsByName.Add(dataMemberAccessor.Name, accessorKey);
				
				return;
			}
			
			foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(provider.Target.GetType(), true, true, true))
			{
				string[] dependsOn;
				AbstractPropertyHiddenAttribute[] hiddenAttributes;
				
				// A member with an unconditional hidden attribute is still added, but with one
				// PropertyHiddenAttribute and no dependencies, so it never gets re-evaluated when
				// other members change.
				if (IsPropertyHidden(accessor, out hiddenAttributes, out dependsOn))
				{
					hiddenAttributes = new PropertyHiddenAttribute[]
					{
						new PropertyHiddenAttribute()
					};
					dependsOn = null;
				}
				AccessorKey accessorKey = GetAccessorKey(accessor);
				
				var propertyGenerator = new ReflectionPropertyGenerator(provider, accessorKey, accessor);

				// Members with no editor registered get no generator and are left out of
				// accessorsByName.
				if (string.IsNullOrEmpty(propertyGenerator.EditorClassName))
				{
					continue;
				}
				GenericCategoryGenerator genericCategoryGenerator = root.EnsureGenericCategory(accessorKey.Path.Take(accessorKey.Path.Length - 1).ToArray(), -1, null);
				genericCategoryGenerator.AddGenerator(propertyGenerator);

				// Add throws if two members share a name, so member names must be unique in a
				// class.
				accessorsByName.Add(accessor.Name, accessorKey);

				if (ArrayUtilities.IsEmpty(dependsOn))
				{
					continue;
				}
				string[] dependencies = dependsOn;
				// Builds the reverse map: for each member named in dependsOn, the list of
				// properties whose visibility rests on it.
				for (int i = 0; i < dependencies.Length; i++)
				{
					string name = dependencies[i];
					if (!dependantAccessors.ContainsKey(name))
					{
						dependantAccessors[name] = new List<AccessorKey>();
					}
					dependantAccessors[name].Add(accessorKey);
				}
			}
			IEnumerable<CategoryClassificationAttribute> attributes = CategoryClassificationAttribute.GetAttributes(provider.Target);
			foreach (CategoryClassificationAttribute classification in attributes)
			{
				// Category settings are applied after all properties are added, because categories
				// exist only once a property has created them; attributes naming a missing
				// category are skipped.
				CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(classification.Path, false);
				if (category == null)
				{
					continue;
				}
				
				category.SortKey = classification.SortKey;
			}
			foreach (AbstractCategoryInDialogAttribute dialogAttribute in AbstractCategoryInDialogAttribute.GetAttributes(provider.Target))
			{
				CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(dialogAttribute.Path, false);
				if (category == null)
				{
					continue;
				}
				category.IsPopupEditor = dialogAttribute.IsInDialog(provider.Target);
				category.IsInitiallyCollapsed = dialogAttribute.IsCollapsed(provider.Target);
			}
		}
		// this is to be a temp solution to editors that want to show a single property dialog
		internal static void GenerateRootCategoryShowSingleProperty(GenericCategoryGenerator root, ReflectionContextProvider provider, string propertyName, out Dictionary<string, List<AccessorKey>> dependantAccessors, out Dictionary<string, AccessorKey> accessorsByName)
		{
			if (provider == null || provider.Target == null)
				throw new ArgumentNullException("provider");

			dependantAccessors = new Dictionary<string, List<AccessorKey>>();
			accessorsByName = new Dictionary<string, AccessorKey>();

			if (provider.Target.GetType().IsEnum)
			{
				MemberInfo[] members = provider.Target.GetType().GetMembers();
				MemberInfo fieldInfo = members.LastOrDefault();

				DataMemberAccessor dataMemberAccessor = new DataMemberAccessor(fieldInfo, true);

				dataMemberAccessor.Name = "Value";
				var accessorKey = GetAccessorKey(dataMemberAccessor);
				var pgEnum = new ReflectionPropertyGenerator(provider, accessorKey, dataMemberAccessor);
				GenericCategoryGenerator genericCategoryGenerator = root.EnsureGenericCategory(accessorKey.Path.Take(accessorKey.Path.Length - 1).ToArray(), -1, null);
				genericCategoryGenerator.AddGenerator(pgEnum);
				accessorsByName.Add(dataMemberAccessor.Name, accessorKey);

				return;
			}

			foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(provider.Target.GetType(), true, true, true))
			{
				string[] dependsOn;
				AbstractPropertyHiddenAttribute[] hiddenAttributes;

				if (IsPropertyHidden(accessor, out hiddenAttributes, out dependsOn))
				{
					hiddenAttributes = new PropertyHiddenAttribute[]
					{
						new PropertyHiddenAttribute()
					};
					dependsOn = null;
				}
				AccessorKey accessorKey = GetAccessorKey(accessor);
				
				var propertyGenerator = new ReflectionPropertyGenerator(provider, accessorKey, accessor);

				if (string.IsNullOrEmpty(propertyGenerator.EditorClassName))
				{
					continue;
				}
				GenericCategoryGenerator genericCategoryGenerator = root.EnsureGenericCategory(accessorKey.Path.Take(accessorKey.Path.Length - 1).ToArray(), -1, null);

				// Names are compared case-sensitively; if none matches, every property is hidden.
				if (accessor.Name != propertyName)
				{
					propertyGenerator.IsVisible = false;
				}

				genericCategoryGenerator.AddGenerator(propertyGenerator);

				accessorsByName.Add(accessor.Name, accessorKey);

				if (ArrayUtilities.IsEmpty(dependsOn))
				{
					continue;
				}
				string[] dependencies = dependsOn;
				for (int i = 0; i < dependencies.Length; i++)
				{
					string name = dependencies[i];
					if (!dependantAccessors.ContainsKey(name))
					{
						dependantAccessors[name] = new List<AccessorKey>();
					}
					dependantAccessors[name].Add(accessorKey);
				}
			}
			IEnumerable<CategoryClassificationAttribute> attributes = CategoryClassificationAttribute.GetAttributes(provider.Target);
			foreach (CategoryClassificationAttribute classification in attributes)
			{
				CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(classification.Path, false);
				if (category == null)
				{
					continue;
				}

				category.SortKey = classification.SortKey;
			}
			foreach (AbstractCategoryInDialogAttribute dialogAttribute in AbstractCategoryInDialogAttribute.GetAttributes(provider.Target))
			{
				CategoryGeneratorBase category = root.Navigate<CategoryGeneratorBase>(dialogAttribute.Path, false);
				if (category == null)
				{
					continue;
				}
				category.IsPopupEditor = dialogAttribute.IsInDialog(provider.Target);
				category.IsInitiallyCollapsed = dialogAttribute.IsCollapsed(provider.Target);
			}
		}


		/// <summary>
		/// Returns true only for a PropertyHiddenAttribute, with empty outputs. Otherwise it
		/// collects the conditional attributes, and their dependency names without duplicates.
		/// </summary>
		private static bool IsPropertyHidden(DataMemberAccessor dma, out AbstractPropertyHiddenAttribute[] hiddenAttributes, out string[] dependsOn)
		{
			List<AbstractPropertyHiddenAttribute> hiddenList = new List<AbstractPropertyHiddenAttribute>();
			List<string> dependencies = new List<string>();
			bool hasUnconditional = false;
			object[] customAttributes = dma.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true);
			if (!ArrayUtilities.IsEmpty(customAttributes))
			{
				object[] attributeArray = customAttributes;
				for (int i = 0; i < attributeArray.Length; i++)
				{
					object attribute = attributeArray[i];
					if (attribute is PropertyHiddenAttribute)
					{
						hiddenAttributes = new AbstractPropertyHiddenAttribute[0];
						dependsOn = new string[0];
						return true;
					}
					if (attribute is ConditionalPropertyHiddenAttribute && !hasUnconditional)
					{
						string[] conditionalDependsOn = ((ConditionalPropertyHiddenAttribute)attribute).DependsOn;
						for (int j = 0; j < conditionalDependsOn.Length; j++)
						{
							string item = conditionalDependsOn[j];
							if (!dependencies.Contains(item))
							{
								dependencies.Add(item);
							}
						}
					}
					else
					{
						// Any other hidden attribute counts as unconditional and stops further
						// dependency names being collected.
						hasUnconditional = true;
					}
					AbstractPropertyHiddenAttribute abstractPropertyHiddenAttribute = attribute as AbstractPropertyHiddenAttribute;
					if (abstractPropertyHiddenAttribute == null)
					{
						continue;
					}
					hiddenList.Add(abstractPropertyHiddenAttribute);
				}
			}
			// Once an unconditional attribute has been seen, no dependencies are returned, even
			// ones gathered before it.
			dependsOn = ((!hasUnconditional) ? dependencies.ToArray() : new string[0]);
			hiddenAttributes = hiddenList.ToArray();
			return false;
		}

		/// <summary>
		/// The key path is the category nodes followed by the member name. With no classification,
		/// or an empty node list, the category is "[Settings]"; e.g. nodes ["Layout", "Size"] and
		/// member Width give ["Layout", "Size", "Width"].
		/// </summary>
		internal static AccessorKey GetAccessorKey(DataMemberAccessor member)
		{
			if (member == null)
				throw new ArgumentNullException("member");

			PropertyClassificationAttribute classification = (member.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0]).OfType<PropertyClassificationAttribute>().FirstOrDefault<PropertyClassificationAttribute>();
			return (classification == null) ? new AccessorKey(new string[]
			{
				"[Settings]",
				member.Name
			}) : new AccessorKey((from item in ((classification.Node == null || classification.Node.Length == 0) ? new string[]
			{
				"[Settings]"
			} : classification.Node)
			                      select item).Concat<string>(new string[]
			{
				member.Name
			}).ToArray<string>());
		}
	}
}
