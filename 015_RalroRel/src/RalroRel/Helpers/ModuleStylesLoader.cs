/*
 * Exposes the files in the modules' MvcStyles folders. The last instance constructed is kept in a
 * static field so GetStyles can list those files without an instance, and GetStyles returns an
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
    public class ModuleStylesLoader : ModuleResourceLoader
        {
        private static ModuleStylesLoader LastInstance = null;
        public ModuleStylesLoader() : base("MvcStyles")
            {
            LastInstance = this;
            }

        public static IEnumerable<string> GetStyles()
            {
            if (LastInstance != null)
                {
                return LastInstance.GetFiles();
                }
            return Array.Empty<string>();
            }
        }
    }
