/*
 * Manages the sample-set providers attached to a sample-set consumer and builds report-based
 * sample sets from uploaded CSV files. The add and remove helpers replace the consumer's provider
 * collection rather than editing it, and removal also keeps the default provider id consistent
 * with what remains. SaveSettings and GetDefaultProvider look a provider up by its ID.
 * GetReportDataDefinitions turns a stored report's column descriptions into placeholders.
 * CreateSampleSetForElementRegistration builds a report from a CSV file through
 * CreateReportFromCsvFile, then attaches it to the registration's project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;


namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    internal static class SampleSetHelper
    {
        /// <summary>
        /// Removing an absent id changes no providers, but the default-id check below still runs.
        /// </summary>
        internal static void RemoveSampleSetProvider(ISampleSetConsumer consumer, string providerId)
        {
            if (consumer.SampleSetProviders.Any(sp => sp.ID == providerId))
            {
                consumer.SampleSetProviders = consumer.SampleSetProviders.Where(sp => sp.ID != providerId).ToArray();
            }

            // Clearing up default provider id, if needed.
            if (!consumer.SampleSetProviders.Any(sp => sp.ID == consumer.DefaultSampleSetId))
            {
                consumer.DefaultSampleSetId = null;
            }
        }

        internal static void AddSampleSetProvider(ISampleSetConsumer sampleSetConsumer, ISampleSetDataProvider sampleDataProvider)
        {
            // Duplicate IDs are ignored, so adding the same provider twice leaves one entry.
            if (!sampleSetConsumer.SampleSetProviders.Any(sp => sp.ID == sampleDataProvider.ID))
            {
                sampleSetConsumer.SampleSetProviders = sampleSetConsumer.SampleSetProviders.Add(sampleDataProvider);
            }
        }

        internal static void SaveSettings(ISampleSetConsumer sampleSetConsumer, string providerId, DataPair[] settings)
        {
            // The first provider whose ID matches is used; an unknown id throws instead of doing
            // nothing.
            var foundProvider = sampleSetConsumer.SampleSetProviders.FirstOrDefault(sp => sp.ID == providerId);

            if (foundProvider == null)
            {
                throw new LoggedException($"Sample Set Provider is not found by Id: {providerId}");
            }

            foundProvider.SaveSettings(settings);
        }

        internal static ISampleSetDataProvider GetDefaultProvider(ISampleSetConsumer sampleSetConsumer)
        {
            // Returns null when no provider's ID matches the default id, for example after the
            // default was cleared.
            return sampleSetConsumer.SampleSetProviders.FirstOrDefault(sp => sp.ID == sampleSetConsumer.DefaultSampleSetId);
        }

        internal static void UpdateSampleSetProvidersData(IEnumerable<ISampleSetDataProvider> providers, DataDescription[] inputData)
        {
            // Sanitizing once and materializing it lets every provider get the same array, without
            // sanitizing again for each one.
            var sanitizedInputData = FlowUtilities.SanitizeDataDescriptions(inputData).ToArray();
            foreach (var provider in providers)
            {
                provider.SetDataDescriptions(sanitizedInputData);
            }
        }

        internal static PlaceholderData[] GetReportDataDefinitions(string reportId)
        {
            // An empty id also raises ArgumentNullException, not just a null one.
            if (string.IsNullOrEmpty(reportId))
            {
                throw new ArgumentNullException(nameof(reportId));
            }

            var reportDefinition = ElementRegistrationUtils.Fetch(reportId, false, true)
                .GetObject<ReportDefinition>(false);
            // A report that cannot be loaded yields no placeholders rather than an error.
            if (reportDefinition == null)
            {
                return Array.Empty<PlaceholderData>();
            }

            var reportDataDescriptions = reportDefinition.GetColumnDataDescriptions();
            // Columns that are null, unnamed or untyped are dropped, so only usable placeholders
            // are created.
            return reportDataDescriptions
                .Where(d => d != null && !string.IsNullOrEmpty(d.Name) && d.Type != null)
                .Select(d => PlaceholderData.Create(d))
                .ToArray();
        }
        
        internal static string CreateSampleSetForElementRegistration(string csvFileId, ElementRegistration elementRegistration)
        {
            // The report goes into the registration's entity folder and is then linked to its
            // component registration's project.
            var sampleSetId = CreateReportFromCsvFile(csvFileId, elementRegistration.EntityFolderID);
            ImportExportService.AttachToEntityProject(elementRegistration.ComponentRegistrationId, sampleSetId);
            return sampleSetId;
        }
        
        internal static string CreateReportFromCsvFile(string csvFileId, string folderId)
        {
            // The file data also supplies the new report's name.
            var result = FileReferenceService.Instance.GetFileDataWithPath(UserContextHolder.GetCurrent(), csvFileId);
            result.ConvertToServerValue();

            var newReportId = ConfigurationStorageService.Instance.CreateReport(UserContextHolder.GetCurrent(), folderId, result.FileName);
            var registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), newReportId, false);
            
            // A newly created report may have no stored data, in which case an empty definition is
            // started.
            var reportDefinition = registration.GetData(false) != null ? 
                ObjectGraphSerializer.Deserialize<ReportDefinition>(registration.GetData(false), DataGraph.ReferenceUpdatePolicy.Inherit) : new ReportDefinition();
            reportDefinition.ReportName = result.FileName;
            // The data source gets a back-reference to the report before it is added as a filter.
            var dataSource = new CSVDataSource
            {
                Report = reportDefinition
            };

            reportDefinition.AddFilter(dataSource, false);
            dataSource.Data = result;
            // Changes only persist once the definition is serialized back into the registration
            // and saved.
            registration.SetData(ObjectGraphSerializer.Serialize(reportDefinition));
            ConfigurationStorageService.Instance.Save(UserContextHolder.GetCurrent(), registration);

            return newReportId;
        }
    }
    
}
