/*
 * Rule contract: a settable Id and Name, plus designer extra data and input data provision.
 */
namespace TorveNor.Design.Flow
{
    public interface IRule : IDesignerExtraData, IInputDataProvider
    {
        string Id { get; set; }
        string Name { get; set; }
    }
}
