/*
 * Flow step that lists the exportable field names of the type named by "TypeName" and returns them
 * sorted as the "FieldNames" output. A member is listed only when it carries an ORM field or
 * primary-key attribute, has a simple data type, and is not stored through an EncryptedConverter.
 * For extension-data types, the owning entity's members get an "Entity." prefix and the
 * extension's own members an "Extension." prefix, the forms that ExportToCSV and
 * ValidateFieldWarnings expect.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Get Field Names", new string[] { "Database" })]
    public class GetFieldNamesStep : AbstractImportStep
    {
        public override TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] { new TorveNor.Design.Flow.Mapping.OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(string), "FieldNames", true) }) }; }
        }

        public override ResultData Run(StepStartData data)
        {
            List<string> fieldNames = new List<string>();
            Type entityType = GetEntityType(data);

            Type mainType = null;
            // This is the same unwrapping as in the export: only extension classes with
            // ExtensionForTypeAttribute switch entityType to the extended entity, and mainType
            // then marks the extension.
            if (entityType.IsSubclassOf(typeof(AbstractEntityExtensionData))){
                
                ExtensionForTypeAttribute extTypeForAttribute = entityType.GetCustomAttribute<ExtensionForTypeAttribute>();
                if (extTypeForAttribute != null)
                {
                    mainType = entityType;
                    entityType = extTypeForAttribute.EntityType;
                }
            }

            foreach (DataMemberAccessor dma in entityType.GetDataMemberAccessorsForClass(true))
            {
                if ((dma.GetCustomAttribute<ORMFieldAttribute>(true) != null || dma.GetCustomAttribute<ORMPrimaryKeyFieldAttribute>(true) != null) && dma.DataType.IsSimpleType())
                {
                    // Encrypted fields are left out, so their values can never be picked for
                    // export.
                    if (dma.GetCustomAttribute<ORMFieldAttribute>(true) != null && dma.GetCustomAttribute<ORMFieldAttribute>(true).GetConverter(dma) is EncryptedConverter)
                    {
                        // It's encrypted ... we don't want to allow this at all!
                        continue;
                    }

                    // Plain types keep bare names, while extension types prefix them; for example,
                    // a member Code becomes Entity.Code.
                    if (mainType != null)
                    {
                        fieldNames.Add("Entity." + dma.Name);
                    }
                    else
                    {
                        fieldNames.Add(dma.Name);
                    }

                }
            }

            if (mainType != null)
            { // add extension data properties too
                // The extension's members pass through the same attribute, simple-type and
                // encryption filters.
                foreach (DataMemberAccessor dma in mainType.GetDataMemberAccessorsForClass(true))
                {
                    if ((dma.GetCustomAttribute<ORMFieldAttribute>(true) != null || dma.GetCustomAttribute<ORMPrimaryKeyFieldAttribute>(true) != null) && dma.DataType.IsSimpleType())
                    {
                        if (dma.GetCustomAttribute<ORMFieldAttribute>(true) != null && dma.GetCustomAttribute<ORMFieldAttribute>(true).GetConverter(dma) is EncryptedConverter)
                        {
                            // It's encrypted ... we don't want to allow this at all!
                            continue;
                        }

                        fieldNames.Add("Extension." + dma.Name);
                    }
                }
            }
            // Sorting groups the prefixed names, and every Entity. name comes before every
            // Extension. name.
            fieldNames.Sort();

            // The names are returned as a string array, the shape that ExportToCSV and
            // ValidateFieldWarnings read from their FieldNames input.
            return new ResultData("Done", new KeyValuePair<string, object>("FieldNames", fieldNames.ToArray()));
        }
    }
}
