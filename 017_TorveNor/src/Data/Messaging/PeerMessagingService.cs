/*
 * Holds two internal string constants and three static methods. Open and Close do nothing, and
 * IsOpen reports false no matter what was called before.
 */
using System.ServiceModel;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.Messaging
{
    public static class PeerMessagingService
    {
        internal const string DECISIONS_CONSTANT = "DECISIONS";
        internal const string PEER_MESSAGING_SERVICE = "PeerMessagingService";

        public static void Open()
        {
        }

        public static void Close()
        {
        }

        /// <summary>
        /// Returns a constant, so any check on it never sees an open state.
        /// </summary>
        public static bool IsOpen()
        {
            return false;
        }
    }
}
