/*
 * Holds what is known about one OData entity property: the property, whether it is a navigation
 * property, nullable or a collection, and its related entity type.
 */
using System;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public class ODataPropertyInfo
    {
        public bool IsNavProperty;
        public bool IsNullable;
        public bool IsCollection;
        public PropertyInfo Property;
        public Type EntityType;

        public ODataPropertyInfo(PropertyInfo prop, bool isNavProperty, bool isNullable, bool isCollection, Type entityType)
        {
            IsNavProperty = isNavProperty;
            IsNullable = isNullable;
            IsCollection = isCollection;
            Property = prop;
            EntityType = entityType;
        }
    }
}
