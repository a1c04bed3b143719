/*
 * Hands a colour palette editor two fixed settings, the message shown when no colours are chosen
 * and a maximum, and ignores the edited object.
 */
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class ColorPaletteEditor : PropertyEditorDataProviderAttribute
    {
        private static string EDITOR_NAME = "ColorPaletteEditor";
        /// <summary>
        /// Stays 0 unless the int constructor is used.
        /// </summary>
        private int max;
        private string emptyMessage = "Default colors will be used";

        public ColorPaletteEditor() : base(EDITOR_NAME, EDITOR_NAME)
        {
        }

        /// <summary>
        /// Chains to the default constructor so the editor name still reaches the base.
        /// </summary>
        public ColorPaletteEditor(string emptyMessage) : this()
        {
            this.emptyMessage = emptyMessage;
        }

        public ColorPaletteEditor(int max) : this()
        {
            this.max = max;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object>
            {
                {"emptyMessage", (object)this.emptyMessage},
                {"max", (object)this.max}
            };
        }
    }
}
