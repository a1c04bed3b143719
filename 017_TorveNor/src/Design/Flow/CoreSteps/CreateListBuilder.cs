/*
 * Resolves a flow step's chosen data type to a companion list-builder class, generating and
 * compiling that class on demand when it does not exist yet, and exposes a new instance of it as
 * the step's "List" output. EnsureType is the shared path: the ListType setter, ReadComplete,
 * OutcomeScenarios, Run and GetExportEntities all call it, so any of them may trigger code
 * generation. The only state is the persisted type selection; the resolved Type is looked up again
 * on every call rather than cached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Design.DataStructure;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProviderAttribute(null, "flow step images|list.svg")]
    [AutoRegisterStep("Create List Builder", "Data", "List", "List Builder")]
    [Writable]
    public class CreateListBuilder : ISyncStep, IDataProducer, IReadComplete, IExportable
    {

        /// <summary>
        /// Persisted element-type selection; when null, every dependent member falls back to a
        /// plain "Done" outcome that carries no data.
        /// </summary>
        [WritableValue]
        private DecisionsType typeName;
        public DecisionsType ListType
        {
            get { return typeName; }
            // Assigning a type resolves or generates its builder at once, so the compiled class
            // exists before the step is designed against or run.
            set
            {
                typeName = value;
                EnsureType();
            }
        }


        /// <summary>
        /// Returns the builder type for the selected element type, or null when no type is selected
        /// or the native type cannot be found. For a native name such as Shop.Order it first looks
        /// for Shop.OrderListBuilder; only if that is missing does it generate source, compile it
        /// and look the name up again.
        /// </summary>
        private Type EnsureType()
        {
            if (typeName == null)
            {
                return null;
            }
            Type isType = TypeUtilities.FindTypeByFullName(typeName.GetNativeTypeName() + "ListBuilder", true);
            if (isType == null)
            {
                Type js = TypeUtilities.FindTypeByFullName(typeName.GetNativeTypeName(), true);
                if (js == null)
                {
                    return null;
                }
                else
                {
                    // The generated class lives in the element type's namespace and derives from
                    // KeyedListBuilder when the element implements IORMEntity, otherwise from
                    // ListBuilder; for Shop.Order that yields "public class OrderListBuilder :
                    // ...KeyedListBuilder<Shop.Order>{}".
                    String cs = "\r\nnamespace " + js.Namespace + " {\r\n" +
                        "   [TorveNor.ServiceLayer.Utilities.AutoRegisterNativeTypeAttribute]\r\n" +
                        "   public class " + js.Name + "ListBuilder : " +
       (typeof(IORMEntity).IsAssignableFrom(js) ? "TorveNor.Design.Flow.CoreSteps.KeyedListBuilder" : "TorveNor.Design.Flow.CoreSteps.ListBuilder")
       + "<" + js.FullName + ">{}\r\n}";
                    try
                    {
                        // Synchronous compile-and-load is switched on only around this call so the
                        // lookup at the end can see the new assembly; the finally block switches
                        // it off again even when compilation throws.
                        CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = true;
                        ICodeBucketService service = CodeBucketService.Instance;
                        service.AddOrUpdateCodeBucket(new SystemUserContext(), "ListBuilder", new FileData[] {
                            new FileData(js + "ListBuilder", Encoding.UTF8.GetBytes(cs))
                        }, new AbstractAssemblyReference[0]);
                    }
                    finally
                    {
                        CodeBucketHelper.ForceCompileAndLoadAssemblyInSync = false;
                    }
                }


            }
            // Still null here if compilation did not produce a type with the expected name.
            return TypeUtilities.FindTypeByFullName(typeName.GetNativeTypeName() + "ListBuilder", true);
        }
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                Type t = EnsureType();
                if (t == null)
                {
                    // Without a resolvable builder the outcome declares no data, so downstream
                    // steps get no "List" value.
                    return new OutcomeScenarioData[] {
                        new OutcomeScenarioData("Done")
                    };
                }

                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData("Done", new DataDescription[] {
                        new DataDescription(t, "List")
                    })
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            Type t = EnsureType();
            if (t != null)
            {
                // Creates an empty builder through its parameterless constructor; the generated
                // classes declare no constructor, so they get the default one.
                Object o = Activator.CreateInstance(t);
                return new ResultData("Done",
                    new KeyValuePair<String, Object>("List", o)
                    );
            }
            return new ResultData("Done");

        }

        /// <summary>
        /// Resolves, and if needed generates, the builder again; when typeName is filled in
        /// directly rather than through ListType, this is what triggers EnsureType.
        /// </summary>
        public void ReadComplete()
        {
            EnsureType();
        }

        /// <summary>
        /// The incoming entities are not consulted; the result holds at most one entity, the
        /// defined data structure behind the selected type, and is empty when the builder cannot be
        /// resolved or the structure is not a DefinedDataStructure.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>();
            IORMEntity toExport = null;
            if (EnsureType() != null)
            {
                AbstractDataType dataType = DataStructureService.GetDataStructureByName(typeName.GetNativeTypeName());
                if (dataType != null)
                {
                    DefinedDataStructure ds = dataType as DefinedDataStructure;
                    if (ds != null)
                    {
                        toExport = ds;
                    }
                }
            }
            if (toExport != null)
            {
                result.Add(toExport);
            }
            return result.ToArray();
        }
    }
}
