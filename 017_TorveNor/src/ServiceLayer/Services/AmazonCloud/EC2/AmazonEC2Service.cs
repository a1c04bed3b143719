/*
 * Wraps the EC2 SDK for the service layer. Every call builds a fresh client from the module
 * settings through GetClient, then blocks on the SDK's async method. Starting instances launches
 * exactly the number asked for and then tags the new ids through TagInstances. Listing and lookup
 * flatten the reservations into EC2RunningInstance objects. The context parameters are passed
 * along but not read by these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.EC2;
using Amazon.EC2.Model;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
	/// <summary>
	/// Starts, lists, tags and terminates EC2 instances with the credentials and region (or service
	/// URL) of the Amazon WebServices settings. Instances started here carry a "Name" tag with the
	/// server name and an "Owner" tag with the owner name.
	/// </summary>
	[AutoRegisterService("AmazonEC2Service", typeof(IAmazonEC2Service))]
	[RegisterUser]
	public class AmazonEC2Service : AuthenticatedService, IAmazonEC2Service
	{
		/// <summary>
		/// Shared by all instances of the service; used only for debug lines on start and
		/// terminate.
		/// </summary>
		private static Log MY_LOG = new Log("Service Layer");

		public string StartInstance(AbstractUserContext context, string imageId, InstanceType instanceType, string keyName, string securityGroup, string serverName, string ownerName)
		{
			// Returns the first started id, or null when the response held no instances.
			return StartInstances(context, imageId, instanceType, keyName, securityGroup, 1, serverName, ownerName).FirstOrDefault();
		}

		/// <summary>
		/// Throws before any call to Amazon when the image is missing or the count is below one.
		/// </summary>
		public string[] StartInstances(AbstractUserContext context, string imageId, InstanceType instanceType, string keyName, string securityGroup, int numberOfServersToLaunch, string serversName, string ownerName)
		{
			if (string.IsNullOrEmpty(imageId))
				throw new ArgumentNullException("imageId");
			if (numberOfServersToLaunch < 1)
				throw new ArgumentOutOfRangeException("numberOfServersToLaunch", "At least one server must be launched");

			// MinCount and MaxCount are equal, so the request asks for all instances or none; with
			// a count of 3, three ids come back or the call fails.
			RunInstancesRequest request = new RunInstancesRequest
			{
				ImageId = imageId,
				// The enum names the types with '_' where Amazon uses '.', e.g. t1_micro is "t1.micro".
				InstanceType = Amazon.EC2.InstanceType.FindValue(instanceType.ToString().Replace('_', '.')),
				MinCount = numberOfServersToLaunch,
				MaxCount = numberOfServersToLaunch
			};
			// Key pair and security group are set only when given, so empty strings leave the
			// account's defaults.
			if (!string.IsNullOrEmpty(keyName))
				request.KeyName = keyName;
			if (!string.IsNullOrEmpty(securityGroup))
				request.SecurityGroups = new List<string> { securityGroup };

			// GetAwaiter().GetResult() blocks the thread and rethrows the SDK's exception itself
			// rather than an AggregateException.
			RunInstancesResponse response = GetClient().RunInstancesAsync(request).GetAwaiter().GetResult();
			// A response without a reservation or instances yields an empty array instead of a
			// null reference.
			string[] instanceIds = (response.Reservation?.Instances ?? new List<Instance>()).Select(i => i.InstanceId).ToArray();
			MY_LOG.Debug(string.Format("Started EC2 instances [{0}] from image {1}", string.Join(", ", instanceIds), imageId));

			List<TagNameValuePair> tags = new List<TagNameValuePair>();
			if (!string.IsNullOrEmpty(serversName))
				tags.Add(new TagNameValuePair("Name", serversName));
			if (!string.IsNullOrEmpty(ownerName))
				tags.Add(new TagNameValuePair("Owner", ownerName));
			// Tagging runs only when something started and there is a tag to add; with no server
			// or owner name, no tag request is made.
			if (instanceIds.Length > 0 && tags.Count > 0)
				TagInstances(context, instanceIds, tags.ToArray());

			return instanceIds;
		}

		public EC2RunningInstance[] ListInstances(AbstractUserContext context)
		{
			// Sends no filter, so every instance visible to the configured credentials and region
			// is returned, whatever its state.
			DescribeInstancesResponse response = GetClient().DescribeInstancesAsync(new DescribeInstancesRequest()).GetAwaiter().GetResult();
			return (response.Reservations ?? new List<Reservation>())
				.SelectMany(r => r.Instances ?? new List<Instance>())
				.Select(EC2RunningInstance.Create)
				.ToArray();
		}

		/// <summary>
		/// Null when no instance has this id.
		/// </summary>
		public EC2RunningInstance GetInstanceDetails(AbstractUserContext context, string instanceId)
		{
			if (string.IsNullOrEmpty(instanceId))
				throw new ArgumentNullException("instanceId");

			DescribeInstancesRequest request = new DescribeInstancesRequest { InstanceIds = new List<string> { instanceId } };
			DescribeInstancesResponse response = GetClient().DescribeInstancesAsync(request).GetAwaiter().GetResult();
			// Matches the id again on the result rather than trusting the reservation to hold only
			// that instance.
			Instance instance = (response.Reservations ?? new List<Reservation>())
				.SelectMany(r => r.Instances ?? new List<Instance>())
				.FirstOrDefault(i => i.InstanceId == instanceId);
			return instance == null ? null : EC2RunningInstance.Create(instance);
		}

		public void TerminateInstance(AbstractUserContext context, string instanceId)
		{
			if (string.IsNullOrEmpty(instanceId))
				throw new ArgumentNullException("instanceId");

			// Returns once the request is accepted; the instance may still be shutting down
			// afterwards.
			GetClient().TerminateInstancesAsync(new TerminateInstancesRequest { InstanceIds = new List<string> { instanceId } }).GetAwaiter().GetResult();
			MY_LOG.Debug(string.Format("Terminated EC2 instance {0}", instanceId));
		}

		public void TagInstances(AbstractUserContext context, string[] instanceIds, TagNameValuePair[] tags)
		{
			// Null or empty input is a silent no-op, not an error.
			if (instanceIds == null || instanceIds.Length == 0 || tags == null || tags.Length == 0)
				return;

			CreateTagsRequest request = new CreateTagsRequest
			{
				Resources = instanceIds.ToList(),
				Tags = tags.Where(t => t != null && !string.IsNullOrEmpty(t.Name)).Select(t => new Tag(t.Name, t.Value ?? string.Empty)).ToList()
			};
			GetClient().CreateTagsAsync(request).GetAwaiter().GetResult();
		}

		/// <summary>
		/// The EC2 endpoint of the region, e.g. "https://ec2.us-east-1.amazonaws.com".
		/// </summary>
		public static string GetServiceURLByRegion(AmazonEC2RegionEnum region)
		{
			return string.Format("https://ec2.{0}.amazonaws.com", GetRegionSystemName(region));
		}

		/// <summary>
		/// Any region not listed, including one added to the enum later, falls to "us-east-1".
		/// </summary>
		private static string GetRegionSystemName(AmazonEC2RegionEnum region)
		{
			switch (region)
			{
				case AmazonEC2RegionEnum.USWestOregon: return "us-west-2";
				case AmazonEC2RegionEnum.USWestNCalifornia: return "us-west-1";
				case AmazonEC2RegionEnum.EUIreland: return "eu-west-1";
				case AmazonEC2RegionEnum.AsiaPacificSingapore: return "ap-southeast-1";
				case AmazonEC2RegionEnum.AsiaPacificTokyo: return "ap-northeast-1";
				case AmazonEC2RegionEnum.AsiaPacificSydney: return "ap-southeast-2";
				case AmazonEC2RegionEnum.SouthAmericaSaoPaulo: return "sa-east-1";
				default: return "us-east-1";
			}
		}

		#region Initialization
		/// <summary>
		/// Called for every request, so settings changes take effect on the next call without a
		/// restart.
		/// </summary>
		public static AmazonEC2Client GetClient()
		{
			var settings = ModuleSettingsAccessor<AmazonEC2PortalSettings>.GetSettings();

			// Both the access key and the secret key must be set before any client is made.
			if (string.IsNullOrEmpty(settings.KeyName) || string.IsNullOrEmpty(settings.SecretKeyName))
				throw new Exception("Please setup your amazon credentials in System/Settings");

			AmazonEC2Config config = new AmazonEC2Config();
			// An explicit service URL wins over the region; the region is used only when no URL is
			// specified.
			if (settings.SpecifyServiceURL)
				config.ServiceURL = settings.GetServiceURL();
			else
				config.RegionEndpoint = Amazon.RegionEndpoint.GetBySystemName(GetRegionSystemName(settings.Region));

			return new AmazonEC2Client(settings.KeyName, settings.SecretKeyName, config);
		}
		#endregion
	}
}
