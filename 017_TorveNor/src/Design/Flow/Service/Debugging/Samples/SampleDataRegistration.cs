/*
 * Keeps a process-wide list of sample providers and answers sample queries for an input data host.
 * When the host is an ISampleSetConsumer, it adds the host's own sample set providers to that
 * list. The definitions used for filtering come from the host's declared input data, converted by
 * ProjectConversionService. GetSamples is the core query, and category listing, category lookup by
 * sample id, editing and search all build on it. GetSampleData finds which provider lists an id
 * before asking that provider for the data.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    public class SampleDataRegistration : IInitializable
    {
        /// <summary>
        /// Shared by every caller. Add does not check for duplicates, so a provider registered
        /// twice is queried twice and its samples appear twice.
        /// </summary>
        private static readonly List<ISampleDataProvider> registeredProviders = new List<ISampleDataProvider>();

        public static void RegisterSampleProvider(ISampleDataProvider provider)
        {
            registeredProviders.Add(provider);
        }

        public static void RemoveSampleProvider(ISampleDataProvider provider)
        {
            // List.Remove drops only the first matching entry.
            registeredProviders.Remove(provider);
        }

        /// <summary>
        /// Check all registered providers to see if they have sampled data for this sample Id.
        /// </summary>
        /// <param name="id">Sample id</param>
        /// <returns>Sample data if found, null otherwise.</returns>
        public static DataPair[] GetSampleData(IInputDataProvider inputDataProvider, string id)
        {
            // Registered providers are asked before the host's sample set providers. The first one
            // whose unpaged list contains the id supplies the data, and the method returns null
            // when none does.
            foreach (ISampleDataProvider provider in GetSampleDataProviders(inputDataProvider))
            {
                // The definitions are recomputed on each pass of the loop.
                var defs = ProjectConversionService.GetDataDefinitionsFromDataDescriptions(inputDataProvider.GetProcessedDeclaredInputData());
                // Checking the list first means data is taken only from a provider that lists this
                // id for these definitions.
                if (provider.GetSampleList(defs, null, 0).Any(s => Equals(s.Id, id)))
                {
                    return provider.GetSampleDataById(id);
                }
            }

            return null;
        }

        /// <summary>
        /// Get all sample data from all the registered providers.
        /// </summary>
        /// <returns>All sample data of the registered provider.</returns>
        public static ISample[] GetSamples(IInputDataProvider inputDataProvider, string categoryId, bool includeSampleSets, int? limitCount, int pageIndex)
        {
            var defs = ProjectConversionService.GetDataDefinitionsFromDataDescriptions(inputDataProvider.GetProcessedDeclaredInputData());
            var sampleData = new List<ISample>();

            // When sample sets are included and the category id names one of the host's sample set
            // providers, only that provider's list is returned. It is not filtered by category,
            // and the registered providers are not queried.
            if (includeSampleSets)
            {
                var sampleSetHost = inputDataProvider as ISampleSetConsumer;
                if (sampleSetHost != null)
                {
                    var sampleSetProvider = sampleSetHost.SampleSetProviders.FirstOrDefault(sp => sp.ID == categoryId);
                    if (sampleSetProvider != null)
                    {
                        return sampleSetProvider.GetSampleList(defs, limitCount, pageIndex);
                    }
                }
            }

            // The limit and page are passed to each registered provider separately rather than
            // applied to the merged list. With a limit of 10 and three providers, each provider is
            // asked for 10.
            foreach (ISampleDataProvider provider in registeredProviders)
            {
                var samples = provider.GetSampleList(defs, limitCount, pageIndex);
                // A provider that returns null contributes nothing.
                if (samples != null)
                {
                    if (!string.IsNullOrEmpty(categoryId))
                    {
                        // With a category id, only samples whose category Id equals it are kept,
                        // so samples without a category drop out.
                        samples = samples.Where(s => Equals(s.Category?.Id, categoryId)).ToArray();
                    }

                    sampleData.AddRange(samples);
                }
            }

            return sampleData.ToArray();
        }


        internal static ISampleDataProvider[] GetSampleDataProviders(IInputDataProvider host, bool includeSampleSetProviders = true)
        {
            var providers = new List<ISampleDataProvider>();

            providers.AddRange(registeredProviders.ToArray());

            if (includeSampleSetProviders)
            {
                var sampleHost = host as ISampleSetConsumer;
                if (sampleHost != null)
                {
                    providers.AddRange(sampleHost.SampleSetProviders);
                }
            }

            return providers.ToArray();
        }

        private static SampleCategory GetSampleCategory(IInputDataProvider host, string categoryId)
        {
            return GetSampleCategories(host).FirstOrDefault(c => c.Id == categoryId);
        }

        /// <summary>
        /// Get All sample categories which is the categories of sample data and sample sets.
        /// </summary>
        /// <returns>All categories</returns>
        internal static SampleCategory[] GetSampleCategories(IInputDataProvider host)
        {
            SampleCategory[] categories = new SampleCategory[0];

            // Samples without a category are left out here, so the grouping below sees no null
            // entry.
            categories = GetSamples(host, null, false, null, 0).Where(s => s.Category != null).Select(s => s.Category).ToArray();

            var sampleSetHost = host as ISampleSetConsumer;
            if (sampleSetHost != null)
            {
                // Sample set categories are added whether or not those sets hold any samples.
                categories = categories.Concat(sampleSetHost.SampleSetProviders.Where(sp => sp.Category != null).Select(sp => sp.Category)).ToArray();
            }

            // Categories with the same Id collapse to the first one seen. A category from a
            // registered provider's samples therefore wins over a sample set's category with the
            // same Id.
            return categories.GroupBy(c => c.Id).Select(c => c.FirstOrDefault()).ToArray();
        }

        internal static SampleCategory GetCategoryBySampleId(IInputDataProvider host, string id)
        {
            // Only registered providers are searched here, because sample sets are excluded. An
            // unknown id gives null.
            return GetSamples(host, null, false, null, 0).FirstOrDefault(s => s.Id == id)?.Category;
        }

        internal static void EditSampleCategory(IInputDataProvider host, string categoryId)
        {
            var category = GetSampleCategory(host, categoryId);
            if (category == null)
            {
                // An unknown category id throws. A category that is found but has no Edit action
                // does nothing.
                throw new LoggedException("Sample Category is not found by Id: " + categoryId);
            }

            category.Edit?.Invoke();
        }

        internal static ISample[] SearchSamples(IInputDataProvider host, string searchCriteria)
        {
            var result = new List<ISample>();

            // Registered providers' samples match when the search text appears anywhere in their
            // name, ignoring case.
            var categories = GetSamples(host, null, false, null, 0);
            result.AddRange(categories
                .Where(s => s != null && s.Name.IndexOf(searchCriteria, StringComparison.InvariantCultureIgnoreCase) > -1).ToArray());


            // Unlike the other queries, this uses GetDeclaredInputData rather than the processed
            // declared data.
            var defs = ProjectConversionService.GetDataDefinitionsFromDataDescriptions(host.GetDeclaredInputData());

            var sampleSetHost = host as ISampleSetConsumer;
            if (sampleSetHost != null)
            {
                foreach (var sampleProvider in sampleSetHost.SampleSetProviders)
                {
                    // Each sample set is searched only within its first page of 500 samples.
                    var samplesList = sampleProvider.GetSampleList(defs, 500, 0);
                    result.AddRange(samplesList.Where(s => s != null && s.Name.IndexOf(searchCriteria, StringComparison.InvariantCultureIgnoreCase) > -1).ToArray());
                }
            }

            return result.ToArray();
        }

        public void Initialize()
        {
            // Registration order sets the order in which providers are asked in GetSampleData and
            // listed in GetSamples.
            SampleDataRegistration.RegisterSampleProvider(new SampleEntityProvider());
            SampleDataRegistration.RegisterSampleProvider(new FlowSampleEntityProvider());
        }
    }
}
