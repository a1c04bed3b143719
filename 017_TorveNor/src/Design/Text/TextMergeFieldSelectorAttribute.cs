using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// Edits a merge field extension's field setting as a dropdown of the text merge's input fields
    /// whose type is one of the given types (or a list of one of them).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TextMergeFieldSelectorAttribute : SelectStringEditorAttribute
    {
        private readonly Type[] fieldTypes;

        public TextMergeFieldSelectorAttribute(params Type[] fieldTypes)
            : base(SelectStringEditorType.DropdownList)
        {
            this.fieldTypes = fieldTypes ?? new Type[0];
        }

        public Type[] FieldTypes
        {
            get { return this.fieldTypes; }
        }

        protected override string[] GetValues(object target, TorveNor.Design.Properties.MemberInformation member)
        {
            AbstractMergeFieldExtension extension = target as AbstractMergeFieldExtension;
            if (extension == null || extension.TextMerge == null)
                return new string[0];

            return (extension.TextMerge.InputData ?? new DataDescription[0])
                .Where(input => input != null && (this.fieldTypes.Length == 0 || this.fieldTypes.Any(type => input.CompareToType(type))))
                .Select(input => input.Name)
                .OrderBy(name => name)
                .ToArray();
        }
    }
}
