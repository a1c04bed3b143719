/*
 * Defines four node kinds: a category and three kinds of data.
 */
using System.Web;
using System.Web.UI;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public enum MergeEditorNodeType { Category, Data, DynamicData, CalculatedData }
}
