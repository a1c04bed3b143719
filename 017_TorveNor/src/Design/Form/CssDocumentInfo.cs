/*
 * Pairs a document name with its last modified time; both properties carry client-option and
 * writable-value attributes, and the parameterless constructor leaves them null and default.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using Welnotec.Components;
using System;

namespace TorveNor.Design.Form
{
	[ClientOptionProvider]
	public class CssDocumentInfo
	{
		public CssDocumentInfo() { }

		public CssDocumentInfo(string documentName, DateTime modifiedDate)
		{
			DocumentName = documentName;
			ModifiedDate = modifiedDate;
		}

		[ClientOption]
		[WritableValue]
		public string DocumentName { get; set; }

		[ClientOption]
		[WritableValue]
		public DateTime ModifiedDate { get; set; }
	}
}
