/*
 * A DispatcherTimer that also carries an action's unique name.
 */
using System.Windows.Threading;

namespace NorbeTix.UI.Actions
{
	public class LeaseActionTimer : DispatcherTimer
	{
	    public string ActionUniqueName { get; set; }
	}
}
