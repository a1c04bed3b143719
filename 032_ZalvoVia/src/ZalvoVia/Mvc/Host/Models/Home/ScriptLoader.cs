/*
 * Pairs a script load type with the relative paths of the scripts to load.
 */
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class ScriptLoader
    {
        public ScriptLoadType ScriptLoadType{ get; set; }
        public List<string> RelativeScriptPaths { get; set; }
    }
}
