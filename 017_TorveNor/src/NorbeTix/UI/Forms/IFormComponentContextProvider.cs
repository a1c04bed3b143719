/*
 * Internal contract returning an IContextProvider for a form component.
 */
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Forms
{
    interface IFormComponentContextProvider
    {
        IContextProvider GetContextProvider();
    }
}
