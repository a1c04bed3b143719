/*
 * Maps a class marked with this attribute to the entity type named in it, and caches each found
 * attribute in a static dictionary keyed by the marked type. Of looks the attribute up, including
 * inherited ones, and GetExtensionFromType turns the result into a type.
 */
using System;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
	public class ExtensionForTypeAttribute : Attribute
	{
		private Type entityType;

		private static DictionaryCache<Type, ExtensionForTypeAttribute> extensions = new DictionaryCache<Type, ExtensionForTypeAttribute>();

		public ExtensionForTypeAttribute(Type entityType)
		{
			this.entityType = entityType;
		}

		public Type EntityType
		{
			get => this.entityType;
		}

		/// <summary>
		/// Only found attributes go into the cache; a type without one is searched by reflection on
		/// every call and yields null.
		/// </summary>
		public static ExtensionForTypeAttribute Of(Type i)
		{
			if (extensions.ContainsKey(i))
				return extensions[i];
			object[] attrs = i.GetCustomAttributes(typeof(ExtensionForTypeAttribute), true);
			if (attrs != null && attrs.Length != 0)
			{
				ExtensionForTypeAttribute attr = (ExtensionForTypeAttribute) attrs[0];
				extensions[i] = attr;
				return attr;
			}
			return null;
		}

		/// <summary>
		/// With no attribute the input type comes back by default, or null when
		/// returnTypeIfNoExtension is false.
		/// </summary>
		public static Type GetExtensionFromType(Type t, bool returnTypeIfNoExtension = true)
		{
			ExtensionForTypeAttribute attr = ExtensionForTypeAttribute.Of(t);
			if (attr == null && returnTypeIfNoExtension)
				return t;
			if (attr == null)
				return null;
			return attr.EntityType;
		}

	}
}
