/*
 * Loads a Silverlight assembly and reports each type marked with either of two auto-register
 * attributes as a SilverComponent. Load must run before Parse. Load first registers the reference
 * directories, so the assembly's own references can be resolved. Parse then scans the types, reads
 * Name and Category from each matching attribute through reflection, and records the type's
 * assembly-qualified name with the component kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TorveNor;
using TorveNor.Utilities;
using TorveNor.Design.Form;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;

using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Services.Statistics;

namespace Decisions.CLI.Host.Utilities
{
    /// <summary>
    /// Parses a silverlight assembly and returns SilverComponent objects for
    /// all of the components/parts in the assemlby.
    /// </summary>
    class SilverlightComponentsParser
    {
        /// <summary>
        /// Attributes are matched on this exact string, so an attribute type with a different
        /// version, culture or key token does not match.
        /// </summary>
        private const string AUTOREGISTER_FORMCOMP_FULLNAME = "TorveNor.Design.AutoRegisterFormComponent, TorveNor.SL, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string AUTOREGISTER_SILVERPART_FULLNAME = "TorveNor.Design.AutoRegisterSilverPart, TorveNor.SL, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        private readonly string assemblyPath;
        private Assembly assembly;
        private string[] referencesDirectories;

        public SilverlightComponentsParser(string assemblyPath, string[] referencesDirectories)
        {
            if (String.IsNullOrEmpty(assemblyPath))
                throw new ArgumentException("assemblyPath cannot be null nor empty", "assemblyPath");
            this.assemblyPath = assemblyPath;
            this.referencesDirectories = referencesDirectories;
        }

        public string AssemblyPath
        {
            get { return assemblyPath; }
        }

        /// <summary>
        /// Loads the assembly.
        /// </summary>
        public void Load()
        {
            // A repeated call on the same instance does nothing, so the assembly is loaded only
            // once.
            if (this.assembly != null)
                return;

            // Registering the directories before loading lets the assembly's dependencies resolve
            // from them.
            SilverlightAssemblyResolverSetup.SetupResolver(referencesDirectories);

            this.assembly = Assembly.LoadFrom(this.assemblyPath);

            if (this.assembly == null)
                throw new Exception(String.Format("assembly '{0}' could not be loaded", assemblyPath));
        }

        /// <summary>
        /// Parses the assembly returning SilverComponent object for every forms component/silver part in the assembly.
        /// </summary>
        public SilverComponent[] Parse()
        {
            // Parse relies on Load having set the assembly and throws if it has not.
            if (this.assembly == null)
                throw new Exception("no assembly was loaded. Call Load method first.");

            List<SilverComponent> result = new List<SilverComponent>();

            // Search for all silverlight components
            var restoreMatchingType = TorveNor.Utilities.AssemblyHandling.MatchingType;
            // This is the TorveNor.Utilities class, not CreateModule's; its setting is changed
            // only for the scan and put back in the finally block, even if GetTypes throws.
            AssemblyHandling.MatchingType = AssemblyMatching.AssemblyName;

            try
            {
                foreach (Type type in this.assembly.GetTypes())
                {
                    // With inherit false, only attributes declared directly on the type count. A
                    // type carrying both attributes yields two entries.
                    foreach (var attr in type.GetCustomAttributes(inherit: false))
                    {
                        if (attr.GetType().AssemblyQualifiedName == AUTOREGISTER_FORMCOMP_FULLNAME)
                        {
                            result.Add(this.GetFormComponent(attr, type));
                        }
                        else if (attr.GetType().AssemblyQualifiedName == AUTOREGISTER_SILVERPART_FULLNAME)
                        {
                            result.Add(this.GetSilverPart(attr, type));
                        }
                    }
                }
            }
            finally
            {
                AssemblyHandling.MatchingType = restoreMatchingType;
            }
            
            return result.ToArray();
        }

        private SilverComponent GetFormComponent(object attr, Type compType)
        {
            var attrType = attr.GetType();

            var c = new SilverComponent();
            // Name and Category are read by property name through reflection, because the
            // attribute object is only known through its type-name string.
            c.Name      = (string)attrType.GetProperty("Name").GetValue(attr, null);
            c.Category  = (string)attrType.GetProperty("Category").GetValue(attr, null);
            // The component's own type name is recorded, not the attribute's.
            c.ClassName = compType.AssemblyQualifiedName;
            c.Type      = ComponentType.FormComponent;
            return c;
        }

        private SilverComponent GetSilverPart(object attr, Type compType)
        {
            var attrType = attr.GetType();

            var c = new SilverComponent();
            c.Name      = (string)attrType.GetProperty("Name").GetValue(attr, null);
            c.Category  = (string)attrType.GetProperty("Category").GetValue(attr, null);
            c.ClassName = compType.AssemblyQualifiedName;
            // This differs from GetFormComponent only in the component kind it sets.
            c.Type      = ComponentType.SilverPart;
            return c;
        }
    }
}
