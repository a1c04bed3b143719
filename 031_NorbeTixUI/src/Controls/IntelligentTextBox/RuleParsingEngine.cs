/*
 * Regex-based text rules, each with a list of actions, plus the context through which an action
 * reports how it ended. A TextRule finds match ranges in a text, and each TextAction runs its
 * handler with an ActionRunContext. The handler ends by calling one of the context's methods,
 * which raises Complete with arguments that say whether there was a replacement text, an element,
 * a field or a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Controls.IntelligentTextBox
{
    public class TextRule
    {
        public TextRule()
        {
            matches = new List<TextRange>();
            Actions = new List<TextAction>();

            // Underline starts true. MatchWords, IsToken and AutoComplete start false.
            Underline = true;
        }

        private List<TextRange> matches;
        public IEnumerable<TextRange> Matches
        {
            get { return matches; }
        }

        public string Name { get; set; }
        public string Pattern { get; set; }

        public bool MatchWords { get; set; }
        public bool IsToken { get; set; }
        public bool AutoComplete { get; set; }
        public bool Underline { get; set; }
        public List<TextAction> Actions { get; set; }

        /// <summary>
        /// The same list instance is cleared and refilled on each call and is also what Matches
        /// exposes, so a result held from an earlier call changes on the next one. Example: Pattern
        /// "\d+" on "a12b3" gives (Start 1, Length 2) and (Start 4, Length 1).
        /// </summary>
        public virtual List<TextRange> GetMatches(string text)
        {
            matches.Clear();

            // The Regex is built anew from Pattern on each call. A null or invalid Pattern throws
            // here.
            Regex regex = new Regex(Pattern);
            foreach (Match m in regex.Matches(text))
            {
                matches.Add(new TextRange() { Start = m.Index, Length = m.Length });
            }

            return matches;
        }
    }

    public class TextRange
    {
        public int Start { get; set; }
        public int Length { get; set; }
    }

    public class TextAction
    {
        public string Name { get; set; }
        public Action<ActionRunContext> ActionHandler { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// When no handler is set, this does nothing.
        /// </summary>
        public void Run(ActionRunContext context)
        {
            if (ActionHandler != null) ActionHandler(context);
        }
    }

    public class ActionRunContext
    {
        public ActionRunContext(string pattern, TextAction action)
        {
            Pattern = pattern;
            Action = action;
        }

        public event EventHandler<ActionCompleteEventArgs> Complete;

        public string Pattern { get; private set; }
        public TextAction Action { get; set; }

        /// <summary>
        /// Same as ElementCompleted: the event arguments leave IsText false.
        /// </summary>
        public void Completed(string textReplacement)
        {
            ElementCompleted(textReplacement);
        }

        public void TextCompleted(string textReplacement)
        {
            // Each of these methods does nothing when Complete has no subscriber.
            if (Complete != null) Complete(this, new ActionCompleteEventArgs() { TextReplacement = textReplacement, IsText = true });
        }

        public void ElementCompleted(string textReplacement)
        {
            if (Complete != null) Complete(this, new ActionCompleteEventArgs() { TextReplacement = textReplacement });
        }

        public void ReplaceTextWithField(ElementSpan field)
        {
            if (Complete != null) Complete(this, new ActionCompleteEventArgs() { Field = field });
        }

        public void Canceled()
        {
            if (Complete != null) Complete(this, new ActionCompleteEventArgs() { Canceled = true });
        }
    }

    public class ActionCompleteEventArgs : EventArgs
    {
        public bool Canceled { get; set; }
        public string TextReplacement { get; set; }
        public bool IsText { get; set; }
        public ElementSpan Field { get; set; }
    }
}
