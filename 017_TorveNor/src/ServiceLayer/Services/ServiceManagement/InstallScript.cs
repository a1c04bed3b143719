/*
 * Records a module's numbered install script, keyed by the script's number. The number is parsed
 * from the file name and restored from the stored key on read.
 */
using System;
using System.IO;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
	[ORMEntity]
	public class InstallScript : TorveNor.Data.ORMapper.BaseORMEntity
	{
		private static Log log = new Log("Service Layer");

		[ORMPrimaryKeyField]
		private string id;

		int order;

		[ORMField]
		DateTime fileLastModifiedOn;

		[ORMField]
		string moduleName;

		public int Order
		{
			get { return order; }
			set { order = value; }
		}

		public DateTime FileLastModifiedOn
		{
			get { return fileLastModifiedOn; }
			set { fileLastModifiedOn = value; }
		}

		public string ModuleName
		{
			get { return moduleName; }
			set { moduleName = value; }
		}

		public InstallScript()
			: base()
		{
		}

		/// <summary>
		/// The file name without extension must parse as an int: "0012.sql" gives Order 12, while
		/// "init.sql" throws ArgumentException.
		/// </summary>
		public InstallScript(FileInfo fileInfo)
			: this()
		{
			if (fileInfo == null)
				throw new ArgumentNullException("fileInfo");

			if (!int.TryParse(Path.GetFileNameWithoutExtension(fileInfo.Name), out order))
				throw new ArgumentException(string.Format("invalid file name '{0}'.", fileInfo.Name));
			FileLastModifiedOn = fileInfo.LastWriteTime;
		}

		/// <summary>
		/// Order is not an ORMField, so the key must be set from it before the base save runs.
		/// </summary>
		public override void BeforeSave()
		{
			id = Order.ToString();
			base.BeforeSave();
		}

		public override void AfterRead()
		{
			base.AfterRead();
			// Rebuilds Order from the stored key; a null or non-integer id logs a warning and
			// falls back to 0.
			if (id == null || !int.TryParse(id, out order))
			{
				log.Warn("id value is not an integer. id = {0}", id ?? "<NULL>");
				order = 0;
			}
		}
	}
}
