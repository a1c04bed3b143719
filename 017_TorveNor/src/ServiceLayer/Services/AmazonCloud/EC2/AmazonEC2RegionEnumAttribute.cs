/*
 * Supplies USEastNVirginia as the default for the EC2 region enum selector.
 */
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
    public class AmazonEC2RegionEnumAttribute : EnumSelectorAttribute
    {
        public override object Default
        {
            get { return AmazonEC2RegionEnum.USEastNVirginia; }
        }
    }
}
