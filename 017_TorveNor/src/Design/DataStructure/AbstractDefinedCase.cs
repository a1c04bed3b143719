/*
 * Gives each case a numbered id the first time its owning entity is saved, and tags the entity's
 * name with that id. OwningEntitySaving does this work, while BeforeSave only defers to the base
 * class.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.EntityID;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class AbstractDefinedCase : AbstractDefinedFolderExtention
    {
        /// <summary>
        /// Stored through KeyFieldConverter. OwningEntitySaving fills it only while it is null or
        /// empty.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        string caseId;

        public AbstractDefinedCase() { }

        public AbstractDefinedCase(string definitionID) : base(definitionID)
        {
        }

        [PropertyHidden]
        public string CaseId
        {
            get { return caseId; }
            set { caseId = value; }
        }

        public override void OwningEntitySaving(AbstractEntity entity)
        {
            base.OwningEntitySaving(entity);
            if (string.IsNullOrEmpty(CaseId))
            {
                // The case structure is looked up by this type's full name. If it is not found, no
                // id is assigned and the name is left alone.
                CaseDataStructure ds = DataStructureService.GetDataStructureByName(GetType().FullName) as CaseDataStructure;
                if (ds != null)
                {
                    // The next id comes from the entity id service, using the structure's prefix
                    // ("C" when it has none), padded with "0" to the structure's configured
                    // length.
                    caseId = EntityIDService.Instance.GetNextIDFillWithPadChar(new SystemUserContext(), ds.CasePrefix ?? "C", "0", ds.CasePrefixLength);
                    if(entity != null)
                    {
                        // Prefixing only when the name does not already start with the bracketed
                        // id keeps repeated saves from stacking tags. With id X, "Invoice" becomes
                        // "[X] Invoice", and a null or empty name becomes "[X] ".
                        if (String.IsNullOrEmpty(entity.EntityName) || !entity.EntityName.StartsWith($"[{caseId}]"))
                        {
                            entity.EntityName = $"[{caseId}] {entity.EntityName}";
                        }
                    }
                }
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
        }
    }
}
