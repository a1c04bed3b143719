/*
 * Event handler signature and an empty EventArgs subclass for flow annotation events.
 */
using System;

namespace TorveNor.Design.Flow
{
	public delegate void FlowAnnotationEventHandler(object sender, FlowAnnotationEventArgs args);

	public class FlowAnnotationEventArgs : EventArgs
	{
		public FlowAnnotationEventArgs()
		{
		}
	}
}
