/*
 * A named output scenario saved through the ORM, whose output DataDeclarations are linked through
 * the output_scenario_data_join table. Dirty tracking also covers the linked declarations, so
 * changing a declaration marks the scenario dirty. Read and Save write the declaration list to the
 * writable stream under "dataOutputs", and CloneData copies the scenario together with copies of
 * each declaration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class OutputScenario : BaseORMEntity, IWritable, ICloneableData
    {
        /// <summary>
        /// Joins scenarios to declarations through output_scenario_data_join, on output_scenario_id
        /// and data_declaration_id. TableRenamedFrom gives the join table's previous name.
        /// </summary>
        private readonly ORMManyToManyRelationship<DataDeclaration> dataOutputs = new ORMManyToManyRelationship<DataDeclaration>("output_scenario_data_join", "output_scenario_id", "data_declaration_id", true, true, false)
        {
            TableRenamedFrom = "output_scenario_data_declaration_join",
            CascadingDelete = true,
            DeleteOrphans = true
        };

        [ORMPrimaryKeyField]
        [WritableValue]
        string outputScenarioId;

        [ORMField]
        [WritableValue]
        string name;

        /// <summary>
        /// Returns true when the scenario itself, or any linked declaration returned by GetItems,
        /// is dirty. When GetItems returns null, only the scenario's own state counts.
        /// </summary>
        public override bool IsDirty()
        {
            if (base.IsDirty())
            {
                return true;
            }

            IORMEntity[] items = this.dataOutputs.GetItems();
            if (items != null)
            {
                return items.Any(i => i.IsDirty());
            }

            return false;
        }

        #region DataMembers

        [DataMember]
        public string OutputScenarioId
        {
            get
            {
                return this.outputScenarioId;
            }
            set
            {
                this.outputScenarioId = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        [DataMember]
        public DataDeclaration[] DataOutputs
        {
            get
            {
                return this.dataOutputs.Items;
            }
            set
            {
                this.dataOutputs.Items = value;
            }
        }

        #endregion

        #region IWritable Members

        void IWritable.Read(ReadStream stream)
        {
            // Replaces the whole declaration list with the stream value; it does not merge with
            // the current list.
            this.dataOutputs.Items = stream.GetValue<DataDeclaration[]>("dataOutputs");
        }

        void IWritable.Save(WriteStream stream)
        {
            stream.Add("dataOutputs", this.dataOutputs.Items);
        }

        #endregion

        #region ICloneableData Members
        
        /// <summary>
        /// The clone gets the name but not the id, so it starts with a null OutputScenarioId. Its
        /// declarations come from DataDeclaration.CloneData, so they too have null ids and an index
        /// of 0, and they share their editor attribute objects with the originals.
        /// </summary>
        public object CloneData()
        {
            var result = new OutputScenario();
            result.name = name;

            var declarations = new List<DataDeclaration>();

            foreach (DataDeclaration declaration in this.dataOutputs)
            {
                declarations.Add((DataDeclaration)declaration.CloneData());
            }

            result.DataOutputs = declarations.ToArray();
            return result;
        }

        #endregion
    }
}
