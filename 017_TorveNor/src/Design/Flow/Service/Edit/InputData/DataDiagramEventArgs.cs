using System;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// Carries the diagram a surface event is about.
	/// </summary>
	public class DataDiagramEventArgs : EventArgs
	{
		public DataDiagram Diagram { get; private set; }

		public DataDiagramEventArgs(DataDiagram diagram)
		{
			Diagram = diagram;
		}
	}
}
