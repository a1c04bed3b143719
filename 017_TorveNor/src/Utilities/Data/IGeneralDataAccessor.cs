/*
 * An internal holder for an IDataClassAccessorBase target that can be read and replaced.
 */
namespace TorveNor.Utilities.Data
{
    internal interface IGeneralDataAccessor
    {
        IDataClassAccessorBase Target { get; set; }
    }
}
