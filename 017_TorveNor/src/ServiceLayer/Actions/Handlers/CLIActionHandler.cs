using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
	// This is the actual handler that will perform the action 
	// This shouldn't necessarily go down to the client layer product
	[DataContract]
	public class CLIActionHandler : ActionHandler
	{
		public CLIActionHandler(string className)
		{
			this.ClassName = className;
		}

		[DataMember]
		public string ClassName { get; set; }
		public override EntityActionType ActionType
		{
			get
			{
				return EntityActionType.CLI;
			}
		}

		/// <summary>
		/// Handlers are equal when they have the same class name, and the hash below also uses only
		/// the class name, so Equals and GetHashCode stay consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj is CLIActionHandler)
				return (obj as CLIActionHandler).ClassName == this.ClassName;

			return false;
		}

		public override int GetHashCode()
		{
			return (this.ClassName == null) ? "".GetHashCode() : this.ClassName.GetHashCode();
		}
	}
}
