using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Facade class for Time Span Array Editor Attribute Class
    /// </summary>
    [DataContractAttribute]
    public class TimeSpanArrayEditorFacade
    {
        /// <summary>
        /// The one editable field of each row in the time-span list editor.
        /// </summary>
        [DataMember]
        [PropertyClassification("TimeSpan Value", 0)]
        public TimeSpan TimeSpanValue { get; set; }

        /// <summary>
        /// Row caption shown in the list, e.g. "TimeSpan Value : 01:30:00".
        /// </summary>
        public override string ToString()
        {
            return $"TimeSpan Value : {TimeSpanValue.ToString()}";
        }
    }
}
