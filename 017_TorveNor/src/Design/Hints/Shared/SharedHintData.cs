/*
 * Hint types shared across editors. Each type with a constructor takes the message text and sets a
 * fixed HintID, so every instance of that type shares one ID. That ID is what HintsSettings stores
 * when a user hides the hint. The base constructor runs first, so HintOrder starts at -1.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Shared
{
    [DataContract]
    public class DebugHintData : AbstractHintData
    {
        /// <summary>
        /// The data contract serializer does not run this constructor when deserializing, so HintID
        /// and Hint come from the serialized members.
        /// </summary>
        public DebugHintData(string hint)
        {
            HintID = "SHARED.DEBUG";
            Hint = hint;
        }
    }

    [DataContract]
    public class ExplorerHintData : AbstractHintData
    {
        public ExplorerHintData(string hint)
        {
            HintID = "SHARED.EXPLORER";
            Hint = hint;
        }
    }

    [DataContract]
    public class HistoryHintData : AbstractHintData
    {
        public HistoryHintData(string hint)
        {
            HintID = "SHARED.MESSAGES";
            Hint = hint;
        }
    }

    [DataContract]
    public class MessagesHintData : AbstractHintData
    {
    }

    [DataContract]
    public class PreviewHintData : AbstractHintData
    {
    }

    [DataContract]
    public class PropertyAreaHintData : AbstractHintData
    {
        public PropertyAreaHintData(string hint)
        {
            HintID = "SHARED.PROPERTIES";
            Hint = hint;
        }
    }

    [DataContract]
    public class ServiceCallHintData : AbstractHintData
    {
    }

    [DataContract]
    public class ToolboxHintData : AbstractHintData
    {
        public ToolboxHintData(string hint)
        {
            HintID = "SHARED.TOOLBOX";
            Hint = hint;
        }
    }
}
