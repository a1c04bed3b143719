/*
 * Turns the rows of a stored report into debugging samples. The provider's ID names a
 * configuration registration that is loaded lazily and kept. The report runs through
 * ReportViewService in data output mode, and each non-null row becomes a SimpleSample. Its id is
 * the provider ID plus the absolute row number, and its data pairs column titles with cell values.
 * GetSampleList replaces a cache with the page it just built, and GetSampleDataById searches that
 * cache. The report's required fields serve as the provider's data descriptions, which can be read
 * and saved back.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Data.ORMapper;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
	public class ReportSampleDataProvider : BaseSampleSetDataProvider, IExportable
	{
		/// <summary>
		/// Kept after the first successful lookup. A null result is not kept, so the lookup is
		/// repeated on every access until it finds the registration.
		/// </summary>
		private ElementRegistration reportRegistration;

		private ReportViewResult reportResult;
		/// <summary>
		/// Holds the samples from the most recent report run, so an id lookup can only find rows
		/// from that run.
		/// </summary>
		private IEnumerable<SimpleSample> samplesCache;

		public ReportSampleDataProvider() { }

		public ReportSampleDataProvider(string reportRegistrationId)
		{
            this.ID = reportRegistrationId;
		}

		/// <summary>
		/// Falls back to "n/a" when no registration is found for ID.
		/// </summary>
		public override string Name
			=> (this.ReportRegistration == null) ? "n/a" : this.ReportRegistration.EntityName;

		private ElementRegistration ReportRegistration
		{
			get
			{
				if (this.reportRegistration == null)
				{
					this.reportRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), ID, false);
				}

				return this.reportRegistration;
			}
		}

		public override SampleCategory Category
		{
			get
			{
				if (this.ReportRegistration == null)
				{
					return null;
				}

				// A new category object is built on every read. Its Id is the registration's
				// component id, and its Edit action opens the report designer for that component.
				return new SampleCategory
				{
					Id = this.ReportRegistration.ComponentRegistrationId,
					Title = this.Name,
					Edit = () => NavigateCurrentSession.OpenReportDesigner(this.ReportRegistration.ComponentRegistrationId),
					CanBeEdit = true,
					CanBeRemoved = true,
					CanBeExecuted = true,
					LimitNodesCount = 250,
					Settings = this.GetSettings()
				};
			}
		}

		public override DataPair[] GetSampleDataById(string id)
		{
			// If no list has been built yet, the whole report is run without paging and cached.
			// Otherwise the cached page is used, so an id from a different page returns null.
			var sample = (this.samplesCache ?? (this.samplesCache = this.GetSamplesFromReport())).FirstOrDefault(s => s.Id == id);
			return sample?.Data;
		}

		public override ISample[] GetSampleList(DataDefinition[] defs, int? limitCount, int pageIndex)
		{
			this.samplesCache = this.GetSamplesFromReport(limitCount, pageIndex);
			var samples = this.samplesCache.ToArray();
			return samples;
		}

		private IEnumerable<SimpleSample> GetSamplesFromReport(int? limitCount = null, int pageIndex = 0)
		{
			var result = new List<SimpleSample>();

			if (this.ReportRegistration == null)
			{
				return result;
			}

			try
			{
				// Paging is switched on only when a limit is given, and the limit becomes the
				// number of rows per page.
				var viewConfig = new ReportViewConfiguration
				{
					UsePaging = limitCount.HasValue,
					RowsPerPage = limitCount
				};

				var context = ReportViewService.Instance.BuildReportViewInfo(
					UserContextHolder.GetCurrent(),
					this.ReportRegistration.ComponentRegistrationId,
					this.ReportRegistration.EntityFolderID,
					null,
					null,
					viewConfig,
					pageIndex,
					ReportTextOutputType.Data);

				this.reportResult = context.ReportViewResult;

				if (this.reportResult != null)
				{
					// With paging, a page index at or past the page count yields no samples.
					// Without a limit, every row is used.
					if (!limitCount.HasValue || pageIndex < context.PageCount)
					{
						for (int i = 0; i < this.reportResult.Rows.Length; i++)
						{
							var row = this.reportResult.Rows[i];
							if (row != null)
							{
								var rowNumber = i;
								if (limitCount.HasValue)
								{
									// Row numbers are made absolute across pages. With a limit of
									// 50 on page 2, the row at index 3 gets number 103 and id
									// ID_103.
									rowNumber = rowNumber + (limitCount.Value * pageIndex);
								}

								var sampleId = $"{this.ID}_{rowNumber}";
								var rowData = new List<DataPair>();
								// Columns and cells are paired by position. Each row's Data
								// therefore needs at least as many entries as the configuration
								// has columns.
								for (int j = 0; j < context.Configuration.Columns.Length; j++)
								{
									rowData.Add(new DataPair(context.Configuration.Columns[j].Title, row.Data[j].OutputValue));
								}

								// The row number doubles as the sample name, and every sample
								// carries the provider's category.
								result.Add(new SimpleSample(sampleId, rowNumber.ToString(), null)
								{
									Data = rowData.ToArray(),
									Category = this.Category
								});
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is rethrown wrapped with the report's name and component id. The
				// registration cannot be null here, because that case returned earlier.
				throw new LoggedException("Error while loading sample data from " + this.ReportRegistration.EntityName + "/" + this.ReportRegistration.ComponentRegistrationId, e);
			}

			return result;
		}

		public override DataDescription[] GetDataDescriptions()
		{
			var report = this.ReportRegistration?.GetObject<ReportDefinition>(false);

			if (report != null)
			{
				// Only columns with both a title and a column type are described. The report's
				// required fields are then merged in through AddNewOnly.
				var description = report.Columns?
					.Where(c => !string.IsNullOrEmpty(c.Title) && c.ColumnType != null)
					.Select(c => c.GetDataDescription())
					.ToArray();

				if (description == null)
				{
					description = new DataDescription[0];
				}

				return description.AddNewOnly(report.RequiredFields).ToArray();
			}

			return new DataDescription[0];
		}

		public override void SetDataDescriptions(DataDescription[] hostData)
		{
			if (this.ReportRegistration != null)
			{
				// When there is no stored configuration, a fresh ReportDefinition is used, so
				// saving creates one.
				var report = this.ReportRegistration.HasConfiguratonData ? this.ReportRegistration.GetObject<ReportDefinition>(true) : new ReportDefinition();

				var originalData = report.RequiredFields;

				// The registration is saved only when the new descriptions differ from the stored
				// required fields under DataDescription.FullEqual. Unchanged descriptions cause no
				// write.
				if (!originalData.AreEqual(hostData, DataDescription.FullEqual))
				{
					report.RequiredFields = hostData;
					ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), this.ReportRegistration, WritableHelper.Write(report));
				}
			}
		}

        /// <summary>
        /// The input entities are not used. The export holds only the report registration, or
        /// nothing if no registration is found.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (this.ReportRegistration == null)
            {
                return (new IORMEntity[] { });
            }

            return new IORMEntity[] { this.ReportRegistration};
        }
    }
}
