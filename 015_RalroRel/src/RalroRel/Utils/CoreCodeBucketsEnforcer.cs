using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Web;


namespace RalroRel.Utils
{
    public class CoreCodeBucketsEnforcer : IBootInitializable
    {
        public void Initialize()
        {
        }

        public int Ordinal
        {
            get { return 1050; }
        }

        public InitializableHost[] Environments
        {
            get { return new InitializableHost[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged }; }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Force Building Code Buckets"; }
        }

    }
}
