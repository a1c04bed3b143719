/*
 * Holds what is recorded for one registered context provider: the provider, its ID, the user and
 * session that created it, and its creation and last-edit times.
 */
using System;

namespace TorveNor.Design.Properties
{
    public class ContextProviderRegistrationInfo
    {
        public ContextProviderRegistrationInfo()
        {
            this.LastEditDate = TorveNor.Utilities.DateUtilities.FastNow();
        }

        public string ClientEventSessionId { get; set; }
        public DateTime WhenCreated { get; set; }
        public DateTime LastEditDate { get; set; }
        public string UserId { get; set; }
        public string ContextId { get; set; }
        public IContextProvider Context { get; set; }
    }
}
