/*
 * Exposes Amazon EC2 operations as flow steps by forwarding each call to one shared
 * AmazonEC2Service. Every step fills in the current user context from UserContextHolder, so flow
 * authors never pass it themselves. The class attribute marks these public static methods for
 * automatic registration under the "Integration" and "Amazon EC2" labels. ListInstanceNames builds
 * on ListInstances rather than calling the service on its own.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.AmazonCloud.EC2;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;

using System.Collections.Generic;
using System.Linq;
using InstanceType = TorveNor.ServiceLayer.Services.AmazonCloud.EC2.InstanceType;

namespace TorveNor.Design.Flow.CoreSteps.AmazonCloud.EC2
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Amazon EC2")]
    public static class AmazonEC2Steps
    {
        /// <summary>
        /// One service object is created when the class is first used and is shared by every step
        /// call on every thread.
        /// </summary>
        private static AmazonEC2Service client = new AmazonEC2Service();

        public static string StartInstance(string imageId, InstanceType instanceType, string keyName, string securityGroup, string serverName, string ownerName)
        {
            return client.StartInstance(UserContextHolder.GetCurrent(), imageId, instanceType, keyName, securityGroup, serverName, ownerName);
        }

        public static string[] StartInstances(string imageId, InstanceType instanceType, string keyName, string securityGroup, int numberOfServersToLaunch, string serversName, string ownerName)
        {
            return client.StartInstances(UserContextHolder.GetCurrent(), imageId, instanceType, keyName, securityGroup, numberOfServersToLaunch, serversName, ownerName);            
        }

        public static EC2RunningInstance[] ListInstances()
        {
            return client.ListInstances(UserContextHolder.GetCurrent());            
        }

        public static EC2RunningInstance GetInstanceDetails(string instanceId)
        {
            return client.GetInstanceDetails(UserContextHolder.GetCurrent(), instanceId);
        }
        public static void TerminateInstance(string instanceId)
        {
            client.TerminateInstance(UserContextHolder.GetCurrent(), instanceId);
        }

        /// <summary>
        /// Despite the name, each entry is an instance's PublicIP, in the order ListInstances
        /// returned them; no instances give an empty array.
        /// </summary>
        public static string[] ListInstanceNames()
        {
            EC2RunningInstance[] instances = ListInstances();
            List<string> names = new List<string>();
            foreach (EC2RunningInstance i in instances)
            {
                names.Add(i.PublicIP);
            }

            return names.ToArray();
        }

    }
}
