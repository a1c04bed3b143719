/*
 * Settable Id, Type and Name strings that describe a platform entity.
 */
namespace TorveNor.ServiceLayer
{
    public interface IPlatformEntityInfo
    {
        string Id { get; set; }
        string Type { get; set; }
        string Name { get; set; }
    }
}
