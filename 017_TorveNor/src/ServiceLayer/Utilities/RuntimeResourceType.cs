/*
 * Lists two kinds of runtime resource; LocalModule is 0 and LessStyles is 1.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public enum RuntimeResourceType
    {
        LocalModule,
        LessStyles
    }
}
