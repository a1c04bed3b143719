/*
 * Selects the property grid's embedded editor and tells it, under the HideTopCategory key, whether
 * to hide the top category. The flag is false unless it is set.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class EmbeddedEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME = "NorbeTix.UI.Controls.PropertyGrid.PropertyGridEmbeddedEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        public EmbeddedEditorAttribute() : base(EDITOR_TYPE_NAME, "PropertyGridEmbeddedEditor") { }
        public EmbeddedEditorAttribute(bool hideTopCategory) : this()
        {
            this.HideTopCategory = hideTopCategory;
        }

        public bool HideTopCategory { get; set; }
        /// <summary>
        /// GetEditorData sends the HideTopCategory value under this key.
        /// </summary>
        public const string HIDE_TOP_CATEGORY_NAME = "HideTopCategory";


        /// <summary>
        /// Each call returns a new dictionary that holds only this flag.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[HIDE_TOP_CATEGORY_NAME] = this.HideTopCategory;
            return data;
        }
    }
}
