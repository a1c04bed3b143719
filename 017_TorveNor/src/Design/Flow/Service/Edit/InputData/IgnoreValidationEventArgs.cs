/*
 * Carries a surface and one of its validation issues, both set only by the constructor.
 */
using System;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public class IgnoreValidationEventArgs : EventArgs
	{
		public DataDesignerSurface Surface { get; private set; }
		public ValidationIssue Issue { get; private set; }

		public IgnoreValidationEventArgs(DataDesignerSurface surface, ValidationIssue issue)
		{
			Surface = surface;
			Issue = issue;
		}
	}
}
