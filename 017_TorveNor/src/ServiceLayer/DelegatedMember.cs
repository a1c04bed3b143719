using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// One property of a type built by DelegatedEntityHelper: its name, its type and the
	/// attributes written over it, each as the source text of the attribute.
	/// </summary>
	public class DelegatedMember
	{
		public string Name { get; set; }

		public Type DataType { get; set; }

		public List<string> Attributes { get; set; }
	}
}
