/*
 * Flow step that checks a chosen "FieldNames" list against the type named by "TypeName" and warns
 * about columns an upload would need. It uses the same extension unwrapping and
 * "Entity."/"Extension." prefixes as GetFieldNamesStep. It then checks for primary keys, the name
 * field, the folder id and the folder behavior, depending on the type's base classes. The result
 * is the "No Warnings" outcome, or "Warnings" with all messages joined by newlines.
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

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Validate Fields To Include", new string[] { "Database" })]
    public class ValidateFieldWarnings : AbstractImportStep
    {
        public override TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] { new TorveNor.Design.Flow.Mapping.OutcomeScenarioData("No Warnings"),
                                                                                               new TorveNor.Design.Flow.Mapping.OutcomeScenarioData("Warnings", new DataDescription[] { new DataDescription(typeof(string), "Warnings") })
                            }; }
        }

        public override ResultData Run(StepStartData data)
        {
            List<string> warnings = new List<string>();
            // Names are compared exactly, case included, through Contains on the array.
            string[] fieldNames = data["FieldNames"] as string[];
            Type entityType = GetEntityType(data);

            Type mainType = null;
            // For an extension class with ExtensionForTypeAttribute, the checks target the owning
            // entity, and mainType enables the extension-side key check and the "Entity." prefix.
            if (entityType.IsSubclassOf(typeof(AbstractEntityExtensionData)))
            {

                ExtensionForTypeAttribute extTypeForAttribute = entityType.GetCustomAttribute<ExtensionForTypeAttribute>();
                if (extTypeForAttribute != null)
                {
                    mainType = entityType;
                    entityType = extTypeForAttribute.EntityType;
                }
            }

            // The first member carrying the primary-key attribute counts as the key; a type
            // without one gets no key warning.
            DataMemberAccessor pkAccessor = entityType.GetDataMemberAccessorsForClass(true).FirstOrDefault(d => d.GetCustomAttribute<ORMPrimaryKeyFieldAttribute>(true) != null);
            if (pkAccessor != null)
            {
                // For example, a key member named Id is expected as Id for a plain type and as
                // Entity.Id for an extension.
                string pkFieldName = mainType == null ? pkAccessor.Name : "Entity." + pkAccessor.Name;
                if (!fieldNames.Contains(pkFieldName))
                {
                    warnings.Add(pkFieldName + " is not included.  Any uploads will create new entities.");
                }
            }

            if (mainType != null)
            {
                // The extension record's own key is checked separately under the Extension.
                // prefix.
                DataMemberAccessor extPKaccessor = mainType.GetDataMemberAccessorsForClass(true).FirstOrDefault(d => d.GetCustomAttribute<ORMPrimaryKeyFieldAttribute>(true) != null);
                if (extPKaccessor != null)
                {
                    string extensionPKFieldName = "Extension." + extPKaccessor.Name;
                    if (!fieldNames.Contains(extensionPKFieldName))
                    {
                        warnings.Add(extensionPKFieldName + " is not included.  Any uploads will create new entities.");
                    }
                }
            }

            // IsSubclassOf excludes the base class itself, so these checks apply only to derived
            // types, and the member names they test are fixed strings rather than looked up.
            if (entityType.IsSubclassOf(typeof(AbstractEntity)))
            {
                    string nameFieldName =  mainType == null ? "entityName" : "Entity.entityName";
                    if (!fieldNames.Contains(nameFieldName))
                    {
                        warnings.Add(nameFieldName + " is not included.  Any uploads will not have a name.");
                    }
            }

            if (entityType.IsSubclassOf(typeof(AbstractFolderEntity)))
            {
                    string folderFieldName = mainType == null ? "entityFolderID" : "Entity.entityFolderID";
                    if (!fieldNames.Contains(folderFieldName))
                    {
                        warnings.Add(folderFieldName + " is not included.  Any uploads will not be in the right folder.");
                    }
            }

            // Folder behavior is checked only for subclasses of the service layer's Folder type,
            // and it can add a warning alongside the folder id warning.
            if (entityType.IsSubclassOf(typeof(TorveNor.ServiceLayer.Services.Folder.Folder)))
            {
                string folderBehaviorFieldName = mainType == null ? "folderBehaviorType" : "Entity.folderBehaviorType";
                if (!fieldNames.Contains(folderBehaviorFieldName))
                {
                    warnings.Add(folderBehaviorFieldName + " is not included.  Folders will be missing behavior on update.");
                }
            }

            // Warnings appear in check order: keys, then name, then folder, then behavior.
            if (warnings.Count == 0)
            {
                return new ResultData("No Warnings");
            }
            else
            {
                // The output is a single string, so two warnings become two lines.
                return new ResultData("Warnings", new KeyValuePair<string, object>("Warnings", String.Join(Environment.NewLine, warnings.ToArray())));
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Adds FieldNames to the base TypeName input.
                return base.InputData.Concat(new DataDescription[]
                {
                    new DataDescription(typeof (string), "FieldNames",true),
                }).ToArray();
            }
        }
    }
}
