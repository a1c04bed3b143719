/*
 * Finds the NoApplyToDirtyAttribute on a property or field, inherited ones included, and caches
 * the answer per member in a synchronized dictionary. A member without the attribute is cached as
 * null, so reflection runs once per member either way.
 */
using System;
using TorveNor.Utilities;
using System.Reflection;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper
{
	[AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field,AllowMultiple=false,Inherited=true)]
	public class NoApplyToDirtyAttribute : Attribute
	{
		private static SyncDictionary<MemberInfo, NoApplyToDirtyAttribute> attrCache = new SyncDictionary<MemberInfo, NoApplyToDirtyAttribute>();
		public static NoApplyToDirtyAttribute Of(MemberInfo i)
		{
			if (i == null)
				throw new ArgumentNullException("i");
			if (attrCache.ContainsKey(i))
				return attrCache[i];
			object[] attrs = i.GetCustomAttributes(typeof(NoApplyToDirtyAttribute), true);
			NoApplyToDirtyAttribute a = (NoApplyToDirtyAttribute)(ArrayUtilities.IsEmpty(attrs) ? null : attrs[0]);
			attrCache[i] = a;
			return a;
		}
	}
}
