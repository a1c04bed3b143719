/*
 * Event data that carries an exception, set once in the constructor and read-only after that.
 */
using System;
using NorbeTix.UI;
using NorbeTix.UI.Workers;


namespace NorbeTix.UI.Workers
{
	public sealed class BackgroundWorkerCrashedArgs : EventArgs
	{
		public Exception Exception { get; private set; }

		public BackgroundWorkerCrashedArgs( Exception ex )
		{
			this.Exception = ex;
		}
	}
}
