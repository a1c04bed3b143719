using System;

namespace TorveNor
{
	/// <summary>
	/// Exception that is thrown when the user has insufficient rights to access a folder.
	/// </summary>
	public class FolderPermissionException : BusinessRuleException
	{
		/// <summary>
		/// Message gets the BusinessRuleException prefix.
		/// </summary>
		public FolderPermissionException(string reason) : base(reason)
		{
		}
	}
}
