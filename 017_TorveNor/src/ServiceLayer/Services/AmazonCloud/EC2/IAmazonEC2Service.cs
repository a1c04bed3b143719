/*
 * Defines the region choices for Amazon settings and the WCF contract for EC2 operations. Every
 * operation takes an AbstractUserContext explicitly; the flow steps supply it from the current
 * user.
 */
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
    /// <summary>
    /// Region setting that GetClient in AmazonS3Service turns into an SDK endpoint; each member
    /// carries a human-readable Description.
    /// </summary>
    public enum AmazonEC2RegionEnum
    {
        [Description("US East (Virginia)")]
        USEastNVirginia,
        [Description("US West (Oregon)")]
        USWestOregon,
        [Description("US West (N. California)")]
        USWestNCalifornia,
        [Description("EU (Ireland)")]
        EUIreland,
        [Description("Asia Pacific (Singapore)")]
        AsiaPacificSingapore,
        [Description("Asia Pacific (Tokyo)")]
        AsiaPacificTokyo,
        [Description("Asia Pacific (Sydney)")]
        AsiaPacificSydney,
        [Description("South America (Sao Paulo)")]
        SouthAmericaSaoPaulo

    }

	[System.ServiceModel.ServiceContract]
	public interface IAmazonEC2Service : IAuthenticatedService
	{
		[System.ServiceModel.OperationContract]
		string StartInstance(AbstractUserContext context, string imageId, InstanceType instanceType, string keyName, string securityGroup, string serverName, string ownerName);

		[System.ServiceModel.OperationContract]
        string[] StartInstances(AbstractUserContext context, string imageId, InstanceType instanceType, string keyName, string securityGroup, int numberOfServersToLaunch, string serversName, string ownerName);

		[System.ServiceModel.OperationContract]
		EC2RunningInstance[] ListInstances(AbstractUserContext context);

		[System.ServiceModel.OperationContract]
		EC2RunningInstance GetInstanceDetails(AbstractUserContext context, string instanceId);

		[System.ServiceModel.OperationContract]
		void TerminateInstance(AbstractUserContext context, string instanceId);

        /// <summary>
        /// Applies the same tag pairs to every listed instance; the flow steps do not expose this
        /// operation.
        /// </summary>
        [System.ServiceModel.OperationContract]
        void TagInstances(AbstractUserContext context, string[] instanceIds, TagNameValuePair[] tags);
	}
}
