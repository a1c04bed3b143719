/*
 * Defines class-level attributes. Three of them mark a class for exclusion from entity data source
 * building, flow step building or search. The category attributes carry a string path that
 * BaseExternalPlatformEntityFetcher reads to place an external entity type under step or report
 * categories.
 */
using System;

namespace TorveNor.ServiceLayer
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExcludeFromEntityDataSourceFactoryAttribute: Attribute
    {
        public ExcludeFromEntityDataSourceFactoryAttribute()
        {
        }
    }
    
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ExcludeFromFlowStepFactoryAttribute: Attribute
    {
        public ExcludeFromFlowStepFactoryAttribute()
        {
        }
    }
    
    /// <summary>
    /// Has no AttributeUsage, so it takes the language defaults: it may be placed on any target,
    /// once per element, and is inherited.
    /// </summary>
    public class ExcludeFromSearchAttribute : Attribute
    {
        public ExcludeFromSearchAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BaseCategoryAttribute : Attribute
    {
        private string[] categories;

        /// <summary>
        /// Keeps the params array itself. Applying the attribute with no arguments yields an empty
        /// array, not null, so Categories then returns an empty path rather than falling back to a
        /// default.
        /// </summary>
        public BaseCategoryAttribute(params string[] categories)
        {
            this.categories = categories;
        }

        public string[] Categories
        {
            get
            {
                return this.categories;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExternalEntityStepClassificationAttribute : BaseCategoryAttribute
    {
        public ExternalEntityStepClassificationAttribute(params string[] categories) : base(categories)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExternalEntityReportClassificationAttribute : BaseCategoryAttribute
    {
        public ExternalEntityReportClassificationAttribute(params string[] categories) : base(categories)
        {
        }
    }
}
