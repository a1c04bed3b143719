/*
 * Translates editor keys into the names used for property-grid editors, through a fixed table that
 * maps short keys and several assembly-qualified type names to editor names. GetViewName resolves
 * a key to a view name. GetEditorType resolves the same key to a model type: it prefixes the
 * PropertyGrid models namespace and searches loaded types through TypeUtilities. Both methods
 * treat a "default:" prefix as a demand that the rest of the string be a table key.
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Web;

namespace ZalvoVia.Mvc.Host.Utilities
{
    public static class EditorFactory
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Keys compare ordinally,
        /// so "gridPopup" and "gridpopup" differ. Both "datetime" and "dateandtime" lead to
        /// DateAndTimeEditor.
        /// </summary>
        private static readonly Dictionary<string, string> register;
        static EditorFactory()
        {
            register = new Dictionary<string, string>()
            {
                    //Overrides...
                    {"string", "StringEditor"},
                    {"check", "BoolEditor"},
                    {"combo", "ComboEditor"},
                    {"date", "DateEditor"},
                    {"longtext", "LongTextEditor"},
                    {"passwordtext", "PasswordTextModeEditor"},
                    {"nullablecheck", "NullableBoolEditor" },
                    {"readonly", "ReadOnlyEditor" },
                    {"digits", "DigitsEditor" },
                    {"gridPopup", "GridPopupEditor" },
                    {"array", "LinkArrayEditor" },
                    {"timespan", "TimeSpanEditor"} ,
                    {"dateandtime", "DateAndTimeEditor" },
                    {"datetime", "DateAndTimeEditor" },
                    {"themeselector", "ThemeSelector" },
                    {"shortcut", "ShortcutEditor" },
                    {"approvalLevels", "ApprovalLevelsEditor" },
                    {"PickApprovalLevelRule", "PickApprovalLevelRuleEditor" },
                    {"Welnotec.Editors.StringFormatEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringFormatEditor" },
                    {"radiolist", "RadioListEditor" },
                    {"Welnotec.Editors.ImagePicker.ImageInfoEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ImageInfoEditor" },
                    {"Welnotec.Editors.ColorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ColorEditor" },
                    {"ChartSeriesEditor", "ChartSeriesEditor"},
                    {"Welnotec.Editors.TextMergeFieldSelectorEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TextMergeFieldSelectorEditorView" }
            };
        }

        /// <summary>
        /// Null or empty input gives null. With the "default:" prefix, the remainder must be a
        /// table key or the result is null. Without the prefix, a table hit is mapped and anything
        /// else comes back unchanged. So "default:check" and "check" both give "BoolEditor",
        /// "default:custom" gives null, and "custom" gives "custom".
        /// </summary>
        public static string GetViewName(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                return null;
            }
            else if (className.StartsWith("default:"))
            {
                if (register.ContainsKey(className.Substring("default:".Length)))
                    return register[className.Substring("default:".Length)];
                else
                {
                    return null;
                }
            }
            else
            {
                if (register.ContainsKey(className))
                {
                    return register[className];
                }

                return className;
            }
        }

        /// <summary>
        /// Resolves the editor model type as "ZalvoVia.Mvc.Host.Models.PropertyGrid." plus the
        /// mapped name, for example "default:check" gives "...PropertyGrid.BoolEditor".
        /// </summary>
        public static Type GetEditorType(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                return null;
            }
            else
            {
                if (className.StartsWith("default:"))
                {
                    // Only prefixed names go through the table, and here the indexer throws
                    // KeyNotFoundException for a missing key. An unprefixed "check" stays "check"
                    // and becomes "...PropertyGrid.check".
                    className = register[className.Substring("default:".Length)];
                }
                className = "ZalvoVia.Mvc.Host.Models.PropertyGrid." + className;
                return TypeUtilities.FindTypeByFullName(className, true);
            }
        }
    }
}
