/*
 * An initialization hook that sets the barcode licence through DocumentManagementMethods.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer;

namespace Decisions.QRCodes
{
    public class QRCodesInitializer : IInitializable
    {

        public void Initialize()
        {
            DocumentManagementMethods.SetLicenseBarCode();
        }
    }
}
