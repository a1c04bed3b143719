/*
 * Stores, per assembly file, its last access time in ticks and its size through the ORM, so
 * HasAssemblyBeenChecked can tell whether a file matches its stored record. If the record is
 * missing or differs, it resets the file's client-assembly flag, may store fresh values, and
 * returns false.
 */
using System;
using TorveNor.Design.DataStructure;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Utilities
{
	[ORMEntity]
	public class AssemblyTypeCheck:BaseORMEntity
	{
		public string AssemblyName
		{
			get { return assemblyName; }
			set { assemblyName = value; }
		}
		public long LastCheck
		{
			get { return lastCheck; }
			set { lastCheck = value; }
		}
		public long LastSize
		{
			get { return lastSize; }
			set { lastSize = value; }
		}
		[ORMPrimaryKeyField] private string assemblyName;
		[ORMField] private long lastCheck;
		[ORMField] private long lastSize;
		public bool NeedsChecking { get; set; }

		public override void BeforeSave()
		{
			// Each save marks this instance NeedsChecking, and HasAssemblyBeenChecked reads a set
			// flag as not yet checked.
			this.NeedsChecking = true;
			base.BeforeSave();
		}

		/// <summary>
		/// Full paths already queried. Nothing here clears the list, so only the first call for a
		/// path reaches the cache.
		/// </summary>
		private static List<string> checkedList = new List<string>();
		public static bool HasAssemblyBeenChecked(FileInfo fi)
		{
			if (checkedList.Contains(fi.FullName))
				return true;
			checkedList.Add(fi.FullName);
			
			var all = EntityCache<AssemblyTypeCheck>.GetCache().FindAll(
				ass => ass.AssemblyName == GetNameKey(fi));
			var att = all.FirstOrDefault();
			if (att != null)
			{
				// A flagged record returns false straight away, without resetting the flag or
				// storing anything.
				if (att.NeedsChecking)
				{
					return false;
				}
				if (att.LastCheck == fi.LastAccessTime.Ticks &&
				    att.LastSize == fi.Length)
				{
					return true;
				}
			}
			NativeDataType.ResetClientAssemblyFlag(fi.Name);
			
			DynamicORM ormp = new DynamicORM();
			
			AssemblyTypeCheck toSave = all.FirstOrDefault() ?? new AssemblyTypeCheck();
			if (toSave.LastCheck != fi.LastAccessTime.Ticks || toSave.LastSize == fi.Length)
			{
				toSave.AssemblyName = GetNameKey(fi);
				toSave.LastCheck = fi.LastAccessTime.Ticks;
				toSave.LastSize = fi.Length;

				ormp.Store(toSave);
			}

			return false;
		}

		private static string GetNameKey(FileInfo fi)
		{
			string res = fi.FullName;
			// Keeps the last 250 characters, so a 260-character path drops its first 10.
			while (res.Length > 250)
				res = res.Substring(1);

			return res;
		}
	}
}
