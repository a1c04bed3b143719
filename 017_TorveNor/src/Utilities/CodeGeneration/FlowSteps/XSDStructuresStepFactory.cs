/*
 * Adds serialize and deserialize flow steps for XSD data structures to the flow toolbox, under the
 * path "User Defined Types" > "XSD Structures" > structure name. GetSubCategories lists the
 * structures whose classes_to_generate_factories is not null and caches each full node path
 * against the structure id. GetStepsInformation reads that cache, so on the same instance it must
 * follow GetSubCategories. Each step id packs the kind, structure id and class name joined by '$'.
 * CreateStep unpacks it, finds the matching native data type in the structure's folder and wraps
 * the resolved type in the serialize or deserialize step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.XML;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	public class XSDStructuresStepFactory : BaseFlowEntityFactory
	{
		/// <summary>
		/// Keyed by the full node path. Lookups pass a different array instance than the one
		/// stored, so they depend on StringArrayComparer to find the entry.
		/// </summary>
		protected Dictionary<string[], string> cachedXSDStructureTypes;

		const string SUB = "User Defined Types", ROOT = "XSD Structures";

		public XSDStructuresStepFactory()
		{
			cachedXSDStructureTypes = new Dictionary<string[], string>(new StringArrayComparer());
		}

		public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
		{
			return new FlowStepToolboxInformation[0];
		}

		public override string[] GetRootCategories(string flowId, string folderId)
		{
			return new[] { SUB };
		}

		/// <summary>
		/// Example: ["User Defined Types"] yields ["XSD Structures"], and ["User Defined Types",
		/// "XSD Structures"] queries the structures. A three-level path whose last node is not "XSD
		/// Structures" yields nothing.
		/// </summary>
		public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
		{
			if (nodes == null)
				return new string[0];
			if (nodes.Length == 1 && nodes[0] != SUB)
				return new string[0];
			if (nodes.Length >= 2 && nodes[1] != ROOT)
				return new string[0];
			if (nodes.Length == 1)
				return new[] { ROOT };

			if (nodes[nodes.Length - 1] == ROOT)
			{
				var orm = new ORM<XSDDataStructure>();
				var xsdStructures = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("classes_to_generate_factories", QueryMatchType.IsNotNull, null) }, false, false);
				var list = new List<string>();
				foreach (var structure in xsdStructures)
				{
					list.Add(structure.EntityName);
					this.cachedXSDStructureTypes[nodes.Concat(new[] { structure.EntityName }).ToArray()] = structure.XsdDataStructureId;
				}
				return list.ToArray();
			}
			return new string[0];
		}

		public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
		{
			if (nodes == null || nodes.Length != 3 || nodes[0] != SUB || nodes[1] != ROOT)
				return new FlowStepToolboxInformation[0];

			var ret = new List<FlowStepToolboxInformation>();

			// The Dictionary indexer throws KeyNotFoundException if GetSubCategories never listed
			// this path on this instance.
			var id = this.cachedXSDStructureTypes[nodes];
			if (!string.IsNullOrEmpty(id))
			{
				var orm = new ORM<XSDDataStructure>();
				var entity = orm.Fetch(id);
				if (entity != null)
				{
					foreach (var className in entity.ClassesToGenerateFactories)
					{
						ret.Add(new FlowStepToolboxInformation(string.Format("Serialize {0}", className), nodes, "serialize$" + entity.XsdDataStructureId + "$" + className));
						ret.Add(new FlowStepToolboxInformation(string.Format("Deserialize {0}", className), nodes, "deserialize$" + entity.XsdDataStructureId + "$" + className));
					}
				}
			}
			return ret.ToArray();
		}

		public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
		{
			// Example: "serialize$abc$Order" splits into the kind, id "abc" and class "Order". A
			// null id becomes an empty string, which splits into one part and so returns null.
			var args = (stepId ?? string.Empty).Split('$');
			if (args.Length < 3)
				return null;

			var id = args[1];
			var className = args[2];
			var orm = new ORM<XSDDataStructure>();
			var entity = orm.Fetch(id);
			if (entity != null)
			{
				var folderId = entity.DataStructuresFolderId;
				var newOrm = new ORM<NativeDataType>();
				var nativeTypes = newOrm.Fetch(new WhereCondition[] {
						new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId),
						new FieldWhereCondition("data_type_name", QueryMatchType.Equals, className)
					}, false, false);

				// The native type must share the structure's folder and have the class name; only
				// the first match is used.
				if (nativeTypes == null || nativeTypes.Length == 0)
				{
					throw new LoggedException("Invalid Class Name for XSD Data Structure");
				}

				var type = TypeUtilities.FindTypeByFullName(nativeTypes[0].DataTypeFullName, throwExceptionOnNullTypeName: true);

				// The prefix includes the '$', so "xml_serialize$..." ids, which also split into
				// three parts, fall through to null here.
				if (stepId.StartsWith("serialize$"))
				{
					return (new XSDSerializeStep(new QuameVex(type)));
				}
				else if (stepId.StartsWith("deserialize$"))
				{
					return (new XSDDeserializeStep(new QuameVex(type)));
				}
			}

			return null;
		}

		public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
		{
			return new FlowStepToolboxInformation[0];
		}
	}
}
