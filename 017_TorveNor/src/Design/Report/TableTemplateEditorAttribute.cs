/*
 * Property-editor attribute that names a table template editor type for the designer and passes it
 * a title and a template type as editor data.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report
{
	public class TableTemplateEditorAttribute : PropertyEditorDataProviderAttribute
	{
        private string editorTitle;
        private TableTemplateType templateType;

        public TableTemplateEditorAttribute()
            : base("Welnotec.Designers.Reports.Templates.TableTemplateEditor,welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TableTemplateEditor")
        {
            
        }

        /// <summary>
        /// Each constructor chains to the parameterless one, so the editor type string is always
        /// set; an unset title stays null and the template type keeps its default enum value.
        /// </summary>
        public TableTemplateEditorAttribute(string editorTitle):this()
        {
            
            this.editorTitle = editorTitle;
        }
	    
        public TableTemplateEditorAttribute(string editorTitle, TableTemplateType templateType)
            : this(editorTitle)
        {
            this.templateType = templateType;
        }

        /// <summary>
        /// Builds a new dictionary on each call; target and member are not consulted.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string,object>
            {
                {"EditorTitle", this.editorTitle},
                {"TemplateType", this.templateType}
            };
        }
    }
}
