using System;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Report
{
	/// <summary>
	/// Information about a report definition
	/// </summary>
	public class ReportDefinitionInfo
	{
		/// <summary>
		/// The definition metadata of a report
		/// </summary>
		public ElementRegistration ElementRegistration
		{
			// The metadata entry under which the definition is registered.
			get;
			set;
		}
		/// <summary>
		/// The report definition
		/// </summary>
		public ReportDefinition Definition
		{
			// The parsed definition; nothing here keeps it in step with Buffer.
			get;
			set;
		}
		/// <summary>
		/// The contents (bytes) of the definition
		/// </summary>
		public byte[] Buffer
		{
			// Raw bytes of the definition; nothing here checks them against Definition, so callers
			// that change one must update the other.
			get;
			set;
		}
	}
}
