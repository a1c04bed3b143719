/*
 * An aspect attribute that gives the base class what it needs to handle a call for a form session.
 * It reads the method's formSessionInfoId argument as the cache key and checks the local form info
 * cache for the session. Ownership elsewhere is resolved through a lazily created form session
 * cache owner provider.
 */
using TorveNor.AOP;
using TorveNor.CacheOwnerProviders;
using System.Linq;

namespace TorveNor.Design.Form
{
    public class ForwardCallToFormSessionInfoOwnerAttribute : BaseCheckCacheOwnerAttribute
    {
        private const string FORM_SESSION_INFO_ID = "formSessionInfoId";

        public ForwardCallToFormSessionInfoOwnerAttribute(bool throwErrorWhenOwnerNotFound = true)
        {
            this.ThrowErrorWhenOwnerNotFound = throwErrorWhenOwnerNotFound;
        }
        private FormSessionInfoCacheOwnerProvider provider;
        #region Overrides of IAspectMethodAttributes

        protected override bool IsCacheOwnerPresent(string formSessionInfoId)
        {
            FormSessionInfo fsi;
            // TryGetValue leaves fsi null when the id is absent, so presence means a non-null
            // entry in the local cache.
            FormService.GetFormInfoCache().TryGetValue(formSessionInfoId, out fsi);
            return fsi != null;
        }


        protected override string GetCacheKey(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            AspectParameter parameter = beforeInvokeData.Parms.FirstOrDefault(s => s.Name == FORM_SESSION_INFO_ID);
            // Only a non-empty string argument yields a key. A missing parameter, a non-string
            // value or an empty string all give null.
            if (parameter != null && parameter.Value as string != null && !string.IsNullOrEmpty(parameter.Value as string))
                return parameter.Value as string;
            else
                return null;
        }

        protected override BaseCacheOwnerProvider CacheOwnerProvider
        {
            get {
                if(provider == null)
                {
                    provider = new FormSessionInfoCacheOwnerProvider();
                }
                return provider; }
        }

        #endregion Overrides of IAspectMethodAttributes
    }
}
