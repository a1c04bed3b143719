/*
 * A plain property bag of expected values for an element registration: its name, ExpectedRenameTo,
 * folder id, behavior type name, element types, tags and input data descriptions, all set through
 * initializers.
 */
using JaltaTec.UnitTests.Tests.Design.Rule;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services.ConfigurationStorage
{
    public class ElementRegistrationAssertInfo
    {
        public string Name { get; set; }
        public string ExpectedRenameTo { get; set; }
        public string FolderId { get; set; }
        public string BehaviorTypeName { get; set; }
        /// <summary>
        /// Array properties default to null, so anything comparing against them must handle an
        /// unset value.
        /// </summary>
        public ElementType[] ElementTypes { get; set; }
        public string[] Tags { get; set; }
        public DataDescription[] InputData { get; set; }
    }
}
