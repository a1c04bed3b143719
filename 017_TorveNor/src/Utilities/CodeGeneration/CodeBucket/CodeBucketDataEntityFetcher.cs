/*
 * Lets the platform find one code file in a bucket by a composite string id and offers edit and
 * delete actions on it. Initialize registers this fetcher for CodeBucketReportData.
 * GetPlatformEntity then splits the "bucket|file" id that CodeBucketReportData.Id builds and scans
 * the rows from CodeBucketDataExplorer for a match. Edits and deletes go back through
 * CodeBucketService with the current user context taken from UserContextHolder, not the context
 * handed to the action.
 */
using System;
using System.Linq;
using System.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.Data.ORMapper;
using System.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using System.IO;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
	public class CodeBucketDataEntityFetcher : IPlatformEntityFetcher, IInitializable
	{
		/// <summary>
		/// Example: id "Reports|Main.cs" splits into ["Reports", "Main.cs"]. If no row matches,
		/// FirstOrDefault returns null; only a type other than CodeBucketReportData gets the
		/// NamedNullEntity.
		/// </summary>
		public IPlatformEntity GetPlatformEntity(string id, Type type)
		{
			if(type == typeof(CodeBucketReportData))
			{
				string[] ids = id.Split('|');
				return CodeBucketDataExplorer.GetCodeBucketDataObjects().FirstOrDefault(cb => cb.BucketName == ids[0] && cb.CodeFileName == ids[1]);
			}

			return new NamedNullEntity("Code Bucket Not Found");
		}

		public void Initialize()
		{
			PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(CodeBucketReportData), this);
		}
	}

	public class CodeBucketReportData : IPlatformEntity
	{
		private string bucketName;
		private bool isCurrent;
		private string codeFile;
		private string codeFileName;
		private string id;
		private string entityId;
		private string entityType;

		/// <summary>
		/// Built from the bucket name and the file name so that GetPlatformEntity can split it back
		/// on '|'.
		/// </summary>
		public string Id
		{
			get
			{
				return bucketName + "|" + this.codeFileName;
			}
			set
			{

			}
		}

		public string BucketName
		{
			get
			{
				return bucketName;
			}
			set
			{
				this.bucketName = value;
			}
		}

		public bool IsCurrent
		{
			get
			{
				return isCurrent;
			}
			set
			{
				this.isCurrent = value;
			}
		}

		public string CodeFile
		{
			get
			{
				return codeFile;
			}
			set
			{
				this.codeFile = value;
			}
		}

		public string CodeFileName
		{
			get
			{
				return codeFileName;
			}
			set
			{
				this.codeFileName = value;
			}
		}

		public string EntityId
		{
			get
			{
				return entityId;
			}
			set
			{
				this.entityId = value;
			}
		}

		public string EntityType
		{
			get
			{
				return entityType;
			}
			set
			{
				this.entityType = value;
			}
		}

		public string GetEntityShortName()
		{
			return "Code File";
		}

		public string GetEntityDescription()
		{
			return codeFile;
		}

		/// <summary>
		/// Edit pre-fills the current file text in a long-text prompt whose answer goes to
		/// EditCode; Delete asks for confirmation before DeleteCode runs.
		/// </summary>
		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			return new BaseActionType[]
			{
				new GetStringAction("Edit Code", "", EditCode, "Edit " + codeFileName, "Code", this.CodeFile, GetTextType.LongText) { OkActionName = "SAVE", CancelActionName = null },
				new ConfirmAction("Delete Code", "", DeleteCode, "Confirm Delete", "Are you sure you want to delete: " + codeFileName)
			};
		}

		/// <summary>
		/// Removes only this file, by name, from its bucket.
		/// </summary>
		private void DeleteCode(AbstractUserContext usercontext, string entityid)
		{
			CodeBucketService.Instance.RemoveCodeBucketCodeFilesUnsafe(UserContextHolder.GetCurrent(), this.bucketName, new string[] { this.CodeFileName });
		}

		/// <summary>
		/// A non-empty entity id stores the text as CodeFileData tied to that id and to the row's
		/// EntityType; otherwise it is stored as plain FileData. The text is encoded as UTF-8,
		/// matching how the explorer decodes it, and the single file is sent with a Merge update.
		/// </summary>
		private void EditCode(AbstractUserContext usercontext, string entityid, string answer)
		{
			FileData file = null;
			if(!string.IsNullOrEmpty(entityid))
			{
				file = new CodeFileData(this.CodeFileName, System.Text.Encoding.UTF8.GetBytes(answer), this.entityType, entityid);
			}
			else
			{
				file = new FileData(this.CodeFileName, System.Text.Encoding.UTF8.GetBytes(answer));
			}

			CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(), this.bucketName, new FileData[] { file } , new AbstractAssemblyReference[0], BucketUpdateType.Merge, new string[0], false, true);
		}
	}
}
