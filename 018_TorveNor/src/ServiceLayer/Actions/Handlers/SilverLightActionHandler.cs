/*
 * Action handler for the Silverlight action type, naming its handler by an assembly-qualified
 * class name; equality and hashing use that name alone.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
    [DataContract]
	public class SilverLightActionHandler : ActionHandler
	{
		public SilverLightActionHandler(string className)
		{
			ClassName = className;
		}

		[DataMember]
		public string ClassName { get; set; }

		public override EntityActionType ActionType
		{ get { return EntityActionType.Silverlight; } }

		/// <summary>
		/// Inserts typeName unchanged into a fixed namespace and assembly string, so "Foo" becomes
		/// "...Handlers.Foo, " followed by the assembly details; passing a namespaced name would
		/// nest it under the fixed namespace.
		/// </summary>
		public static SilverLightActionHandler GetDefaultTypeAssemblyQualifiedName(string typeName)
		{
            return new SilverLightActionHandler(String.Format("Silverdark.Host.Actions.Handlers.{0}, silverdark.host, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", typeName));
        }

		/// <summary>
		/// Same as above but with the inline handlers namespace and its own assembly.
		/// </summary>
		public static SilverLightActionHandler GetInlineTypeAssemblyQualifiedName(string typeName)
		{
            return new SilverLightActionHandler(String.Format("NorbeTix.UI.Actions.Inline.Handlers.{0}, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", typeName));
        }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			return (obj is SilverLightActionHandler && (obj as SilverLightActionHandler).ClassName == ClassName);
		}

		public override int GetHashCode()
		{
			return (ClassName ?? "").GetHashCode();
		}
	}
}
