/*
 * Finds the public types implementing IORMDatabaseObject, builds one instance of each through its
 * parameterless constructor, and keeps them in a static list until CleanCache clears it. Lookups
 * by SQL script name go through that list. ORMDatabaseObject gives implementers CheckBasicTypes,
 * which runs a fresh DynamicORM's CheckType over each listed type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Data.ORMapper
{
	public abstract class ORMDatabaseObject : IORMDatabaseObject
	{
		public abstract string SqlScriptName { get;}
		public abstract Type[] ORMBacisTypes { get; }
		public void CheckBasicTypes()
		{
			DynamicORM ncache = new DynamicORM();
			foreach (Type t in ORMBacisTypes)
			{
				ncache.CheckType(t, true);
			}
		}
	}

	public class ORMDatabaseObjects
	{
		private static List<IORMDatabaseObject> objects;
		public static IORMDatabaseObject[] GetAllORMDatabaseObjects()
		{
			if (objects == null)
			{
				List<Type> types = new List<Type>(TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(typeof(IORMDatabaseObject),true,false));
				objects = new List<IORMDatabaseObject>();
				foreach(Type t in types)
				{
					// An instance that does not cast to the interface is dropped rather than
					// failing the scan.
					IORMDatabaseObject item = t.GetConstructor(new Type[] { }).Invoke(new Object[] { }) as IORMDatabaseObject;
					if (item != null)
					{
						objects.Add(item);
					}
				}
			}
			// Callers get a new array, so changing it leaves the cached list as it was.
			return objects.ToArray();
		}

		public static IORMDatabaseObject GetORMDatabaseObjectByFileName(string fileName)
		{
			// The name match ignores case under the invariant culture; no match yields null.
			return GetAllORMDatabaseObjects().FirstOrDefault(obj => obj.SqlScriptName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
		}

		public static void CleanCache()
		{
			objects = null;
		}

	}
}
