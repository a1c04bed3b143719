/*
 * Flow step that exports the stored entities of the type named by "TypeName" into a CSV file,
 * returned as "SampleFile". The "FieldNames" input fixes the columns and their order: a header row
 * comes first, then one row per entity, with each value escaped by CSV quoting rules.
 * Extension-data types are unwrapped to their owning entity. Field names prefixed "Entity." or
 * "Extension." choose which of the two objects a column is read from, matching the names produced
 * by GetFieldNamesStep.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Export Entities to CSV", new string[] { "Database" })]
    public class ExportToCSV : AbstractImportStep, IDataConsumer
    {
        public override TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] { new TorveNor.Design.Flow.Mapping.OutcomeScenarioData("Done", new DataDescription[] {new DataDescription(typeof(FileData), "SampleFile") }) }; }
        }

        // One ORM instance is created with each step object and reused across its runs.
        DynamicORM orm = new DynamicORM();

        public override ResultData Run(StepStartData data)
        {
            StringBuilder sb = new StringBuilder();
            Type entityType = GetEntityType(data);
            // The fetch uses the type as named, so for an extension type the rows are extension
            // records, which are unwrapped per row below.
            IORMEntity[] entities = orm.Fetch(entityType,false, false);
            string[] fieldNames = data["FieldNames"] as string[];
            // A comma follows each name that differs from the last one in the list; the rows below
            // use the same test.
            string lastFieldName = fieldNames.LastOrDefault();

            foreach (string fieldName in fieldNames)
            {
                sb.Append(fieldName);
                if (fieldName != lastFieldName)
                {
                    sb.Append(",");
                }
            }
            sb.AppendLine();

            Type mainType = null;
            // For an extension-data class carrying ExtensionForTypeAttribute, mainType keeps the
            // extension type and entityType switches to the entity it extends, so columns can be
            // read from either object. Without the attribute, the type is exported as a plain
            // entity.
            if (entityType.IsSubclassOf(typeof(AbstractEntityExtensionData)))
            {
                ExtensionForTypeAttribute extTypeForAttribute = entityType.GetCustomAttribute<ExtensionForTypeAttribute>();
                if (extTypeForAttribute != null)
                {
                    mainType = entityType;
                    entityType = extTypeForAttribute.EntityType;
                }
            }
            // Accessors are gathered once per export and searched by name for each cell.
            DataMemberAccessor[] entityDataMemberAccessors = (entityType.GetDataMemberAccessorsForClass(true));
            DataMemberAccessor[] extensionDataMemberAccessors = null;
            if (mainType != null)
            {
                extensionDataMemberAccessors = (mainType.GetDataMemberAccessorsForClass(true));
            }

            foreach (IORMEntity entity in entities)
            {
                object entityObject = entity;
                object extensionObject = null;
                if (mainType != null)
                { // extension data needs to pull the actual entity our to a seperate instance
                    extensionObject = entity;
                    entityObject = (entityObject as AbstractEntityExtensionData).GetEntity();
                }
                // Rows whose entity cannot be resolved are skipped entirely, with no empty line
                // written for them.
                if (entityObject == null) continue;
                
                foreach (string fieldName in fieldNames)
                {
                    string useFieldName = fieldName;
                    object fromObject = null;
                    DataMemberAccessor accessor = null;
                    // For example, Entity.entityName is looked up as entityName among the owning
                    // entity's accessors.
                    if (fieldName.StartsWith("Entity."))
                    {
                        fromObject = entityObject;
                        // by convention, throw away the extra part after Entity. period to match with existing data table fields
                        useFieldName = fieldName.Split('.').LastOrDefault();
                        accessor = entityDataMemberAccessors.FirstOrDefault(d => d.Name == useFieldName);
                    }
                    else if (fieldName.StartsWith("Extension."))
                    {
                        // Extension columns are read from the extension record itself rather than
                        // from the owning entity.
                        fromObject = extensionObject;
                        useFieldName = fieldName.Split('.').LastOrDefault();
                        accessor = extensionDataMemberAccessors.FirstOrDefault(d => d.Name == useFieldName);               
                    }
                    else
                    {
                        // Unprefixed names are matched whole against the entity's accessors.
                        accessor = entityDataMemberAccessors.FirstOrDefault(d => d.Name == useFieldName);
                        fromObject = entityObject;
                    }
                    // Any name with no matching accessor stops the whole export with a
                    // LoggedException.
                    if (accessor == null)
                    {
                        throw new LoggedException("could not find field " + fieldName);
                    }

                    object propertyValue = accessor.GetValue(fromObject);
                    // A null value leaves the cell empty, but the cell still gets its separator.
                    if (propertyValue != null)
                    {
                        string val = propertyValue.ToString();
                        bool putInQuotes = false;
                        // A value containing a quote is both doubled and wrapped, so 5"x is
                        // written as "5""x".
                        if (val.Contains("\""))
                        { // replace existing double quotes with double double quotes (CSV convention)
                            putInQuotes = true;
                            val = val.Replace("\"", "\"\"");
                        }
                        else if (val.Contains(",") || val.Contains("\r") || val.Contains("\n"))
                        { // csv requires surrounding quotes when containing comma (delimiter) and line breaks
                            putInQuotes = true;
                        }
                        if (putInQuotes)
                        {
                            val = "\""+val+"\"";
                        }
                        sb.Append(val);
                    }
                    if (fieldName != lastFieldName)
                    {
                        sb.Append(",");
                    }
                }
                sb.AppendLine();
            }
            // The CSV text is encoded as UTF-8 and returned as data.csv under the "SampleFile" key
            // declared in OutcomeScenarios.
            return new ResultData("Done", new KeyValuePair<string, object>("SampleFile", new FileData("data.csv", Encoding.UTF8.GetBytes(sb.ToString()))));
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Extends the base TypeName input with FieldNames, which Run reads as a string
                // array.
                return base.InputData.Concat(new DataDescription[]
                {
                    new DataDescription(typeof (string), "FieldNames",true),
                }).ToArray();
            }
        }
    }
}
