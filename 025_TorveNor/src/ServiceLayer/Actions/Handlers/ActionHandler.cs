/*
 * Serializable descriptions of how a client runs an action. The abstract ActionHandler exposes
 * only the EntityActionType; the CLI, Silverlight and web-form subclasses each return a fixed type
 * and carry the class name of the code to run, and the web-form handler adds window size, chrome,
 * virtual-window and URL settings. The CLI and Silverlight handlers compare equal on ClassName
 * alone, while the web-form handler compares all five settings. All three hash on ClassName only,
 * treating null as empty. Two Silverlight static helpers wrap a bare type name in a fixed
 * namespace and assembly to form an assembly-qualified class name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Runtime;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
    [DataContract]
    public abstract class ActionHandler
    {
        /// <summary>
        /// Each subclass returns a constant here and keeps no state for it.
        /// </summary>
        public abstract EntityActionType ActionType { get; }
    }

    /// <summary>
    /// Represents a the information necessary to run a command line executable action class in the framework 
    /// </summary>
    [DataContract]
    public class CLIActionHandler : ActionHandler
    {
        /// <summary>
        /// There is no parameterless constructor; the data contract serializer does not run
        /// constructors, so a deserialized handler gets ClassName from the data alone.
        /// </summary>
        public CLIActionHandler(string className)
        {
            ClassName = className;
        }

        [DataMember]
        public string ClassName { get; set; }

        public override EntityActionType ActionType
        {
            get { return EntityActionType.CLI; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Uses an is-check, so an instance of a subclass with the same ClassName also compares
            // equal; == on strings is ordinal, and two null class names are equal.
            return obj is CLIActionHandler && (obj as CLIActionHandler).ClassName == this.ClassName;
        }

        public override int GetHashCode()
        {
            // A null ClassName hashes like "" so no exception is thrown; this stays consistent
            // with Equals because equal handlers always share ClassName.
            return (this.ClassName ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Represents a the information necessary to run a Silverlight action in the framework
    /// </summary>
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
        {
            get { return EntityActionType.Silverlight; }
        }

        /// <summary>
        /// A utility method for building the class name of an SL action handler which comes from the corresponding action definition
        /// </summary>
        /// <param name="typeName">The action definition name</param>
        /// <returns></returns>
        public static SilverLightActionHandler GetDefaultTypeAssemblyQualifiedName(string typeName)
        {
            return new SilverLightActionHandler(String.Format("Silverdark.Host.Actions.Handlers.{0}, silverdark.host, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", typeName));
        }

        public static SilverLightActionHandler GetInlineTypeAssemblyQualifiedName(string typeName)
        {
            // Same wrapping as the default helper, but with the inline handlers namespace and a
            // different assembly name.
            return new SilverLightActionHandler($"NorbeTix.UI.Actions.Inline.Handlers.{typeName}, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return obj is SilverLightActionHandler && (obj as SilverLightActionHandler).ClassName == this.ClassName;
        }

        public override int GetHashCode()
        {
            return (this.ClassName ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Represents a the information necessary to run a Web Form Page action in the framework
    /// </summary>
    [DataContract]
    public class WebFormActionHandler : ActionHandler
    {
        /// <summary>
        /// Plain backing fields for the [DataMember] properties below; none is initialized, so size
        /// holds its type's default until a constructor or setter assigns it.
        /// </summary>
        private TorveNor.Data.DataTypes.UISize size;

        private bool showChrome;

        private bool virtualWindow;

        private string url;

        private string className;

        public WebFormActionHandler(string className)
        {
            this.className = className;
        }

        /// <summary>
        /// Chains to the single-argument constructor so className is set first; Url is set by
        /// neither constructor and stays null until assigned.
        /// </summary>
        public WebFormActionHandler(TorveNor.Data.DataTypes.UISize size, bool showChrome, bool virtualWindow, string className) : this(className)
        {
            this.size = size;
            this.showChrome = showChrome;
            this.virtualWindow = virtualWindow;
        }

        [DataMember]
        public TorveNor.Data.DataTypes.UISize Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }

        [DataMember]
        public bool ShowChrome
        {
            get
            {
                return this.showChrome;
            }
            set
            {
                this.showChrome = value;
            }
        }

        [DataMember]
        public bool VirtualWindow
        {
            get
            {
                return this.virtualWindow;
            }
            set
            {
                this.virtualWindow = value;
            }
        }

        [DataMember]
        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }

        [DataMember]
        public string ClassName
        {
            get
            {
                return this.className;
            }
            set
            {
                this.className = value;
            }
        }

        /// <summary>
        /// Handler for performing the action using a web form
        /// </summary>
        public override EntityActionType ActionType
        {
            get { return EntityActionType.WebForm; }

        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is WebFormActionHandler))
                return false;
            WebFormActionHandler other = (WebFormActionHandler)obj;
            // Every setting must match, with Size compared through its own Equals. The hash uses
            // only ClassName, which still agrees with this check: handlers that differ only in
            // window settings share a hash code but compare unequal.
            return other.ClassName == this.ClassName &&
                other.ShowChrome == this.ShowChrome &&
                other.Size.Equals(this.Size) &&
                other.Url == this.Url &&
                other.VirtualWindow == this.VirtualWindow;
        }

        public override int GetHashCode()
        {
            return (this.ClassName ?? "").GetHashCode();
        }
    }
}
