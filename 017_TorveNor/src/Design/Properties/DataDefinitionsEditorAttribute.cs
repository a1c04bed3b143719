/*
 * Editor attribute for data definition arrays that adds the chosen EditInputsType to the base
 * editor data. It can also add a read-only flag taken from the target.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
    public enum EditInputsType
    {
        All,
        Required,
        Additional
    }

    public class DataDefinitionsEditorAttribute : ArrayTypeEditorAttribute
    {
        const string SL_EDITOR = "DataDefinitionsEditor", H_EDITOR = "DataDefinitionsEditor";

        private readonly string isReadonlyPropertyName;

        public DataDefinitionsEditorAttribute(EditInputsType editInputs, string isReadonlyPropertyName)
            : this(editInputs)
        {
            this.isReadonlyPropertyName = isReadonlyPropertyName;
        }
        
        readonly EditInputsType editInputs = EditInputsType.Additional;
        public DataDefinitionsEditorAttribute(EditInputsType editInputs = EditInputsType.Additional)
            : base(SL_EDITOR, H_EDITOR, ArraySortOrder.Ascending)
        {
            this.editInputs = editInputs;
            
            // Overrides the Ascending order passed to the base constructor, so howSort ends as
            // None.
            this.howSort = ArraySortOrder.None;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = base.GetEditorData(target, member);
            data.Add("EditInputs", this.editInputs);

            // Readonly is added only when a property name was given. Its value is read from that
            // member of target, with false as the fallback.
            if (!string.IsNullOrEmpty(this.isReadonlyPropertyName)) {
                var readOnly = GetMemberValue<bool>(target, isReadonlyPropertyName, false);
                data.Add("Readonly", readOnly);
            }
            return data;
        }
    }
}
