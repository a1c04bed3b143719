/*
 * Exposes the files in the modules' MvcScripts folders. The last instance constructed is kept in a
 * static field so GetScripts can list those files without an instance, and GetScripts returns an
 * empty sequence before any instance exists.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Immutable;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor;
using TorveNor.ServiceLayer;

namespace RalroRel.Helpers
    {
    public class ModuleScriptsLoader : ModuleResourceLoader
        {
        private static ModuleScriptsLoader LastInstance = null;
        public ModuleScriptsLoader() : base("MvcScripts")
            {
            LastInstance = this;
            }

        public static IEnumerable<string> GetScripts()
            {
            if (LastInstance != null)
                {
                return LastInstance.GetFiles();
                }
            return Array.Empty<string>();
            }
        }
    }
