/*
 * Long-text editor for string properties, usable through RuntimeSelectablePropertyEditorHelper
 * because it implements IRuntimeSelectablePropertyEditor and carries its marker. Without an
 * argument the height is 100. GetEditorData passes one flag, ignoreScripts, to the editor. It is
 * true only when the member, or an inherited declaration, carries IgnoreScriptInjectionAttribute.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes.CoreImpl;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    [RuntimeSelectablePropertyEditor]
    public class LongTextPropertyEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public LongTextPropertyEditorAttribute()
            : base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", 100)
        {
        }

        public LongTextPropertyEditorAttribute(double height)
            : base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", height)
        {
        }

        public LongTextPropertyEditorAttribute(int height)
            : base("Silverdark.Editors.LongTextEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "LongTextEditor", height)
        {
        }

        /// <summary>
        /// The helper's validation compares these against the target type's full name, so only
        /// System.String passes.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Builds a fresh dictionary rather than extending base data, so ignoreScripts is the
            // only key sent.
            Dictionary<string, object> ret = new Dictionary<string, object>();
            ret["ignoreScripts"] = false;

            // Without a RawMember no attributes can be read, and ignoreScripts stays false.
            if (member.RawMember != null)
            {
                object[] ignoreScriptAttributes = member.RawMember.GetCustomAttributes(typeof(IgnoreScriptInjectionAttribute), true);

                if (ignoreScriptAttributes != null && ignoreScriptAttributes.Length > 0)
                    ret["ignoreScripts"] = true;
            }
            return ret;
        }
    }
}
