/*
 * Three code bucket flavours: Framework, Core and ClassicBinary.
 */
namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    public enum CodeBucketFlavour
    {
        Framework,
        Core,
        ClassicBinary
    }
}
