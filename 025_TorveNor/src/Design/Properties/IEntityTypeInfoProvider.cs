/*
 * Supplies an array of folder service EntityTypeInfo records.
 */
namespace TorveNor.Design.Properties {
    public interface IEntityTypeInfoProvider {
        TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo[] GetEntityTypeInfo();
    }
}
