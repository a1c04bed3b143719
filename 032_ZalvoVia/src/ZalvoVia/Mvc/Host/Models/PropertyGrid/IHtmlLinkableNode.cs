/*
 * Declares link flags for a node, including a write-only temporary-link flag, and read-only
 * information text.
 */
using System.Web;
using TorveNor.Design.Flow.Mapping;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    public interface IHtmlLinkableNode
    {
        bool IsLinked { get; set; }
        bool IsTarget { get; set; }
        bool HasLinkedChildren { get; set; }
        bool IsTemporaryLinked { set; }
        string Information { get; }
    }
}
