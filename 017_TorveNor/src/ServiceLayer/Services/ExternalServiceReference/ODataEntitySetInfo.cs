/*
 * Describes one entity set or singleton property of an OData client context and finds the entity
 * type behind it; the entity type's own public methods count as its bound functions.
 */
using Microsoft.OData.Client;
using System;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public class ODataEntitySetInfo
    {
        public bool IsSingleton;
        public PropertyInfo Property;

        public ODataEntitySetInfo(PropertyInfo prop, bool isSingleton)
        {
            IsSingleton = isSingleton;
            Property = prop;
        }

        public MethodInfo[] FindBoundFunctions()
        {
            // DeclaredOnly leaves out inherited methods, and the IsSpecialName filter drops
            // property accessors and operators.
            return GetEntityType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance)
                    .Where(x => !x.IsSpecialName)
                    .ToArray();
        }

        /// <summary>
        /// A set needs a constructed generic type assignable to DataServiceQuery, so
        /// DataServiceQuery&lt;Order&gt; gives Order; a singleton needs
        /// DataServiceQuerySingle&lt;T&gt; as its direct base class and gives T. Anything else
        /// throws.
        /// </summary>
        public Type GetEntityType()
        {
            var propType = Property.PropertyType;
            if (IsSingleton)
            {
                var baseType = propType.BaseType;
                if (baseType != null)
                    if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(DataServiceQuerySingle<>))
                        return baseType.GenericTypeArguments[0];
            }
            else 
                if (propType.IsConstructedGenericType && typeof(DataServiceQuery).IsAssignableFrom(propType))
                    return propType.GenericTypeArguments[0];

            throw new LoggedException("Property '" + Property.Name + "' is not an entity set or singleton.");
        }
    }
}
