/*
 * WCF service contract for deployment images. Every operation takes the caller's
 * AbstractUserContext, and an image is addressed by a string id once it exists.
 */
using System.ServiceModel;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
    [ServiceContract]
    public interface IDeploymentImageService
    {
        [OperationContract]
        TorveNor.ServiceLayer.Services.DeploymentImage.DeploymentImage[] GetDeploymentImages(AbstractUserContext context);

        [OperationContract]
        TorveNor.ServiceLayer.Services.DeploymentImage.DeploymentImage CreateDeploymentImage(AbstractUserContext context, string name, string description);

        /// <summary>
        /// Both this packaging operation and DownloadDeploymentImage return FileData for the same
        /// string image id.
        /// </summary>
        [OperationContract]
        FileData BuildDeploymentImagePackage(AbstractUserContext context, string deploymentImageId);

        [OperationContract]
        FileData DownloadDeploymentImage(AbstractUserContext context, string deploymentImageId);

        [OperationContract]
        string[] ValidateDeploymentImage(AbstractUserContext context, string deploymentImageId);
    }
}
