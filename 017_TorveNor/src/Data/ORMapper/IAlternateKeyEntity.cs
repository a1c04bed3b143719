/*
 * ORM entity that also lists its AlternateKeyStructure definitions.
 */
namespace TorveNor.Data.ORMapper {
	public interface IAlternateKeyEntity : IORMEntity {
		AlternateKeyStructure[] GetAlternateKeys();
	}
}
