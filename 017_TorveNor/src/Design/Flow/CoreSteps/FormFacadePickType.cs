/*
 * Chooses between creating and picking for a form facade.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum FormFacadePickType
    {
        Create,
        Pick,
    };
}
