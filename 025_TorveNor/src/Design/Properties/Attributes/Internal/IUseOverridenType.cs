/*
 * Exposes one read-only flag, UseOverridenType, for implementers to report.
 */
namespace TorveNor.Design.Properties.Attributes.Internal {
    public interface IUseOverridenType {
        bool UseOverridenType { get; }
    }
}
