/*
 * Pairs a script load type with relative script paths; the list starts null.
 */
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class ScriptLoader
    {
        public ScriptLoadType ScriptLoadType { get; set; }
        public List<string> RelativeScriptPaths { get; set; }
    }
}
