/*
 * Carries a sample's id, name, category and creation date as a data contract for the sample tree.
 * IsEntity marks samples that are Sample objects. The two static methods fetch samples for the
 * context's input data host and convert each result. One takes a category page through
 * SampleDataRegistration.GetSamples with sample sets included, and the other runs a name search.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ProjectConversion;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    public class SampleForTree
    {
        public SampleForTree() { }

        public SampleForTree(string id, string name, SampleCategory category)
        {
            this.Id = id;
            this.Name = name;
            this.Category = category;
        }

        /// <summary>
        /// Copies every field except IsEntity, which the static methods set afterwards.
        /// </summary>
        public SampleForTree(ISample sample)
        {
            this.Id = sample.Id;
            this.Name = sample.Name;
            this.CreatedOnDate = sample.CreatedOnDate;
            this.Category = sample.Category;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public SampleCategory Category { get; set; }

        [DataMember]
        public DateTime? CreatedOnDate { get; set; }

        [DataMember]
        public bool IsEntity { get; set; }

        internal static SampleForTree[] GetSamplesForTree(MappingContext context, string category, int? limitCount, int pageIndex)
        {
            // Passing true lets a category id that names a sample set return that set's page
            // directly.
            var samples = SampleDataRegistration.GetSamples(context.GetInputDataHost(), category, true, limitCount, pageIndex);
            return samples.Select(s => new SampleForTree(s) { IsEntity = s is Sample }).ToArray();
        }

        internal static SampleForTree[] SearchSamplesForTree(MappingContext context, string searchCriteria)
        {
            var samples = SampleDataRegistration.SearchSamples(context.GetInputDataHost(), searchCriteria);
            return samples.Select(s => new SampleForTree(s) { IsEntity = s is Sample }).ToArray();
        }
    }
}
