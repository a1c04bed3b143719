/*
 * Search filters that select data-type entities by the .NET type they describe, checked per entity
 * in memory; none of them change the database query. BaseAbstractDataTypeFilter resolves an
 * AbstractDataType's DataTypeFullName to a Type. It keeps the entity only when that type is
 * concrete, not an array, and assignable to the base type given at construction. The three
 * subclasses fix that base type. EnumTypesFilter keeps enum data types, and
 * LoginUserFlowBehaviorFilter reuses the behavior-type filtering for one flow behavior.
 */
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Reflection;
using System.Web;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class BaseAbstractDataTypeFilter : IEntitySearchOnServerFilter
    {
        private Type actualBaseType;

        public BaseAbstractDataTypeFilter(Type actualBaseType)
        {
            this.actualBaseType = actualBaseType;
        }

        public void Apply(Data.ORMapper.CompositeSelectStatement statement)
        {
        }

        public virtual bool ModifiesDatabaseQuery(Data.ORMapper.CompositeSelectStatement statement)
        {
            return false;
        }

        public virtual bool IsAvailableInResults(AbstractEntity entity)
        {
            if (entity is Design.DataStructure.AbstractDataType)
            {
                Type fullType = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(((Design.DataStructure.AbstractDataType)entity).DataTypeFullName);
                // A name that cannot be resolved gives null and the entity is dropped. The base
                // type itself also passes when it is concrete, because IsAssignableFrom is true
                // for the same type.
                if (fullType != null && !fullType.IsAbstract && !fullType.IsArray && actualBaseType.IsAssignableFrom(fullType))
                {
                    return true;
                }
            }
            return false;
        }
    }


    public class AbstractEntityTypesFilter : BaseAbstractDataTypeFilter
    {
        public AbstractEntityTypesFilter() : base(typeof(AbstractFolderEntity))
        {
        }
    }

    public class BaseORMEntityTypesFilter : BaseAbstractDataTypeFilter
    {
        public BaseORMEntityTypesFilter() : base(typeof(Data.ORMapper.BaseORMEntity))
        {
        }
    }

    public class AbstractEntityExtensionTypesFilter : BaseAbstractDataTypeFilter
    {
        public AbstractEntityExtensionTypesFilter() : base(typeof(AbstractEntityExtensionData))
        {
        }
    }

    public class EnumTypesFilter : IEntitySearchOnServerFilter
    {

        public void Apply(Data.ORMapper.CompositeSelectStatement statement)
        {
        }

        public virtual bool ModifiesDatabaseQuery(Data.ORMapper.CompositeSelectStatement statement)
        {
            return false;
        }

        public bool IsAvailableInResults(AbstractEntity entity)
        {
            // A native data type qualifies only when its full name resolves to an enum; an
            // EnumDataType qualifies without resolving any type.
            if (entity is Design.DataStructure.NativeDataType)
            {
                Type fullType = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(((Design.DataStructure.NativeDataType)entity).DataTypeFullName);
                if (fullType != null && fullType.IsEnum)
                {
                    return true;
                }
            }
            if (entity is Design.DataStructure.EnumDataType)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Inherits Apply from BaseElementBehaviorFilter, so unlike the other filters here it narrows
    /// the database query, to the LoginFlowBehavior full name.
    /// </summary>
    public class LoginUserFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public LoginUserFlowBehaviorFilter() : base(typeof(TorveNor.ServiceLayer.Services.Accounts.LoginFlowBehavior).FullName)
        {
        }
    }
    
}
