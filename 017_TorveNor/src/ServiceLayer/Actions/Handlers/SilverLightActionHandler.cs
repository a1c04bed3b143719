/*
 * Names, by assembly-qualified class name, the Silverlight client class that handles an action.
 * Two handlers are equal when their class names match, and the hash follows that same name, so
 * equal handlers hash alike.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
	// This is the actual handler that will perform the action 
	// This shouldn't necessarily go down to the client layer product
	[DataContract]
	public class SilverLightActionHandler : ActionHandler
	{
		public SilverLightActionHandler(string className)
		{
			this.ClassName = className;
		}

		[DataMember]
		public string ClassName { get; set; }
		public override EntityActionType ActionType
		{
			get
			{
				return EntityActionType.Silverlight;
			}
		}

		/// <summary>
		/// Builds a handler for the given type name inside a fixed namespace and assembly; the
		/// inline variant below does the same with another namespace and assembly.
		/// </summary>
		public static SilverLightActionHandler GetDefaultTypeAssemblyQualifiedName(string typeName)
		{
			return new SilverLightActionHandler(string.Format("Silverdark.Host.Actions.Handlers.{0}, silverdark.host, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", typeName));
		}

		public static SilverLightActionHandler GetInlineTypeAssemblyQualifiedName(string typeName)
		{
			return new SilverLightActionHandler(string.Format("NorbeTix.UI.Actions.Inline.Handlers.{0}, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", typeName));
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj is SilverLightActionHandler)
				return (obj as SilverLightActionHandler).ClassName == this.ClassName;

			return false;
		}

		public override int GetHashCode()
		{
			// A null class name hashes as an empty string, which agrees with Equals treating two
			// null names as equal.
			return (this.ClassName == null) ? "".GetHashCode() : this.ClassName.GetHashCode();
		}
	}
}
