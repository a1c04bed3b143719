/*
 * Holds the log category name used by the Azure Service Bus logging.
 */
namespace Decisions.AzureServiceBus
{
    class AzureConstants
    {
        public const string LOG_CAT = "Azure Service Bus";
    }
}
