using System;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
	/// <summary>
	/// Data type used for Server code file segments
	/// Inherits from FileData, extended with metadata
	/// </summary>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(Name="CodeFileData", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.CodeBucket")]
	public class CodeFileData : TorveNor.Data.DataTypes.FileData
	{
		
		private string[] DependsOnField;
		
		private string IdField;
		
		private string TypeNameField;

		/// <summary>
		/// Array of types/fields/methods that a given code segment depends on 
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string[] DependsOn
		{
			get
			{
				return this.DependsOnField;
			}
			set
			{
				this.DependsOnField = value;
			}
		}

		/// <summary>
		/// Unique (per service) ID of the code segment
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Id
		{
			get
			{
				return this.IdField;
			}
			set
			{
				this.IdField = value;
			}
		}
		
		/// <summary>
		/// Full name of the associated type
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public string TypeName
		{
			get
			{
				return this.TypeNameField;
			}
			set
			{
				this.TypeNameField = value;
			}
		}
		
	}
}
