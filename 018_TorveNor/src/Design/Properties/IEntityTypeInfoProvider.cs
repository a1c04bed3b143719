/*
 * Supplies an array of EntityTypeInfo through its single method.
 */
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Properties
{
    public interface IEntityTypeInfoProvider
    {
        EntityTypeInfo[] GetEntityTypeInfo();
    }
}
