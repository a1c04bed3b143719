/*
 * Pairs a grid editor model with a context provider node and a flag for edit mode.
 */
using System.Web;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models
{
	public class DynamicGridRowEditorModel
	{
		public DynamicGridEditorModel GridEditorModel { get; set; }
		public ContextProviderNodeModel ContextProviderNode { get; set; }
		public bool IsEdit { get; set; }
	}
}
