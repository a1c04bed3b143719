/*
 * Aspect attribute that routes a call to the server owning a report designer context. It takes the
 * intercepted method's reportContextId argument as the cache key. It reports the owner as present
 * when ReportHelper finds that report, and otherwise hands the search to a lazily created
 * ReportDesignerContextCacheOwnerProvider.
 */
using System.Linq;
using TorveNor.CacheOwnerProviders;
using TorveNor.AOP;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Design.Report.Service
{
    public class ForwardCallToReporDesignerContextCacheOwnerAttribute : BaseCheckCacheOwnerAttribute
    {
        const string REPORT_VIEW_CONTEXT_ID = "reportContextId";
        ReportDesignerContextCacheOwnerProvider provider;

        /// <summary>
        /// Defaults to true, which sets ThrowErrorWhenOwnerNotFound on the base attribute.
        /// </summary>
        public ForwardCallToReporDesignerContextCacheOwnerAttribute(bool throwErrorWhenOwnerNotFound = true)
        {
            this.ThrowErrorWhenOwnerNotFound = throwErrorWhenOwnerNotFound;
        }

        protected override bool IsCacheOwnerPresent(string reportContextId)
        {
            return ReportHelper.GetReport(reportContextId) != null;
        }

        protected override string GetCacheKey(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            // The parameter must be named exactly reportContextId; a missing, non-string or empty
            // value yields a null key.
            AspectParameter aspectParameter = beforeInvokeData.Parms.FirstOrDefault(s => s.Name == REPORT_VIEW_CONTEXT_ID);

            if (aspectParameter != null && !string.IsNullOrEmpty(aspectParameter.Value as string))
            {
                return aspectParameter.Value as string;
            }

            return null;
        }

        protected override BaseCacheOwnerProvider CacheOwnerProvider
        {
            get
            {
                // Created on first use and kept for the lifetime of this attribute instance.
                if (this.provider == null)
                {
                    this.provider = new ReportDesignerContextCacheOwnerProvider();
                }
                return this.provider;
            }
        }

    }
}
