/*
 * Marks a property or field for a database index, holding the index name and whether it is unique.
 * The name is checked against the driver's identifier length limit when the attribute is built.
 */
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Reflection;

namespace TorveNor.Data.ORMapper
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false, Inherited=true)]
	public class ORMFieldIndexAttribute : Attribute
	{
		/// <summary>
		/// Leaves IndexName null and Unique false.
		/// </summary>
		public ORMFieldIndexAttribute()
		{
		}

		public ORMFieldIndexAttribute(string indexName) : this(indexName, false)
		{
		}

		public ORMFieldIndexAttribute(string indexName, bool unique)
		{
			if (indexName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong($"Name of index {indexName} is too long");
			this.indexName = indexName;
			this.unique = unique;
		}

		public string IndexName
		{
			get => this.indexName;
		}

		public bool Unique
		{
			get => this.unique;
		}

		/// <summary>
		/// Unlike the other attribute lookups here, nothing is cached, so each call reads the
		/// attributes by reflection.
		/// </summary>
		public static ORMFieldIndexAttribute Of(MemberInfo i)
		{
			object[] attrs = i.GetCustomAttributes(typeof(ORMFieldIndexAttribute), true);
			if (attrs != null && attrs.Length != 0)
				return (ORMFieldIndexAttribute) attrs[0];
			return null;
		}

		private string indexName;

		private bool unique;

	}
}
