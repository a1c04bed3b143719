/*
 * Provides flow steps that lease database entities. In LeaseEntityStep, a type implementing
 * ILeasedEntity is chosen by name, and query parameters plus up to five fields become where
 * conditions filled from the step's input. Run asks DynamicORM to lease one or several matching
 * entities until now plus LeaseTimeSpan. It ends in "Leased Entity" with the entity or entities
 * and a new lease id, or in "No Entity To Lease". LeaseEntitySteps offers lease, renew, release
 * and delete for an entity already in hand, each recorded under the current flow's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.DataBase;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer
{
    [AutoRegisterStep("Lease Entity Step", "Database", "Leasing")]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [Writable]
    public class LeaseEntityStep : AbstractFetchStep
    {
        [PropertyClassification(0, "Type Name", new string[]
        {
            "Entity Fetch Definition"
        })]
        [EmptyStringRule]
    	[SelectStringEditor("AllTypeNames", SelectStringEditorType.DropdownList, true)]
    	public override string TypeName
        {
            // The stored name is checked against the leased types on every read. A name with no
            // matching type is logged, cleared and returned as null, so GetEntityType and the
            // outcome data then see no type.
            get
            {
                if (!string.IsNullOrEmpty(typeName) && GetLeasedType(typeName) == null)
                {
                    new Log(GetType()).Warn("Leased type can not be found by name: " + typeName);
                    typeName = null;
                }
                return typeName;
            }
            set
            {
                this.typeName = value;
                OnTypeChanged();
                OnPropertyChange("TypeName");
                // Field type lookups belong to the previous type, so this name-to-type map is
                // replaced with an empty one on every set.
                fieldTypes = new SyncDictionary<string, Type>();
            }
        }

        [PropertyHidden(true)]
        public string[] AllTypeNames
        {
            // Simple names of all public ILeasedEntity types, sorted. This property's name is the
            // one given to SelectStringEditor on TypeName.
            get
            {
                Type[] types = TypeUtilities.FindAllPublicTypes(typeof(ILeasedEntity), true);
                List<string> resultList = new List<string>();
                foreach (Type type in types)
                {
                    resultList.Add(type.Name);
                }
                return resultList.OrderBy(s => s).ToArray();
            }
        }

        /// <summary>
        /// Matches on the simple type name, so when two leased types in different namespaces share
        /// a name, the first one found is returned. A blank name returns null without scanning.
        /// </summary>
        internal static Type GetLeasedType(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
                return null;
            Type[] types = TypeUtilities.FindAllPublicTypes(typeof(ILeasedEntity), true);
            foreach (Type type in types)
            {
                if (type.Name == typeName)
                {
                    return type;
                }
            }
            return null;
        }

    	protected override Type GetEntityType()
    	{
			return GetLeasedType(this.TypeName);
    	}

        [WritableValue]
        private int leaseCount = 1;

        [PropertyClassification("Lease Setup")]
        public int LeaseCount
        {
            // Values below 1, including 0 and negatives, are raised to 1 and stored back on read.
            get
            {
                if (leaseCount < 1)
                {
                    leaseCount = 1;
                }
                return leaseCount;
            }
            set
            {
                leaseCount = value;
                OnPropertyChange("LeaseCount");
                // OutcomeScenarios is raised too, because its data switches between "Entity" and
                // "Entities" with the count.
                OnPropertyChange("OutcomeScenarios");
            }

        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Without a resolved type, the "Leased Entity" outcome carries no data
                // description. With one, it describes the leased value, named "Entities" when
                // leaseCount is not 1 (e.g. 3) and "Entity" when it is 1, plus the string LeaseId;
                // these names match the keys Run puts in its result.
                if (GetEntityType() == null)
                {
                    return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData("No Entity To Lease"),
                        new OutcomeScenarioData("Leased Entity")
                    };
                }
                else
                {
                    return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData("No Entity To Lease"),
                        new OutcomeScenarioData("Leased Entity", new DataDescription[] {
                             new DataDescription(new QuameVex(GetEntityType()), leaseCount != 1 ? "Entities" : "Entity", leaseCount != 1, false, true),
                             new DataDescription(typeof(string), "LeaseId")
                        })
                    };
                }
            }
        }

        DynamicORM orm = new DynamicORM();

        public override ResultData Run(StepStartData data)
        {
            List<FieldWhereCondition> fieldCriteria = new List<FieldWhereCondition>();

            // check the condition
            QueryParameters[] typeFieldParams = GetQueryParameters();
            // Each query parameter becomes a where condition on the mapped field name, with its
            // value read from the input data under the parameter's alias. A missing alias gives a
            // null value rather than an error.
            if (typeFieldParams != null && typeFieldParams.Length > 0)
            {
                foreach (QueryParameters fieldParm in typeFieldParams)
                {
                    string fieldName = GetFieldName(fieldParm.FieldName);
                    fieldCriteria.Add(new FieldWhereCondition(fieldName, fieldParm.MatchCriteria,
                        (data.Data.ContainsKey(fieldParm.Alias)) ? data.Data[fieldParm.Alias] : null)
                    {
                        FieldConverter = GetConverterOfField(fieldParm.FieldName),
                    });
                }
            }

            // The five fixed fields work the same way, except the input value is looked up under
            // the field's own name instead of an alias. Blank fields are skipped.
            if (!string.IsNullOrWhiteSpace(field1))
            {
                string fieldName = GetFieldName(field1);
                fieldCriteria.Add(new FieldWhereCondition(fieldName, field1MatchType,
                    (data.Data.ContainsKey(this.field1)) ? data.Data[this.field1] : null)
                {
                    FieldConverter = GetConverterOfField(this.field1),
                }
                );
            }
            if (!string.IsNullOrWhiteSpace(field2))
            {
                string fieldName = GetFieldName(field2);
                fieldCriteria.Add(new FieldWhereCondition(fieldName, field2MatchType,
                    (data.Data.ContainsKey(this.field2)) ? data.Data[this.field2] : null)
                {
                    FieldConverter = GetConverterOfField(this.field2),
                });
            }
            if (!string.IsNullOrWhiteSpace(field3))
            {
                string fieldName = GetFieldName(field3);
                fieldCriteria.Add(new FieldWhereCondition(fieldName, field3MatchType,
                    (data.Data.ContainsKey(this.field3)) ? data.Data[this.field3] : null)
                {
                    FieldConverter = GetConverterOfField(this.field3),
                });
            }
            if (!string.IsNullOrWhiteSpace(field4))
            {
                string fieldName = GetFieldName(field4);
                fieldCriteria.Add(new FieldWhereCondition(fieldName, field4MatchType,
                    (data.Data.ContainsKey(this.field4)) ? data.Data[this.field4] : null)
                {
                    FieldConverter = GetConverterOfField(this.field4),
                });
            }
            if (!string.IsNullOrWhiteSpace(field5))
            {
                string fieldName = GetFieldName(field5);
                fieldCriteria.Add(new FieldWhereCondition(fieldName, field5MatchType,
                    (data.Data.ContainsKey(this.field5)) ? data.Data[this.field5] : null)
                {
                    FieldConverter = GetConverterOfField(this.field5),
                });
            }
            // A new sequential GUID is this run's lease id and is returned as LeaseId. The lease
            // lasts until now plus LeaseTimeSpan, five minutes by default.
            string instanceId = SequentialGuid.NewGuid().ToString();
            // A count of exactly 1 takes the single-entity lease, where null means nothing was
            // leased. Any other count takes the multi-entity call with leaseCount passed on, and a
            // result that fails IsNotEmpty gives the same no-entity outcome.
            if (leaseCount == 1)
            {
                ILeasedEntity leasedEntity = orm.GetLeasedEntity(this.GetEntityType(), instanceId, LeaseEntitySteps.GetProcessName(),
                            fieldCriteria.ToArray(),
                            DateUtilities.Now().Add(LeaseTimeSpan));
                if (leasedEntity != null)
                {
                    return new ResultData("Leased Entity", new KeyValuePair<string, object>("Entity", leasedEntity), new KeyValuePair<string, object>("LeaseId", instanceId));
                }
                return new ResultData("No Entity To Lease");

            }
            else
            {
                ILeasedEntity[] leasedEntitys = orm.GetLeasedEntities(this.GetEntityType(), instanceId, LeaseEntitySteps.GetProcessName(),
                           fieldCriteria.ToArray(),
                           DateUtilities.Now().Add(LeaseTimeSpan), leaseCount);
                if (leasedEntitys.IsNotEmpty())
                {
                    return new ResultData("Leased Entity", new KeyValuePair<string, object>("Entities", leasedEntitys), new KeyValuePair<string, object>("LeaseId", instanceId));
                }
                return new ResultData("No Entity To Lease");
            }
        }

        #region LeaseParms

        /// <summary>
        /// Lease length that Run adds to DateUtilities.Now; defaults to five minutes.
        /// </summary>
        [WritableValue]
        private TimeSpan leaseTimeSpan = TimeSpan.FromMinutes(5);

        [PropertyClassification("Lease Setup")]
        public TimeSpan LeaseTimeSpan
        {
            get { return leaseTimeSpan; }
            set { leaseTimeSpan = value; }
        }

        #endregion

        public override bool ShowExtension
        {
            get { return false; }
        }

        #region Misc.

        public override ValidationIssue[] GetValidationIssues()
        {
            return base.GetValidationIssues();
        }

        #endregion

    }

    [AutoRegisterMethodsOnClass(true, "Database", "Leasing")]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    public static class LeaseEntitySteps
    {
        /// <summary>
        /// One DynamicORM shared by all the static lease helpers below.
        /// </summary>
        static DynamicORM orm = new DynamicORM();
        [ExcludeMethodOnAutoRegister]
        public static string GetProcessName()
        {
            // Every lease call records this name: the name of the flow the current engine is
            // tracking, or "Unknown" when there is no current engine.
            if (FlowEngine.CurrentEngine != null)
                return FlowEngine.CurrentEngine.CurrentTrackingData.GetFlow().Name;
            return "Unknown";
        }

        /// <summary>
        /// This will try to set a lease on the given entity. It will return the lease ID, if the entity is succesfully leased
        /// </summary>
        public static string TryLeaseEntity(object entity, TimeSpan forHowLong)
        {
            // A null or non-leased entity throws LoggedException. A leased entity that is not also
            // IORMEntity throws InvalidCastException at the cast below.
            ILeasedEntity leasableEntity = entity as ILeasedEntity;

            if (leasableEntity == null)
            {
                throw new LoggedException("Entity null or not a leased entity");
            }

            // The new id is returned only when DynamicORM reports the lease as set; otherwise the
            // result is null.
            string instanceId = SequentialGuid.NewGuid().ToString();

            if (orm.LeaseEntity(leasableEntity.GetType(), ((IORMEntity)leasableEntity).GetPrimaryKeyValue(), instanceId, LeaseEntitySteps.GetProcessName(),
                DateUtilities.Now().Add(forHowLong)))
            {
                return instanceId;
            }

            return null;

        }

        public static bool RenewLeaseEntity(object entity, string leaseId, TimeSpan forHowLong)
        {
            // The lease is found by its id for the entity's runtime type and extended to now plus
            // forHowLong. The returned flag is DynamicORM's result.
            return orm.RenewLease(entity.GetType(), leaseId, LeaseEntitySteps.GetProcessName(), DateUtilities.Now().Add(forHowLong));
        }

        public static void ReleaseLease(object entity, string leaseId, TimeSpan forHowLong, ReleaseLeaseBehavior releaseBehavior)
        {
            // Releases by lease id and the entity's runtime type, passing releaseBehavior to
            // DynamicORM.
            orm.ReleaseLease(entity.GetType(), leaseId, LeaseEntitySteps.GetProcessName(), releaseBehavior);
        }

        public static void DeleteLeasedEntity(object entity, bool hardDelete = true)
        {
            // Requires a BaseORMEntity and throws LoggedException for anything else, null
            // included.
            BaseORMEntity leasableEntity = entity as BaseORMEntity;

            if (leasableEntity == null)
            {
                throw new LoggedException("Entity null or not an ORM Entity");
            }

            orm.Delete(leasableEntity, hardDelete);
        }
    }
}
