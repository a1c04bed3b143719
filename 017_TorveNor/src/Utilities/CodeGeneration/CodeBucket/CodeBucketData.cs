/*
 * Persists a code bucket's files as one serialized blob. BeforeSave packs CodeFiles into the data
 * field through the nested Files wrapper, and AfterRead unpacks them again, so CodeFiles is never
 * a mapped column of its own. The archive fields fulfil IArchivedEntity.
 */
using System;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
	[ORMEntity("code_bucket_data")]
	public class CodeBucketData : BaseORMEntityWithLogicalDelete, IArchivedEntity
	{
		[ORMPrimaryKeyField]
		public string CodeBucketDataId { get; set; }

		[ORMField]
		byte[] data;
		
		[ORMField]
		string codeBucketName;

		/// <summary>
		/// Not mapped; it is rebuilt from data in AfterRead and written back to data in BeforeSave.
		/// </summary>
		TorveNor.Data.DataTypes.FileData[] codeFiles;

		public TorveNor.Data.DataTypes.FileData[] CodeFiles
		{
			get { return codeFiles; }
			set { codeFiles = value; }
		}

		[ORMField]
		DateTime? storedDateTime;

		public DateTime? StoredDateTime
		{
			get { return storedDateTime; }
			set { storedDateTime = value; }
		}

		public string CodeBucketName
		{
			get { return codeBucketName; }
			set { codeBucketName = value; }
		}

		/// <summary>
		/// If any file lacks a name, LoggedException rejects the whole save; a null or empty list
		/// stores a null blob. StoredDateTime is stamped only while it is still unset, so later
		/// saves keep the first timestamp.
		/// </summary>
		public override void BeforeSave()
		{
			base.BeforeSave();
			if (ArrayUtilities.IsEmpty(this.CodeFiles))
			{
				this.data = null;
			}
			else
			{
				foreach (var codeFile in this.CodeFiles)
				{
					if (string.IsNullOrEmpty(codeFile.FileName))
						throw new LoggedException("Code file name cannot be null nor empty.");
				}
				this.data = ObjectGraphSerializer.Serialize(new Files(this.CodeFiles));
			}
			if (!storedDateTime.HasValue)
				storedDateTime = DateUtilities.Now();
		}

		public override void AfterRead()
		{
			base.AfterRead();
			// A null or empty blob reads back as an empty array rather than null, so callers can
			// enumerate CodeFiles without a null check.
			if (ArrayUtilities.IsEmpty(this.data))
			{
				this.CodeFiles = new TorveNor.Data.DataTypes.FileData[0];
				return;
			}

			this.CodeFiles = (ObjectGraphSerializer.Deserialize<Files>(this.data, ReferenceUpdatePolicy.ForceUpdate)).CodeFiles ?? new TorveNor.Data.DataTypes.FileData[0];
		}

		/// <summary>
		/// Gives the serializer a single root object that holds the file array, both when
		/// BeforeSave writes it and when AfterRead reads it back.
		/// </summary>
		[Writable]
		class Files
		{
			[WritableValue]
			public TorveNor.Data.DataTypes.FileData[] CodeFiles
			{ get; set; }

			public Files()
			{ }

			public Files(TorveNor.Data.DataTypes.FileData[] codeFiles)
			{
				this.CodeFiles = codeFiles;
			}

		}

		[ORMField]
		public bool Archived { get; set; }

		[ORMField]
		public string ArchivedBy { get; set; }

		[ORMField]
		public DateTime ArchivedDate { get; set; }
	}
}
