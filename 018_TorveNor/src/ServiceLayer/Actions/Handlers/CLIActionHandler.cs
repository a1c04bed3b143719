/*
 * Action handler identified by a class name, reporting the CLI action type.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;


namespace TorveNor.ServiceLayer.Actions.Handlers
{
    [DataContract]
	public class CLIActionHandler : ActionHandler
	{
		public CLIActionHandler(string className)
		{
			ClassName = className;
		}

		[DataMember]
		public string ClassName { get; set; }

		public override EntityActionType ActionType
		{ get { return EntityActionType.CLI; } }


		/// <summary>
		/// True for any CLIActionHandler, subclasses included, whose ClassName is equal to this
		/// one.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			return (obj is CLIActionHandler && (obj as CLIActionHandler).ClassName == ClassName);
		}

		/// <summary>
		/// A null ClassName hashes as the empty string, which matches Equals treating two null
		/// names as equal.
		/// </summary>
		public override int GetHashCode()
		{
			return (ClassName ?? "").GetHashCode();
		}
	}
}
