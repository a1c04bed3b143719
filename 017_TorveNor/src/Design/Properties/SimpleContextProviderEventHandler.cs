/*
 * Delegate for events that pass only the sending context provider.
 */
namespace TorveNor.Design.Properties
{
	public delegate void SimpleContextProviderEventHandler(IContextProvider sender);
}
