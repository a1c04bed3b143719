/*
 * Hands out new definition contexts by picking a builder for either a definition class or a
 * DatabaseObjectType value. Both lookup tables are built lazily on first access and then kept for
 * the process lifetime. A DatabaseObjectType is first translated to its definition class, so both
 * GetContext overloads end at the same builder table. A key that has no entry makes the dictionary
 * indexer throw KeyNotFoundException.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;


namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    public static class DatabaseContextFactory
    {
        /// <summary>
        /// Backing store for ContextFactories; it stays null until the first GetContext call and
        /// holds exactly two builders after that.
        /// </summary>
        private static Dictionary<Type, IDatabaseContextBuilder> factories;
        private static Dictionary<Type, IDatabaseContextBuilder> ContextFactories
        {
            get
            {
                if (factories == null)
                {
                    factories = new Dictionary<Type, IDatabaseContextBuilder>();
                    factories[typeof(DatabaseStoredProcedureDefinition)] = new ProcedureContextBuilder();
                    factories[typeof(DatabaseQueryDefinition)]  = new QueryContextBuilder();
                }
                return factories;
            }
        }

        /// <summary>
        /// Backing store for TypeContectMatching, keyed by object kind; for example Procedure maps
        /// to DatabaseStoredProcedureDefinition.
        /// </summary>
        private static Dictionary<DatabaseObjectType, Type> typeContectMatching;
        private static Dictionary<DatabaseObjectType, Type> TypeContectMatching
        {
            get
            {
                if (typeContectMatching == null)
                {
                    typeContectMatching = new Dictionary<DatabaseObjectType, Type>();
                    typeContectMatching[DatabaseObjectType.Procedure]  = typeof(DatabaseStoredProcedureDefinition);
                    typeContectMatching[DatabaseObjectType.Query]      = typeof(DatabaseQueryDefinition);
                }
                return typeContectMatching;
            }
        }

        /// <summary>
        /// Calls Create on each request, so every call returns a fresh context rather than a shared
        /// one.
        /// </summary>
        public static IDatabaseDefinitionContext GetContext(Type type)
        {
            return ContextFactories[type].Create();
        }

        /// <summary>
        /// Resolves in two steps: Query becomes typeof(DatabaseQueryDefinition), which then selects
        /// QueryContextBuilder.
        /// </summary>
        public static IDatabaseDefinitionContext GetContext(DatabaseObjectType type)
        {
            return ContextFactories[TypeContectMatching[type]].Create();
        }
    }
}
