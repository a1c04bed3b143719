/*
 * Records the outcome of one code compile (start and end time, error text, the assembly path or a
 * backup file) and presents it as a platform entity. GetEntityActions always offers delete and
 * adds a backup download only for a failed compile that has a backup path. GetEntityDescription
 * renders an HTML summary whose body depends on HasError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
	[ORMEntity]
	public class CodeCompileResult : BaseORMEntity, IPlatformEntity
	{
		[ORMPrimaryKeyField]
		public string Id { get; set; }

		[ORMField]
		public bool HasError { get; set; }

		/// <summary>
		/// Stored through TextFieldConverter; it is only displayed when HasError is true.
		/// </summary>
		[ORMField(typeof(TextFieldConverter))]
		public string Errors { get; set; }

		[ORMField]
		public string CompileId { get; set; }

		[ORMField]
		public string AssemblyPath { get; set; }

		[ORMField]
		public string BackupFileName { get; set; }

		[ORMField]
		public DateTime CompileStartTime { get; set; }

		[ORMField]
		public DateTime CompileEndTime { get; set; }

		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> toReturn = new List<BaseActionType>
			{
				new DeleteEntityAction(typeof(CodeCompileResult), "Delete Result", null)
			};
			// Only the name part of the path is offered for download, e.g. "backups/x.zip" becomes
			// "x.zip". The file is read inside the lambda, so its contents load only when the user
			// actually downloads it.
			if (HasError && !string.IsNullOrWhiteSpace(BackupFileName))
			{
				var backupFileName = Path.GetFileName(BackupFileName);
				toReturn.Add(new DownloadFileAction("Download Backup", "Download Backup File", new InvokeServiceMethodWithReturn<FileData>((usercontext, entityId) =>
				{
					return new FileData(backupFileName, FileUtilities.LoadFile(BackupFileName));
				}), new FileInfoData(new FileInfo(BackupFileName))));
			}
			return toReturn.ToArray();
		}

		/// <summary>
		/// Times are formatted with LogData.LOG_TIMESTAMP_FORMAT and the invariant culture, so the
		/// output does not vary with server locale. A failed compile shows its errors and the
		/// backup name; a successful one shows AssemblyPath instead.
		/// </summary>
		public string GetEntityDescription()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<html><body><p>");
			stringBuilder.AppendFormat("{0}{1}<br/>", string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14;font-weight:bold", "CompileStartTime : "), string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14", CompileStartTime.ToString(LogData.LOG_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture)));
			stringBuilder.AppendFormat("{0}{1}<br/>", string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14;font-weight:bold", "CompileEndTime    : "), string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14", CompileEndTime.ToString(LogData.LOG_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture)));
			if (HasError)
			{
				// Angle brackets in compiler messages are turned into entities so that they show
				// as text inside the HTML rather than being read as tags.
				var escapedErrors = Errors.Replace("<", "&lt;");
				escapedErrors = escapedErrors.Replace(">", "&gt;");
				stringBuilder.AppendFormat("{0}{1}<br/>", string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14;font-weight:bold", "Errors: "), string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14", escapedErrors));
				stringBuilder.AppendFormat("{0}{1}<br/>", string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14;font-weight:bold", "BackupFileName: "), string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14", BackupFileName));
			}
			else
			{
				stringBuilder.AppendFormat("{0}{1}<br/>", string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14;font-weight:bold", "AssemblyPath: "), string.Format("<span style=\"{0}\">{1}</span>", "font-family:courier new;font-size:14", AssemblyPath));
			}

			stringBuilder.Append("</p></body></html>");

			return stringBuilder.ToString();
		}

		public string GetEntityShortName()
		{
			return "Compile Result";
		}
	}
}
