using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Maps a generic DbType to a provider-specific type name.
    /// </summary>
    public interface IDbTypeConverter
    {
        /// <summary>
        /// Converts DbType into ProviderType.
        /// </summary>
        /// <param name="dbType"></param>
        /// <param name="precision"></param>
        /// <param name="scale"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        string GetProviderType(DbType dbType, byte? precision, byte? scale, int? size);

        /// <summary>
        /// Callers should check this before calling GetProviderType.
        /// </summary>
        bool SupportDbTypeConvertion { get; }
    }
}
