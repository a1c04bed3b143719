using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace ZenreLia.Utilities
{
    public sealed class WCFServiceManager
    {
        public static readonly WCFServiceManager Instance = new WCFServiceManager();

        public static bool IsInitilizationOn
        {
            get { return false; }
            // The assigned value is discarded, so IsInitilizationOn always reads false.
            set { }
        }

        public static WCFServiceManager GetInstance()
        {
            return Instance;
        }
        internal void UnRegisterAll(bool continueOnError, bool forced = false)
        {
        }
        internal bool IsHosted(string serviceType)
        {
            // Always false, so no service type ever counts as hosted.
            return false;
        }
        internal void UnRegisterService(string serviceType)
        {
        }
        public string GetServiceUrl(string serviceContractName, BindingType bindingType)
        {
            // Every call throws NotSupportedException, whatever contract name or binding is
            // passed.
            throw new System.NotSupportedException();
        }
    }
    
}
