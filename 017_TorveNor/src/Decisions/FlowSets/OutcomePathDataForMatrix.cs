/*
 * Designer wrapper that exposes a matrix rule's true and false outcome paths, stored as extra data
 * on the rule under fixed keys. It matches OutcomePathData for plain rules, except that the
 * pickers also require the matrix's single output to resolve to bool. Dropdown options are the
 * template folder's defined outcome paths plus a done path.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace Decisions.FlowSets
{
    public class OutcomePathDataForMatrix
    {
        public OutcomePathDataForMatrix(MatrixRule r)
        {
            this.r = r;
        }

        private MatrixRule r;

        public static string TRUE_PATH_KEY = "true_outcome_path";

        public static string FALSE_PATH_KEY = "false_outcome_path";

        public bool ShowOutcomePaths
        {
            get
            {
                FlowSetTemplateFolderData data = RuleSetUtility.GetDataForRule(r);
                if (data == null)
                {
                    return false;
                }

                // The null-conditional gives a null type name when the output description has no
                // type. The comparison with bool below then decides visibility.
                Type type = TypeUtilities.FindTypeByFullName(r.SingleOutputDataDescription.Type?.GetTypeName());
                // The path pickers are shown only when the folder defines outcome paths and the
                // matrix's single output resolves to bool.
                return !ArrayUtilities.IsEmpty(data.DefinedOutcomePaths) && type == typeof(bool);
            }
        }
        
        [BooleanPropertyHidden(nameof(ShowOutcomePaths))]
        [SelectStringEditor(nameof(AllOutcomePaths))]
        [PropertyClassification(0, "Outcome Path On True", new[] { "[Ruleset Outcome Path]" })]
        public string OutcomePathOnTrue
        {
            get
            {
                // Returns null when unset or when the stored value isn't a string.
                if (r.GetExtraData(TRUE_PATH_KEY) != null)
                {
                    return r.GetExtraData(TRUE_PATH_KEY) as string;
                }

                return null;
            }
            // Writes straight to the matrix rule, so the value is kept with the rule rather than
            // with this wrapper.
            set { r.SetExtraData(TRUE_PATH_KEY, value); }
        }

        [BooleanPropertyHidden(nameof(ShowOutcomePaths))]
        [SelectStringEditor(nameof(AllOutcomePaths))]
        [PropertyClassification(0, "Outcome Path On False", new[] { "[Ruleset Outcome Path]" })]
        public string OutcomePathOnFalse
        {
            get
            {
                if (r.GetExtraData(FALSE_PATH_KEY) != null)
                {
                    return r.GetExtraData(FALSE_PATH_KEY) as string;
                }

                return null;
            }
            set { r.SetExtraData(FALSE_PATH_KEY, value); }
        }

        [PropertyHidden(true)]
        public string[] AllOutcomePaths
        {
            get
            {
                FlowSetTemplateFolderData data = RuleSetUtility.GetDataForRule(r);
                if (data == null)
                {
                    return new string[] { };
                }

                // Without defined paths the list is empty, even when a done name is set. For
                // example, defined paths ['A','B'] with a null DonePathName give ['A','B','Done'].
                if (!ArrayUtilities.IsEmpty(data.DefinedOutcomePaths))
                {
                    return data.DefinedOutcomePaths.Concat(new[] { data.DonePathName ?? "Done" }).ToArray();
                }

                return new string[] { };
            }
        }
    }
}
