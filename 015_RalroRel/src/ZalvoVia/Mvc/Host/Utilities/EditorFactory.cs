/*
 * Maps editor names to view names and editor types through one static table. GetViewName resolves
 * names with a "default:" prefix strictly and passes other unknown names through unchanged.
 * GetEditorType resolves a prefixed name the same way, adds the property grid namespace, and
 * searches for that type by full name.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Utilities
{
	public static class EditorFactory
	{
		/// <summary>
		/// Keys are matched case-sensitively. Some keys, such as "dateandtime" and "datetime",
		/// share one view name.
		/// </summary>
		private static readonly Dictionary<string, string> register;
		static EditorFactory()
		{
			register = new Dictionary<string, string>()
			{
				{ "string", "StringEditor"},
				{ "check", "BoolEditor"},
				{ "combo", "ComboEditor"},
				{ "date", "DateEditor"},
				{ "longtext", "LongTextEditor"},
				{ "passwordtext", "PasswordTextModeEditor"},
				{ "nullablecheck", "NullableBoolEditor"},
				{ "readonly", "ReadOnlyEditor"},
				{ "digits", "DigitsEditor"},
				{ "gridPopup", "GridPopupEditor"},
				{ "array", "LinkArrayEditor"},
				{ "timespan", "TimeSpanEditor"},
				{ "dateandtime", "DateAndTimeEditor"},
				{ "datetime", "DateAndTimeEditor"},
				{ "themeselector", "ThemeSelector"},
				{ "shortcut", "ShortcutEditor"},
				{ "approvalLevels", "ApprovalLevelsEditor"},
				{ "PickApprovalLevelRule", "PickApprovalLevelRuleEditor"},
				{ "Silverdark.Editors.StringFormatEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "StringFormatEditor" },
				{ "radiolist", "RadioListEditor" },
				{ "Silverdark.Editors.ImagePicker.ImageInfoEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ImageInfoEditor" },
				{ "ChartSeriesEditor", "ChartSeriesEditor" },
				{ "Silverdark.Editors.TextMergeFieldSelectorEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TextMergeFieldSelectorEditorView" }
			};
		}

		public static string GetViewName(string className)
		{
			if (String.IsNullOrEmpty(className)) return null;

			if (className.StartsWith("default:"))
			{
				// "default:check" looks up "check" and returns "BoolEditor"; "default:unknown"
				// returns null instead of the input.
				if (register.ContainsKey(className.Substring("default:".Length)))
				{
					return register[className.Substring("default:".Length)];
				}
					return null;
			}

			// An unregistered name without the prefix comes back unchanged, so "CustomEditor"
			// returns "CustomEditor".
			if (register.ContainsKey(className)) return register[className];
			return className;
		}

		public static Type GetEditorType(string className)
		{
			//convert "x" combobox to full typename
			if (String.IsNullOrEmpty(className)) return null;
			// Here an unregistered name after "default:" throws KeyNotFoundException.
			// "default:check" becomes "ZalvoVia.Mvc.Host.Models.PropertyGrid.BoolEditor".
			if (className.StartsWith("default:"))
				className = register[className.Substring("default:".Length)];
			className = "ZalvoVia.Mvc.Host.Models.PropertyGrid." + className;
			return TorveNor.Utilities.TypeUtilities.FindTypeByFullName(className, true);
		}
	}
}
