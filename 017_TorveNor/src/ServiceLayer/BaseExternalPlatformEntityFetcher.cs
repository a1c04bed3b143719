/*
 * Defines the contract that each external entity fetcher implements. For each capability there is
 * a Can* check that takes the entity Type and a matching operation. The class also supplies shared
 * behaviour. It lets the generic entity lookup reuse FetchById, wraps store and delete with the
 * entity's own lifecycle hooks, and resolves the category paths under which the type appears as a
 * flow step or report data source.
 */
using System;
using System.Reflection;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer
{
    public abstract class BaseExternalPlatformEntityFetcher : SearchHandler, IPlatformEntityFetcher
    {
        public abstract bool CanSearch(Type t);

        public abstract bool CanFetchAll(Type t);
        public abstract IExternalPlatformEntity[] FetchAll(Type t, bool includeDeleted = false);

        public abstract bool CanFetchAllWithPagingAndFilters(Type t);
        public abstract IExternalPlatformEntity[] FetchAllWithPagingAndFilters(Type t, IReportFilter[] filters, int? page, int? pageSize, bool includeDeleted = false);

        public abstract bool CanGetIdForEntity(Type t);
        public abstract string GetIdForEntity(Type t, object entity);

        public abstract bool CanFetchById(Type t);
        public abstract IExternalPlatformEntity FetchById(Type t, string id, bool includeDeleted = false);

        public abstract bool CanFetchByIds(Type t);
        public abstract IExternalPlatformEntity[] FetchByIds(Type t, string[] id, bool includeDeleted = false);

        public abstract bool CanCallExists(Type t);
        public abstract bool Exists(Type t, String id);

        public abstract bool CanValidate(Type t);
        public abstract ValidationIssue[] Validate(Type t, IExternalPlatformEntity value);

        public abstract bool CanStore(Type t);
        public abstract void DoStore(Type t, IExternalPlatformEntity value);

        public abstract bool CanDelete(Type t);
        public abstract void DoDelete(Type t, IExternalPlatformEntity value);

        /// <summary>
        /// Serves the generic IPlatformEntityFetcher lookup through FetchById and always excludes
        /// deleted entities.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(String id, Type type)
        {
            return this.FetchById(type, id, false);
        }

        /// <summary>
        /// The order is fixed as hook, store, hook. If DoStore throws, AfterSave is skipped but
        /// BeforeSave has already run. Subclasses override DoStore rather than this method.
        /// </summary>
        public void Store(Type t, IExternalPlatformEntity value)
        {
            value.BeforeSave();
            this.DoStore(t, value);
            value.AfterSave();
        }

        /// <summary>
        /// Mirrors Store, with BeforeDelete and AfterDelete around DoDelete; an exception from
        /// DoDelete skips AfterDelete.
        /// </summary>
        public void Delete(Type t, IExternalPlatformEntity value)
        {
            value.BeforeDelete();
            this.DoDelete(t, value);
            value.AfterDelete();
        }

        /// <summary>
        /// An ExternalEntityStepClassificationAttribute on the type, including one inherited from a
        /// base class, supplies the path as given. Otherwise the path ends with the type's own
        /// name. For example, a type named Invoice gets "User Defined Types" / "External Entities"
        /// / "Invoice".
        /// </summary>
        public virtual String[] GetStepCategory(Type t)
        {
            ExternalEntityStepClassificationAttribute attribute =
                t.GetCustomAttribute<ExternalEntityStepClassificationAttribute>();
            if (attribute != null)
            {
                return attribute.Categories;
            }

            return new String[] {"User Defined Types", "External Entities", t.Name};
        }

        /// <summary>
        /// Same lookup as GetStepCategory, but the default path stops at "External Entities" and
        /// does not add the type name.
        /// </summary>
        public virtual String[] GetReportDataSourceCategory(Type t)
        {
            ExternalEntityReportClassificationAttribute attribute =
                t.GetCustomAttribute<ExternalEntityReportClassificationAttribute>();
            if (attribute != null)
            {
                return attribute.Categories;
            }

            return new String[] {"User Defined Types", "External Entities"};
        }
    }
}
