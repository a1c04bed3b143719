/*
 * Flattens every stored code bucket into one report row per code file. The rows serve an
 * infrastructure report and the lookups of CodeBucketDataEntityFetcher. Each row links back to its
 * entity through the Id key field, so row actions resolve through that fetcher.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.CodeBucket;
using System.Linq;
using System.IO;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using static TorveNor.ServiceLayer.Settings;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
	[AutoRegisterReportElement("Code Bucket Data", new string[] { "Infrastructure" })]
	public class CodeBucketDataExplorer : ObjectCustomDataSource<CodeBucketReportData>, IReportFilterActionProvider
	{
		public override object[] GetObjectsForReport()
		{
			var data = GetCodeBucketDataObjects();
			
			return data;
		}

		// For each header, loads its CodeBucketData by BucketDataId, where AfterRead has already
		// filled CodeFiles; headers without data are skipped. Contents are decoded as UTF-8 text.
		// IsCurrent is true only when a file of the same name exists on disk under
		// CodeBucketsDirectory/<bucket name>, e.g. .../Reports/Main.cs.
		public static CodeBucketReportData[] GetCodeBucketDataObjects()
		{
			var codeBucketOrm = new ORM<CodeBucketHeader>();
			var codeBucketDataOrm = new ORM<CodeBucketData>();

			CodeBucketHeader[] headers = codeBucketOrm.Fetch();

			var data = new List<CodeBucketReportData>();
			foreach (CodeBucketHeader header in headers)
			{
				CodeBucketData bucketData = codeBucketDataOrm.Fetch(header.BucketDataId, true, false);
				if(bucketData != null && bucketData.CodeFiles != null)
				{
					foreach (FileData codeFileData in bucketData.CodeFiles)
					{
						CodeBucketReportData reportData = new CodeBucketReportData();

						reportData.CodeFileName = codeFileData.FileName;
						reportData.CodeFile = Encoding.UTF8.GetString(codeFileData.Contents);
						reportData.BucketName = header.Name;
						reportData.IsCurrent = File.Exists(Path.Combine(InstanceSettings.CodeBucketsDirectory, header.Name, codeFileData.FileName));

						// Only CodeFileData carries an entity link; for plain FileData, EntityId
						// and EntityType stay null.
						if(codeFileData is CodeFileData)
						{
							reportData.EntityId = (codeFileData as CodeFileData).Id;
							reportData.EntityType = (codeFileData as CodeFileData).TypeName;
						}
						data.Add(reportData);
					}
				}
			}
			return data.ToArray();
		}

		public override bool FlattenRelatedObjects => false;

		// The row's Id column holds "bucket|file", which the fetcher splits again.
		public EntityReportAction[] GetEntities(DataRow data)
		{
			return new EntityReportAction[] { new EntityReportAction(typeof(CodeBucketReportData), data["Id"].ToString()) };
		}

		public string[] GetKeyFields()
		{
			return new string[] { "Id" };
		}
	}
}
