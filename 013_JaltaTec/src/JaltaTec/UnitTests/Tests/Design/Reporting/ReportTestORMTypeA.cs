/*
 * Defines a small ORM entity with an id and two text fields that can also be serialized as a data
 * contract, and seeds its table through Initialize.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using System.Runtime.Serialization;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    [DataContract]
    [ORMEntity]
    public class ReportTestORMTypeA : BaseORMEntity, IInitializable
    {
        [ORMPrimaryKeyField]
        [DataMember]
        public string Id { get; set; }

        [ORMField]
        [DataMember]
        public string FirstField { get; set; }

        [ORMField]
        [DataMember]
        public string AdditionalField { get; set; }

        /// <summary>
        /// Stores two rows with fresh GUID ids, each with both fields set to the same text. It does
        /// so only when the table is empty, so repeated initialization adds no duplicates.
        /// </summary>
        public void Initialize()
        {
            ORM<ReportTestORMTypeA> orm = new ORM<ReportTestORMTypeA>();
            if (orm.GetCount() == 0)
            {
                orm.Store(new ReportTestORMTypeA()
                {
                    Id = Guid.NewGuid().ToString(),
                    FirstField = "I am from A",
                    AdditionalField = "I am from A",
                });

                orm.Store(new ReportTestORMTypeA()
                {
                    Id = Guid.NewGuid().ToString(),
                    FirstField = "I am also from A",
                    AdditionalField = "I am also from A",
                });
            }
        }
    }
}
