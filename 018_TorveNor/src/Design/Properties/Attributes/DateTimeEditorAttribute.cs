/*
 * Selects the date-and-time editor for DateTime properties and tells it through IsNullable whether
 * the member's type is DateTime?.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class DateTimeEditorAttribute : PropertyEditorDataProviderAttribute, IRuntimeSelectablePropertyEditor
    {
        public DateTimeEditorAttribute() : base("Silverdark.Editors.DateAndTimeEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DateAndTimeEditor") { }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var result = new Dictionary<string, object>();
            
            // The member's type is looked up by its full name, and IsNullable is true only for
            // DateTime?, so a plain DateTime member gives false.
            Type t = TypeUtilities.FindTypeByFullName(member.MemberType.FullName);
            result["IsNullable"] = t.Equals(typeof(Nullable<DateTime>));
            return result;
        }

        public Type[] GetForTypes()
        {
            return new Type[]{ typeof(DateTime) };
        }
    }
}
