/*
 * Resolves a property node's editor class name to a Type. Names of the form "default:<alias>" are
 * first mapped through a fixed alias table to an assembly-qualified type name. Any other name is
 * passed unchanged to the type lookup. The table is filled once in the static constructor and only
 * read afterwards.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    internal static class EditorFactory
    {
        /// <summary>
        /// Maps each short alias to an assembly-qualified type name; keys use the default
        /// case-sensitive comparer, so "gridPopup" matches but "gridpopup" does not.
        /// </summary>
        private static Dictionary<string, string> register;

        static EditorFactory()
        {
            register = new Dictionary<string, string>();
            register.Add("string", "Silverdark.Editors.StringEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("combo", "Silverdark.Editors.DropDownEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("digits", "Silverdark.Editors.DigitsEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("check", "Silverdark.Editors.BoolEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("nullablecheck", "Silverdark.Editors.NullableBoolEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("date", "Silverdark.Editors.DatePickerEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("timespan", "Silverdark.Controls.Editors.TimespanEditor, silverdark.controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("folderpicker", "Silverdark.Editors.FolderPickerEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("datetime", "Silverdark.Editors.DateAndTimeEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("passwordtext", "Silverdark.Editors.PasswordTextModeEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("longtext", "Silverdark.Editors.LongTextEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("type", "Silverdark.Editors.TypeEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("array", "Silverdark.Editors.ArrayEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("gridPopup", "Silverdark.Editors.PropertyGridEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            // Built from the real type, so this entry follows whatever assembly and version
            // PropertyGridEmbeddedEditor actually has, unlike the fixed strings around it.
            register.Add("gridEmbed", typeof(PropertyGridEmbeddedEditor).AssemblyQualifiedName);
            register.Add("approvalChain", "Silverdark.Editors.Approval.ApprovalChainEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("checklist", "Silverdark.Editors.CheckListEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("radiolist", "Silverdark.Editors.RadioListEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("themeselector", "Silverdark.Editors.ThemeSelector, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("shortcut", "Silverdark.Editors.ShortcutEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            register.Add("readonly", "Silverdark.Editors.ReadonlyEditor, silverdark.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
        }

        /// <summary>
        /// EditorHost.SetEditor calls this inside a catch-all block, so a missing alias or a failed
        /// lookup ends up as "no editor" there rather than escaping.
        /// </summary>
        internal static Type GetEditorType( string className )
        {
            if (className.StartsWith("default:"))
            {
                // Strips the 8-character prefix and looks up the rest; "default:date" becomes
                // "date" and resolves to the date-picker entry, while an unknown alias makes the
                // indexer throw KeyNotFoundException.
                className = register[className.Substring("default:".Length)];
            }
            return TypeUtilities.FindTypeByFullName(className);
        }
    }
}
