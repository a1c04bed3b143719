// Stand-in for Aspose.Pdf (not served): what an encrypted document lets its reader do.
using System;

namespace Aspose.Pdf
{
	[Flags]
	public enum Permissions
	{
		PrintDocument = 4
	}
}
