/*
 * Instance sizes offered to the start-instance steps, named like EC2 instance types but with
 * underscores in place of dots, such as m1_small.
 */
namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
    [System.Serializable]
    public enum InstanceType
    {
        t1_micro,
        m1_small,
        m1_large,
        m1_medium,
        m1_xlarge,
        m3_xlarge,
        m3_2xlarge,

        //High memory family
        m2_xlarge,
        m2_2xlarge,
        m2_4xlarge,

        //High CPU
        c1_medium,
        c1_xlarge,

        //High-I/O / high storage
        hi1_4xlarge,
        hs1_8xlarge
    }
}
