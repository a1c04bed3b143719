/*
 * Carries the state of a dynamic grid editing request: context ids, grid and form ids, selected
 * columns and rows, inline-edit values, sort and group settings. It also carries a serialized type
 * that GetDecisionsType turns into a DecisionsType.
 */
using TorveNor.Design.Flow.Mapping;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Models
{
	public class DynamicGridEditorModel
	{
		public string EditingContextId { get; set; }
		public string EntityId { get; set; }

		public string ContextIDForProcessedData { get; set; }

		public string ContextIDForFormData { get; set; }

		public string GridInstanceId { get; set; }
		public string[] SelectedColumns { get; set; }

		public string SerializedTypeName { get; set; }

		public bool IsDecisionsDefinedType { get; set; }

		public string EntityIDField { get; set; }

		public string CurrentRowId { get; set; }

		public string FormId { get; set; }

		public string FlowTrackingId { get; set; }

		public string ComponentId { get; set; }

		public string DataGridMode { get; set; }

		public int[] SelectedRowIndexs { get; set; }

		public bool IsInlineEdit { get; set; }

		public string EditingColumnName { get; set; }

		public string EditingColumnValue { get; set; }

		public string SortBy { get; set; }

		public string GroupBy { get; set; }

		private DecisionsType _decisionsType = null;
		/// <summary>
		/// Deserializes the HTML-decoded SerializedTypeName as DecisionsDefinedType or QuameVex
		/// depending on IsDecisionsDefinedType, then caches the result. Later changes to either
		/// property do not affect a cached value, and a null result is recomputed on the next call.
		/// </summary>
		public DecisionsType GetDecisionsType()
		{
			if (_decisionsType == null)
			{
				if (IsDecisionsDefinedType)
				{
					_decisionsType = JsonConvert.DeserializeObject<DecisionsDefinedType>(System.Web.HttpUtility.HtmlDecode(SerializedTypeName));
				}
				else
				{
					_decisionsType = JsonConvert.DeserializeObject<QuameVex>(System.Web.HttpUtility.HtmlDecode(SerializedTypeName));
				}
			}
			return _decisionsType;
		}
        public string ControllerComponentID { get; set; }
        public string ControllerComponentItemID { get; set; }
	}
}
