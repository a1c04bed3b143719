/*
 * Provides a data-contract test entity with an id and name, a report data source that serves two
 * fixed instances, and a fetcher that resolves entities by id. The fetcher searches the data
 * source's static Entities array, so changing that array changes what both the report and the
 * fetcher see. Initialize registers a fresh fetcher with PlatformEntityFetcher.Instance for
 * TestCustomEntity. Lookups by an unknown id return a placeholder instead of null.
 */
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace JaltaTec.UnitTests.Tests.Services.EntityDetails
{
    [DataContract]
    public class TestCustomEntity : IPlatformEntity, IPlatformEntityDetailsProvider
    {
        [DataMember]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [DataMember, IncludePropertyInEntityDetails]
        public string Name { get; set; }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new EditObjectAction(typeof(TestCustomEntity), "Edit", "", "Edit",
                    () => this,
                    (AbstractUserContext u, object obj) => { })
            };
        }

        public string GetEntityDescription()
        {
            return "TestCustomEntity-Description";
        }

        public string GetEntityShortName()
        {
            return "TestCustomEntity";
        }

        public PlatformEntityDetails GetDetails()
        {
            // The initializer runs after the constructor, so these two strings replace whatever
            // name and description the constructor derived from the entity.
            return new PlatformEntityDetails(this)
            {
                EntityName = "Can Override Name in Details?",
                EntityDescription = "Can Override Description in Details?"
            };
        }
    }

    [AutoRegisterReportElement("Test Custom Entities", "Infrastructure")]
    public class TestCustomEntityDataSource : ObjectCustomDataSource<TestCustomEntity>
    {
        /// <summary>
        /// This array is static and settable, so it is shared by every data source and fetcher
        /// instance, and a test that replaces it changes the lookups.
        /// </summary>
        public static TestCustomEntity[] Entities { get; set; } = new TestCustomEntity[]
        {
            new TestCustomEntity() { Id = "1", Name = "First" },
            new TestCustomEntity() { Id = "2", Name = "Second" },
        };

        public override bool FlattenRelatedObjects => false;

        public override object[] GetObjectsForReport()
        {
            // A TestCustomEntity[] is already an object[] through array covariance, so this cast
            // returns the same array rather than null.
            return Entities as object[];
        }
    }

    public class TestCustomEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            foreach (var entity in TestCustomEntityDataSource.Entities)
            {
                if (entity.Id == id)
                {
                    return entity;
                }
            }
            // Ids with no match, for example "3", yield a new entity named "Unknown" carrying that
            // id, so callers never receive null.
            return new TestCustomEntity() { Id = id, Name = "Unknown" };
        }

        public void Initialize()
        {
            // A new fetcher instance is registered rather than this one, so the registered object
            // carries no state from the caller.
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(TestCustomEntity), new TestCustomEntityFetcher());
        }
    }
}
