/*
 * Attribute that puts a string property in the "default:string" editor, with optional length
 * limits and an auto-submit setting. GetEditorData sends only the settings that were given. For
 * example, (50) sends {"max":50}.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Used to mark a string property to use the string editor, with optional length limits
    /// </summary>
    public sealed class StringEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private int? min = null;
        private int? max = null;
        private bool? autoSubmitValue = null;

        public StringEditorAttribute()
            : this(null, null)
        {
        }

        /// <summary>
        /// Gives only a maximum; min stays null and is not sent.
        /// </summary>
        public StringEditorAttribute(int maxLength) : this(null, maxLength) { }

        /// <summary>
        /// The int? cast picks the private constructor rather than this one again.
        /// </summary>
        public StringEditorAttribute(int minLength, int maxLength) : this(minLength, (int?)maxLength) { }

        private StringEditorAttribute(int? min, int? max) : base("default:string")
        {
            this.min = min;
            this.max = max;
        }

        public bool AutoSubmitValue
        {
            get
            {
                // Reads false when unset, but "autoSubmit" is sent only once a value has been
                // assigned.
                return this.autoSubmitValue ?? false;
            }
            set
            {
                this.autoSubmitValue = value;
            }
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (min.HasValue)
                data["min"] = min.Value;
            if (max.HasValue)
                data["max"] = max.Value;
            if (autoSubmitValue.HasValue)
                data["autoSubmit"] = autoSubmitValue.Value;
            return data;
        }
    }
}
