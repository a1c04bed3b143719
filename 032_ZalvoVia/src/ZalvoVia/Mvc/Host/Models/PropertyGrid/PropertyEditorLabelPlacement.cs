/*
 * Enumerates label positions; Unspecified comes last and is distinct from None, which is zero.
 */
using System.Web;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public enum PropertyEditorLabelPlacement
    { 
        None=0, //default
        Left,
        Top,
        Right,
        Unspecified
    }
}
