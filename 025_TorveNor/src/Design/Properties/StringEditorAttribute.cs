/*
 * Configures the default string editor and passes as editor data the optional minimum and maximum
 * lengths, an optional auto-submit flag and a script-injection setting.
 */
using System.Collections.Generic;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    public class StringEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// With no bounds, both lengths are left out of the editor data.
        /// </summary>
        public StringEditorAttribute() : this(null, null)
        {
        }
        /// <summary>
        /// A single length is the maximum, and the minimum stays unset.
        /// </summary>
        public StringEditorAttribute(int maxLength) : this(null, maxLength)
        {
        }
        /// <summary>
        /// Casting to int? selects the private constructor; without the cast, the call would
        /// resolve to this same constructor.
        /// </summary>
        public StringEditorAttribute(int minLength, int maxLength) : this((int?)minLength, maxLength)
        {
        }


        private int? min = null;
        private int? max = null;
        private bool? autoSubmitValue = null;

        private StringEditorAttribute(int? min, int? max) : base("default:string")
        {
            this.min = min;
            this.max = max;
        }

        public bool AutoSubmitValue
        {
            get { return autoSubmitValue.GetValueOrDefault(); }
            set { this.autoSubmitValue = value; }
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            if (min.HasValue)
                ret["min"] = min.Value;
            if (max.HasValue)
                ret["max"] = max.Value;
            // autoSubmit is sent only when the property was set explicitly; otherwise reading the
            // property gives false.
            if (this.autoSubmitValue.HasValue)
                ret["autoSubmit"] = this.autoSubmitValue.Value;

            ret["ignoreScripts"] = false; //default to on, can be overridden

            //attribute is optional, can override to allow scripts for specific cases.
            if (member.RawMember != null)
            {
                var ignoreScriptInjectionAttributes =
                    member.RawMember.GetCustomAttributes(
                        typeof (Attributes.CoreImpl.IgnoreScriptInjectionAttribute), true);

                if (ignoreScriptInjectionAttributes != null && ignoreScriptInjectionAttributes.Length > 0)
                {
                    ret["ignoreScripts"] = true;
                }
            }

            return ret;
        }
    }
}
