/*
 * Declares edit-cancel and edit-success callbacks, each handed the sending IContextProvider, plus
 * a delegate that supplies one.
 */
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Actions.Common
{
    public delegate void EditCancelEventHandler(IContextProvider sender);
    public delegate void EditSuccessEventHandler(IContextProvider sender);

    public delegate IContextProvider GetContextProvider();
}
