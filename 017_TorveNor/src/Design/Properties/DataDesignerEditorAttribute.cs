using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Edits a DataDesignerSurface property in the data designer: the designer shows the title,
    /// lets mappings be edited and sample sets be loaded when allowed, and is read-only while the
    /// named property of the target reads true.
    /// </summary>
    public class DataDesignerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        const string EDITOR = "DataDesignerEditor";

        private readonly string title;
        private readonly bool canEditMappings;
        private readonly bool canLoadSampleSet;
        private readonly string isReadonlyPropertyName;

        public DataDesignerEditorAttribute(string title, bool canEditMappings, bool canLoadSampleSet, string isReadonlyPropertyName = null)
            : base(EDITOR)
        {
            this.title = title;
            this.canEditMappings = canEditMappings;
            this.canLoadSampleSet = canLoadSampleSet;
            this.isReadonlyPropertyName = isReadonlyPropertyName;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new Dictionary<string, object>();
            data["Title"] = this.title;
            data["CanEditMappings"] = this.canEditMappings;
            data["CanLoadSampleSetKey"] = this.canLoadSampleSet;

            if (!string.IsNullOrEmpty(this.isReadonlyPropertyName))
            {
                data["Readonly"] = GetMemberValue<bool>(target, this.isReadonlyPropertyName, false);
            }
            return data;
        }
    }
}
