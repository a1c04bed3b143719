/*
 * Holds text and text-list operations, each exposed as a step: comparisons, containment, list
 * membership, length and per-character checks, splitting, joining, trimming, extraction, regex
 * matching, conversion between strings and bytes, and Base64. The class has no fields, so each
 * method works only on its arguments and calls can be made in any order. Many operations come in
 * groups: a short overload fixes the caseInsensitive flag or a count and forwards to a fuller
 * sibling, and the negative forms invert a positive one. Case-insensitive branches mostly use
 * ordinal ignore-case comparison. Some case-sensitive branches call string.Compare or StartsWith
 * without a comparison type, so they compare under the current culture.
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Methods below that carry ExcludeMethodOnAutoRegister are thin overloads. Each forwards to a
    /// sibling that takes the full argument list, often with caseInsensitive fixed.
    /// </summary>
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [TorveNor.Design.Flow.EmbeddedElement]
    [AutoRegisterMethodsOnClass(true, new string[] { "Data", "Text" })]
    [AutoRegisterMethodsAsRuleSteps(false, new string[] { "Text Rules" })]
    public class StringSteps
    {
        // Forwards with caseInsensitive set to true, so "ABC" contains "b" here but not through
        // ContainsString.
        [ExcludeMethodOnAutoRegister]
        public bool ContainsStringCaseInsensitive(string source, string containingText)
        {
            return ContainsStringCaseSensitive(source, containingText, true);
        }

        [ExcludeMethodOnAutoRegister]
        public bool ContainsString(string source, string containingText)
        {
            return ContainsStringCaseSensitive(source, containingText, false);
        }
        // A null or empty source or search text yields false, so an empty search string never
        // counts as found, although string.Contains alone would report true for it. With the flag
        // set, an ordinal ignore-case IndexOf is used; otherwise string.Contains does an ordinal
        // match.
        [AutoRegisterMethod("String Contains")]
        public bool ContainsStringCaseSensitive(string source, string containingText, bool caseInsensitive)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(containingText))
                return false;
            else
                if (caseInsensitive)
                    return source.IndexOf(containingText, StringComparison.OrdinalIgnoreCase) >= 0;
                else
                    return source.Contains(containingText);
        }

        // Returns the zero-based index of the first match, or -1 when either string is null or
        // empty or nothing matches. For example, "abcABC" with "B" gives 4 with the flag off and 1
        // with it on.
        public int IndexOfTextWithinText(string source, string containingText, bool caseInsensitive)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(containingText))
                return -1;
            else
                if (caseInsensitive)
                    return source.IndexOf(containingText, StringComparison.OrdinalIgnoreCase);
                else
                    return source.IndexOf(containingText, StringComparison.Ordinal);
        }

        // Inverts EqualsStringCaseSensitive and inherits its handling of nulls: two nulls are
        // equal and give false, while null against an empty string gives true.
        [ExcludeMethodOnAutoRegister]
        public bool NotEquals(string string1, string string2, bool caseInsensitive)
        {
            return !EqualsStringCaseSensitive(string1, string2, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool NotContainsString(string source, string containingText)
        {
            return NotContainsStringCaseSensitive(source, containingText, false);
        }

        // The positive test returns false for null or empty inputs, so this returns true for them;
        // an empty search text is reported as not contained.
        [ExcludeMethodOnAutoRegister]
        public bool NotContainsStringCaseSensitive(string source, string containingText, bool caseInsensitive)
        {
            return !ContainsStringCaseSensitive(source, containingText, caseInsensitive);
        }

        // paddingCharacter is expected to hold a single character, and longer strings raise
        // BusinessRuleException before any padding. When lengthOfResultString is not greater than
        // the source length, the source comes back unchanged. Otherwise PadStringToRight("7", "0",
        // 3) gives "700".
        public string PadStringToRight(string source, string paddingCharacter, int lengthOfResultString)
        {
            if (paddingCharacter.Length > 1)
            {
                throw new BusinessRuleException("You can only use a 1 character string for padding steps.");
            }
            return source.PadRight(lengthOfResultString, paddingCharacter[0]);
        }

        // Follows the same rule as the right-padding step. PadStringToLeft("7", "0", 3) gives
        // "007", which zero-fills a number to a fixed width.
        public string PadStringToLeft(string source, string paddingCharacter, int lengthOfResultString)
        {
            if (paddingCharacter.Length > 1)
            {
                throw new BusinessRuleException("You can only use a 1 character string for padding steps.");
            }
            return source.PadLeft(lengthOfResultString, paddingCharacter[0]);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringIsInList(string value, string[] list)
        {
            return StringIsInListCaseSensitive(value, list, false);
        }
        
        // Scans the array for the first element that equals value under ordinal comparison, with
        // or without case, and returns true on a match. The list must not be null, because
        // FirstOrDefault is called on it directly. Example: {"Red", "Blue"} with "blue" gives
        // false with the flag off and true with it on.
        [AutoRegisterMethod("String Is in List")]
        [AutoRegisterMethodAsRuleStep("String Is in List",  new string[] { "Text Rules" , "List Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool StringIsInListCaseSensitive(string value, string[] list, bool caseInsensitive)
        {
            if (caseInsensitive)
                return list.FirstOrDefault(l => string.Compare(l, value, StringComparison.OrdinalIgnoreCase) == 0) != null;
            else
                return list.FirstOrDefault(l => string.Compare(l, value, StringComparison.Ordinal) == 0) != null;
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringIsNotInList(string value, string[] list)
        {
            return StringIsNotInListCaseSensitive(value, list, false);
        }

        // Repeats the same scan as the in-list step with == null in place of != null. The two
        // results are therefore always opposites for the same arguments.
        [AutoRegisterMethod("String Is Not in List")]
        public bool StringIsNotInListCaseSensitive(string value, string[] list, bool caseInsensitive)
        {
            if (caseInsensitive)
                return list.FirstOrDefault(l => string.Compare(l, value, StringComparison.OrdinalIgnoreCase) == 0) == null;
            else
                return list.FirstOrDefault(l => string.Compare(l, value, StringComparison.Ordinal) == 0) == null;
        }

        
        
        // Whitespace counts as content here, so "  " gives false.
        [AutoRegisterMethodAsRuleStep("Is Empty")]
        [AutoRegisterMethod("Is Empty")]
        [AutoRegisterMethodForMatrixRule]
        public bool StringIsNullOrEmpty(string value)
        {
            return String.IsNullOrEmpty(value);
        }
        [AutoRegisterMethod("Is Not Empty")]
        public bool StringIsNotNullOrEmpty(string value)
        {
            return !String.IsNullOrEmpty(value);
        }

        // Only the ordinary space character is removed; tabs, line breaks and non-breaking spaces
        // stay. A null value passes through as null instead of throwing.
        [AutoRegisterMethod("Remove Spaces")]
        public string RemoveSpaces(string val)
        {
            if (val == null)
                return null;
            return val.Replace(" ", "");
        }

        // A null or empty A sorts before any non-empty B. When both are empty the answer is false,
        // as the inline notes explain. When only B is empty, A.CompareTo returns a positive value,
        // including for null, so the answer is false.
        [AutoRegisterMethod("TextA Alphabetically Comes Before TextB")]
        public bool TextAAlphabeticallyComesBeforeTextB(string textA, string textB)
        {
            if (string.IsNullOrEmpty(textA) && string.IsNullOrEmpty(textB))
            { 
                // return false here because some people are using this in a decending sort by reversing the A & B...
                //  technically these are "equal"..  but should not be asking for #A to come before #B 
                return false;
            }
            else if (string.IsNullOrEmpty(textA))
            {
                // they are not both empty - one has something - return true because it's "extremely low" 
                return true;
            }
            // String.CompareTo is culture-sensitive. Under typical cultures "apple" comes before
            // "Banana", although ordinal order would put 'B' first.
            return textA.CompareTo(textB) < 0;
        }

        [ExcludeMethodOnAutoRegister]
        public bool EqualsString(string value1, string value2)
        {
            return EqualsStringCaseSensitive(value1, value2, false);
        }

        // With the flag set, the comparison is ordinal ignore-case. With it off, string.Compare
        // without a comparison type compares under the current culture. In both branches two nulls
        // are equal, but null and an empty string are not, because string.Compare orders null
        // before any string.
        [AutoRegisterMethod("String Equals - Advanced")]
        public bool EqualsStringCaseSensitive(string value1, string value2, bool caseInsensitive = false)
        {
            if (caseInsensitive)
                return string.Compare(value1, value2, StringComparison.OrdinalIgnoreCase) == 0;
            else
                return string.Compare(value1, value2) == 0;
        }

        // Forwards with the flag on, so "ABC" equals "abc" here.
        [AutoRegisterMethod("String Equals - Case Insensitive")]
        public bool EqualsWithoutCase(string value1, string value2)
        {
            return EqualsStringCaseSensitive(value1, value2, true);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringStartsWith(string input, string startwith)
        {
            return StringStartsWithCaseSensitive(input, startwith, false);
        }

        // A null input yields false, but startWith must not be null because StartsWith is called
        // with it. The case-sensitive branch uses the one-argument StartsWith, which compares
        // under the current culture; the other branch is ordinal ignore-case. An empty startWith
        // returns true for any non-null input.
        [AutoRegisterMethod("String Starts With")]
        public bool StringStartsWithCaseSensitive(string input, string startWith, bool caseInsensitive)
        {
            if (input == null)
                return false;
            if (caseInsensitive)
                return input.StartsWith(startWith, StringComparison.OrdinalIgnoreCase);
            else
                return input.StartsWith(startWith);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringEndsWiths(string input, string endswith)
        {
            return StringEndsWithCaseSensitive(input, endswith, false);
        }

        // Mirrors the starts-with step. A null input gives false, an empty endsWith gives true,
        // and the case-sensitive branch uses the culture-sensitive one-argument EndsWith.
        [AutoRegisterMethod("String Ends With")]
        public bool StringEndsWithCaseSensitive(string input, string endsWith, bool caseInsensitive)
        {
            if (input == null)
                return false;
            if (caseInsensitive)
                return input.EndsWith(endsWith, StringComparison.OrdinalIgnoreCase);
            else
                return input.EndsWith(endsWith);
        }

        // A null or empty input gives false before the list is read, so an empty string never
        // matches, not even an empty prefix. Otherwise the prefixes are tried in order and the
        // first hit returns true. For example, "INV-204" with {"PO-", "INV-"} is true on the
        // second entry. The startsWith array must not be null.
        [AutoRegisterMethod("String Starts with Any in List")]
        [AutoRegisterMethodAsRuleStep("String Starts with Any in List", new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool StringStartsWithAnyInListCaseSensitive(string input, string[] startsWith, bool caseInsensitive)
        {
            if (input == null || input.Length == 0)
                return false;
            else
                foreach (string start in startsWith)
                {
                    bool sw = StringStartsWithCaseSensitive(input, start, caseInsensitive);
                    if (sw)
                        return true;
                }
            return false;
        }

        // Works like the prefix version on suffixes. A null or empty input is false, the first
        // matching suffix returns true, and endsWith must not be null.
        [AutoRegisterMethod("String Ends with Any in List")]
        [AutoRegisterMethodAsRuleStep("String Ends with Any in List", new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool StringEndsWithAnyInListCaseSensitive(string input, string[] endsWith, bool caseInsensitive)
        {
            if (input == null || input.Length == 0)
                return false;
            else
                foreach (string start in endsWith)
                {
                    bool sw = StringEndsWithCaseSensitive(input, start, caseInsensitive);
                    if (sw)
                        return true;
                }
            return false;
        }

        // The negation of the any-prefix step, so a null or empty input returns true here.
        [AutoRegisterMethod("String Does Not Start with Any in List")]
        [AutoRegisterMethodAsRuleStep("String Does Not Start with Any in List", new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool StringDoesNotStartWithAnyInListCaseSensitive(string input, string[] startsWith, bool caseInsensitive)
        {
            return !StringStartsWithAnyInListCaseSensitive(input, startsWith, caseInsensitive);
        }

        // The negation of the any-suffix step; a null or empty input returns true.
        [AutoRegisterMethod("String Does Not End with Any in List")]
        [AutoRegisterMethodAsRuleStep("String Does Not End with Any in List", new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool StringDoesNotEndsWithAnyInListCaseSensitive(string input, string[] endsWith, bool caseInsensitive)
        {
            return !StringEndsWithAnyInListCaseSensitive(input, endsWith, caseInsensitive);
        }

        // Compares the lengths of the two texts, not their contents. Null counts as length 0, so
        // LongerThan("ab", null) is true and LongerThan(null, "") is false.
        [AutoRegisterMethod("Is Longer Than")]
        [AutoRegisterMethodAsRuleStep("Longer Than", new string[] { "Text Rules" , "Length Rules"}, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool LongerThan(string value1, string value2)
        {
            return (value1?.Length ?? 0) > (value2?.Length ?? 0);
        }

        // Null counts as length 0, so a null value equals length 0 just as an empty string does.
        [AutoRegisterMethodAsRuleStep("Length Equals", new string[] { "Text Rules", "Length Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethod("Length Equals")]
        public bool LengthEquals(string value1, int length)
        {
            return (value1?.Length ?? 0) == length;
        }

        // The negation of LengthEquals, including its rule that null counts as zero.
        public bool LengthNotEquals(string value1, int length)
        {
            return !LengthEquals(value1, length);
        }

        // Null counts as length 0. For example, "abc" is greater than 2 but not greater than 3.
        [AutoRegisterMethodAsRuleStep("Length Greater Than", new string[] { "Text Rules", "Length Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool LengthGreaterThan(string value1, int length)
        {
            return (value1?.Length ?? 0) > length;
        }

        // Null counts as length 0, so null is less than any positive length.
        [AutoRegisterMethodAsRuleStep("Length Less Than", new string[] { "Text Rules", "Length Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool LengthLessThan(string value1, int length)
        {
            return (value1?.Length ?? 0) < length;
        }
        // Each argument is checked, and a null raises a plain Exception that names the argument.
        // Every non-overlapping, ordinally matched occurrence is replaced. An empty toReplace
        // makes string.Replace throw ArgumentException.
        public string ReplaceText(string source, string toReplace, string replaceWith)
        {
            if (source == null)
                throw new Exception("source is null");

            if (toReplace == null)
                throw new Exception("toReplace is null");

            if (replaceWith == null)
                throw new Exception("replaceWith is null");

            return source.Replace(toReplace, replaceWith);
        }
        // A null on either side yields an empty array rather than the other list. Otherwise order
        // and duplicates are kept, so {"a", "b"} and {"b"} give {"a", "b", "b"}.
        [AutoRegisterMethod("List Concat")]
        public string[] ListConcat(string[] list1, string[] list2)
        {
            if (list1 == null || list2 == null)
                return new string[] { };
            else
                return list1.Concat(list2).ToArray();
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringContains(string[] list, string value)
        {
            return StringListContainsCaseSensitive(list, value, false);
        }

        // A null list gives false. The case-sensitive branch calls string.Compare without a
        // comparison type, so it compares under the current culture, unlike the ordinal comparison
        // in StringIsInListCaseSensitive.
        [AutoRegisterMethod("String List Contains")]
        public bool StringListContainsCaseSensitive(string[] list, string value, bool caseInsensitive)
        {
            if (list == null)
                return false;
            else
            {
                if (caseInsensitive)
                {
                    if (list.FirstOrDefault(l => string.Compare(l, value, StringComparison.OrdinalIgnoreCase) == 0) != null)
                        return true;
                    else
                        return false;
                }
                else
                {
                    if (list.FirstOrDefault(l => string.Compare(l, value) == 0) != null)
                        return true;
                    else
                        return false;
                }
            }
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsAtPosition(string[] list, string value, int index)
        {
            return StringListContainsAtPositionCaseSensitive(list, value, index, false);
        }

        // index is zero-based, unlike the one-based character positions used further down. The
        // Where filter pairs each element with its index, so only the element at index is
        // compared. An index outside the array simply yields false. Example: {"a", "b"} with "b"
        // is true at index 1 and false at index 0.
        [AutoRegisterMethod("String List Contains at Position")]
        public bool StringListContainsAtPositionCaseSensitive(string[] list, string value, int index, bool caseInsensitive)
        {
            if (list == null)
                return false;
            else
            {
                if (caseInsensitive)
                {
                    return list.Where((t, i) => i == index && string.Compare(t, value, StringComparison.OrdinalIgnoreCase) == 0).Any();
                }
                else
                {
                    return list.Where((t, i) => i == index && string.Compare(t, value) == 0).Any();
                }
            }
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringContainsAll(string[] list, string[] values)
        {
            return StringListContainsAllCaseSensitive(list, values, false);
        }

        // Except yields the distinct entries of values that are missing from list, and true means
        // none are missing. An empty values array therefore gives true, duplicates in values are
        // checked once, and values must not be null. Example: list {"x", "y", "z"} with values
        // {"y", "x"} gives true, and adding "w" to values gives false.
        [AutoRegisterMethod("String List Contains All")]
        public bool StringListContainsAllCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            if (list == null)
                return false;
            else
                if (caseInsensitive)
            {
                    if (values.Except(list, StringComparer.OrdinalIgnoreCase).Any())
                        return false;
                    else
                        return true;
                }
            else
            {
                if (values.Except(list).Any())
                    return false;
                else
                    return true;
            }
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsMoreThanOne(string[] list, string[] values)
        {
            return StringListContainsMoreThanOneCaseSensitive(list, values, false);
        }

        // Intersect yields the distinct list elements that also appear in values, so repeats count
        // once. List {"a", "a", "b"} with values {"a"} counts 1 and returns false; with values
        // {"a", "b"} it counts 2 and returns true. The default comparer in the case-sensitive
        // branch is ordinal.
        [AutoRegisterMethod("String List Contains More than One")]
        public bool StringListContainsMoreThanOneCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            if (list == null)
                return false;
            else
                if (caseInsensitive)
            {
                if (list.Intersect(values, StringComparer.OrdinalIgnoreCase).Count() > 1)
                    return true;
                else
                    return false;
            }
            else
            {
                if (list.Intersect(values).Count() > 1)
                    return true;
                else
                    return false;
            }
        }
        
        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsCount(string[] list, string[] values, int number)
        {
            return StringListContainsCountCaseSensitive(list, values, number, false);
        }

        // Counts distinct matches the same way as the more-than-one step but requires an exact
        // count, so with number 2, three distinct matches give false. A number of 0 is true when
        // list is non-null and shares nothing with values.
        [AutoRegisterMethod("String List Contains Count")]
        [AutoRegisterMethodAsRuleStep("List Contains Count", new string[] { "List" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool StringListContainsCountCaseSensitive(string[] list, string[] values, int number, bool caseInsensitive)
        {
            if (list == null)
                return false;
            else
                if (caseInsensitive)
            {
                if (list.Intersect(values, StringComparer.OrdinalIgnoreCase).Count() == number)
                    return true;
                else
                    return false;
            }
            else
            {
                if (list.Intersect(values).Count() == number)
                    return true;
                else
                    return false;
            }
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsTwoOf(string[] list, string[] values)
        {
            return StringListContainsCountCaseSensitive(list, values, 2, false);
        }

        // The Two, Three, Four and Five of steps all forward to the exact-count step. Each
        // therefore means exactly that many distinct matches, not at least that many.
        [AutoRegisterMethod("String List Contains Two of")]
        public bool StringListContainsTwoOfCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            return StringListContainsCountCaseSensitive(list, values, 2, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsThreeOf(string[] list, string[] values)
        {
            return StringListContainsCountCaseSensitive(list, values, 3, false);
        }

        [AutoRegisterMethod("String List Contains Three of")]
        public bool StringListContainsThreeOfCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            return StringListContainsCountCaseSensitive(list, values, 3, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsFourOf(string[] list, string[] values)
        {
            return StringListContainsCountCaseSensitive(list, values, 4, false);
        }

        [AutoRegisterMethod("String List Contains Four of")]
        public bool StringListContainsFourOfCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            return StringListContainsCountCaseSensitive(list, values, 4, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringListContainsFiveOf(string[] list, string[] values)
        {
            return StringListContainsCountCaseSensitive(list, values, 5, false);
        }

        [AutoRegisterMethod("String List Contains Five of")]
        public bool StringListContainsFiveOfCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            return StringListContainsCountCaseSensitive(list, values, 5, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringContainsAny(string[] list, string[] values)
        {
            return StringListContainsAnyCaseSensitive(list, values, false);
        }

        // Returns true as soon as one element is shared, under ordinal comparison with or without
        // case. An empty values array gives false. In this step, unlike the single-value contains
        // step, the case-sensitive branch is ordinal.
        [AutoRegisterMethod("String List Contains Any")]
        public bool StringListContainsAnyCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            if (list == null)
                return false;
            else
            {
                StringComparer comparissonMethod;

                if (caseInsensitive)
                    comparissonMethod = StringComparer.OrdinalIgnoreCase;
                else
                    comparissonMethod = StringComparer.Ordinal;

                if (list.Intersect(values, comparissonMethod).Any())
                    return true;
                else
                    return false;
            }
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringArrayDoesNotContains(string[] list, string value)
        {
            return StringListDoesNotContainCaseSensitive(list, value, false);
        }

        // The positive step returns false for a null list, so a null list is reported as not
        // containing the value.
        [AutoRegisterMethod("String List Does Not Contain")]
        public bool StringListDoesNotContainCaseSensitive(string[] list, string value, bool caseInsensitive)
        {
            return !StringListContainsCaseSensitive(list, value, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringArrayDoesNotContainAll(string[] list, string[] values)
        {
            return StringListDoesNotContainAllCaseSensitive(list, values, false);
        }

        // True when at least one value is missing from list, or when list is null.
        [AutoRegisterMethod("String List Does Not Contain All")]
        public bool StringListDoesNotContainAllCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            return !StringListContainsAllCaseSensitive(list, values, caseInsensitive);
        }

        [ExcludeMethodOnAutoRegister]
        public bool StringArrayDoesNotContainAny(string[] list, string[] values)
        {
            return StringListDoesNotContainAnyCaseSensitive(list, values, false);
        }

        // True when list and values share nothing, when values is empty, or when list is null.
        [AutoRegisterMethod("String List Does Not Contain Any")]
        public bool StringListDoesNotContainAnyCaseSensitive(string[] list, string[] values, bool caseInsensitive)
        {
            return !StringListContainsAnyCaseSensitive(list, values, caseInsensitive);
        }

        [AutoRegisterMethod("Text List Is Empty")]

        public bool IsEmpty(string[] list)
        {
            return ArrayUtilities.IsEmpty(list);
        }

        [AutoRegisterMethod("Text List Is Not Empty")]
        public bool IsNotEmpty(string[] list)
        {
            return !ArrayUtilities.IsEmpty(list);
        }

        // Array.Sort sorts the passed array in place and returns that same array, so the caller's
        // list is reordered too. The default string comparer compares under the current culture,
        // and null elements sort first.
        public string[] SortStrings(string[] source)
        {
            System.Array.Sort(source);
            return source;
        }

        // String.Join places separator only between elements, so {"a", "b", "c"} with ", " gives
        // "a, b, c". Null elements become empty text, and a null separator acts as empty.
        public string JoinStrings(string[] source, string separator)
        {
            return String.Join(separator, source);
        }
        public string JoinStringsWithoutSeparator(string[] source)
        {
            return String.Join(String.Empty, source);
        }
        // StringSplitOptions.None keeps empty pieces, so "a,,b" with "," gives {"a", "", "b"}, and
        // a trailing separator yields a trailing empty string. A null source gives null rather
        // than an empty array.
        public string[] SplitString(string source, string seperator)
        {
            if (source == null)
                return null;
            return source.Split(new string[] { seperator }, StringSplitOptions.None);
        }

        // "\r\n" is listed first, so at a position where it occurs it wins over "\r" and no empty
        // piece appears between the two characters. Mixed line endings in one text all split.
        // Empty pieces are kept, so a text that ends in a line break ends with an empty element.
        public string[] SplitStringByNewLine(string source)
        {
            if (source == null)
                return null;
            return source.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
        }

        // Cuts the source before each zero-based position once the positions are sorted. Example:
        // "ABCDEFG" with {5, 2} sorts to {2, 5} and gives "AB", "CDE", "FG". A position at or past
        // the end either raises BusinessRuleException or, when failIfPositionNotFound is false,
        // stops the cutting, and the remainder becomes the last piece.
        public string[] SplitStringByCharacterPositions(string source, int[] positions, bool failIfPositionNotFound)
        {
            if (source == null)
                return null;

            List<string> listToReturn = new List<string>();
            // Array.Sort works in place, so the caller's positions array comes back sorted.
            // Sorting keeps lastPosition from decreasing, which keeps the Substring length below
            // non-negative.
            Array.Sort(positions);
            int lastPosition = 0;
            for (int i = 0; i < positions.Length; i++)
            {
                if (positions[i] >= source.Length)
                {
                    if (failIfPositionNotFound)
                    {
                        throw new BusinessRuleException("The source text is not long enough.  Index requested: " + positions[i] + " but total length: " + source.Length);
                    }
                    else
                    {
                        break;
                    }
                }
                // A repeated position gives an empty piece, and position 0 gives an empty first
                // piece.
                listToReturn.Add(source.Substring(lastPosition, positions[i] - lastPosition));
                lastPosition = positions[i];
            }
            // Adds the tail after the last cut. With no positions, a non-empty source comes back
            // as one piece and an empty source gives an empty array.
            if (lastPosition < source.Length)
            {
                listToReturn.Add(source.Substring(lastPosition));
            }
            return listToReturn.ToArray();
        }

        // ToTitleCase uses the current culture: it upper-cases the first letter of each word and
        // lowers the rest, but leaves words written wholly in capitals as they are, so "hello
        // WORLD" becomes "Hello WORLD". An empty input returns null, not an empty string.
        public string Capitalize(string value)
        {
            if (!String.IsNullOrEmpty(value))
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value);
            return null;
        }

        // ToLower uses the current culture, so the result for letters such as 'I' depends on it.
        // value must not be null.
        public string LowerCase(string value)
        {
            return value.ToLower();
        }

        // ToUpper also follows the current culture, and value must not be null.
        public string UpperCase(string value)
        {
            return value.ToUpper();
        }

        // This takes a string such as MyVar and returns My Var
        public string SplitCamelCase(string value)
        {
            return StringUtils.SplitCamelCaseString(value);
        }

        // A null input is matched as empty text, so a pattern such as "^$" matches null. The match
        // is unanchored: "\d" succeeds anywhere in the input unless the pattern itself uses ^ and
        // $. No options are passed, so matching is case-sensitive.
        [AutoRegisterMethod("Regex Match")]
        [AutoRegisterMethodAsRuleStep("Regex Match", new string[] { "Text Rules" , "Regex" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool RegexMatch(string input, string pattern)
        {
            return Regex.Match((input??String.Empty), pattern).Success;
        }

        // The inverse of RegexMatch, including its rule that null is matched as empty text.
        [AutoRegisterMethod("Regex Does Not Match")]
        [AutoRegisterMethodAsRuleStep("Regex Does Not Match", new string[] { "Text Rules", "Regex" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool RegexNotMatch(string input, string pattern)
        {
            return !RegexMatch(input, pattern);
        }

        // The options array is folded with bitwise OR into one RegexOptions value, so {IgnoreCase,
        // Multiline} applies both. A null or empty array means no options.
        public string[] RegexGetMatchesAdvanced(string input, string pattern, System.Text.RegularExpressions.RegexOptions[] options)
        {
            RegexOptions optionToUse = RegexOptions.None;

            if (options != null && options.Length > 0)
            {
                foreach (var option in options)
                {
                    optionToUse |= option;
                }
            }

            // Regex.Matches returns the matches in order of position, and each match's Value is
            // collected. When nothing matches, the method returns null rather than an empty array,
            // so callers have to handle null.
            MatchCollection matchCollection = Regex.Matches(input, pattern, optionToUse);
            List<string> listToReturn = new List<string>();//the user likes to be able to update the list

            if (matchCollection != null && matchCollection.Count > 0)
            {
                foreach (System.Text.RegularExpressions.Match match in matchCollection)
                {
                    listToReturn.Add(match.Value);
                }
                return listToReturn.ToArray();
            }

            return null;
        }

        // A null or empty input is returned unchanged before the pattern is used. Options are
        // combined as in the advanced match step. replacement can refer to groups, so pattern
        // "(\d+)-(\d+)" with "$2-$1" turns "10-20" into "20-10".
        public string RegexReplace(string input, string pattern, string replacement, System.Text.RegularExpressions.RegexOptions[] options)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            RegexOptions optionToUse = RegexOptions.None;

            if (options != null && options.Length > 0)
            {
                foreach (var option in options)
                {
                    optionToUse |= option;
                }
            }

            return Regex.Replace(input, pattern, replacement, optionToUse);
        }

        // Collects every digit in order and ignores everything else, signs and separators
        // included, so "A1-B23" gives 123 and "-5" gives 5. Int32.Parse throws OverflowException
        // once the joined digits exceed 2147483647, as they do for an 11-digit phone number.
        [AutoRegisterMethod("Get Number From String (int)")]
        public int GetWholeNumbersFromString(string s)
        {
            string number = "";
            for (int i = 0; i < s.Length; i++)
            {
                if (Char.IsDigit(s[i]))
                    number += s[i];
            }
            if (number.Length == 0)
            {
                throw new Exception("No numbers found in " + s);
            }
            return Int32.Parse(number);
        }

        // Digits and dots are collected in order, so "Price: $1,234.50" gives "1234.50" and the
        // value 1234.50, because the comma is dropped.
        [AutoRegisterMethod("Get Number From String (decimal)")]
        public decimal GetNumbersFromStringDecimal(string s)
        {
            if (s == null)
                throw new Exception("input string not provided for getting numbers from string");

            string number = "";
            for (int i = 0; i < s.Length; i++)
            {
                // Dots are kept along with digits, so "v1.2.3" gives "1.2.3" and Decimal.Parse
                // fails. Parsing always treats the dot as the decimal separator.
                if (Char.IsDigit(s[i]) || s[i] == '.')
                    number += s[i];
            }
            if (number.Length == 0)
            {
                throw new Exception("No numbers found in " + s);
            }
            return Decimal.Parse(number, CultureInfo.InvariantCulture);
        }

        // Returns the text between the first startText and the first endText that follows it.
        // Example: "id=42;x=7;" with "x=" and ";" is cut to "7;" and returns "7". Each empty or
        // missing argument raises a plain Exception.
        public string ExtractTextFromText(string sourceText, string startText, string endText)
        {
            if (string.IsNullOrEmpty(sourceText))
                throw new Exception("source text is required");

            if (string.IsNullOrEmpty(startText))
                throw new Exception("start text is required");

            if (string.IsNullOrEmpty(endText))
                throw new Exception("end text is required");

            if (!sourceText.Contains(startText))
                throw new Exception("source text does not contain:" + startText);

            if (!sourceText.Contains(endText))
                throw new Exception("source text does not contain:" + endText);

            // Cuts away everything up to and including the first startText, so the end search
            // below cannot match an endText that lies before the start.
            sourceText = sourceText.Substring(sourceText.IndexOf(startText) + startText.Length);

            // Needed because endText may occur only before startText. For example, "a;b=1" with
            // "b=" and ";" passes the earlier check but leaves "1", which has no ";".
            if (!sourceText.Contains(endText))
                throw new Exception("source text does not contain after start text:" + endText);
            return sourceText.Substring(0, sourceText.IndexOf(endText));
        }

        // Always case-insensitive, with no way to pass other options. Like the advanced variant,
        // it returns null rather than an empty array when nothing matches.
        public string[] RegexGetMatches(string input, string regex)
        {
            MatchCollection matchCollection = Regex.Matches(input, regex, RegexOptions.IgnoreCase);
            List<string> listToReturn = new List<string>();//the user likes to be able to update the list

            if (matchCollection != null && matchCollection.Count > 0)
            {
                foreach (System.Text.RegularExpressions.Match match in matchCollection)
                {
                    listToReturn.Add(match.Value);
                }
                return listToReturn.ToArray();
            }
            return null;
        }

        // startIndex is zero-based. ArgumentOutOfRangeException is thrown when startIndex plus
        // length runs past the end.
        public string Substring(string input, int startIndex, int length)
        {
            return input.Substring(startIndex, length);
        }

        // Drops the first startIndex characters, so "ABCDEF" with 2 gives "CDEF". A startIndex
        // equal to the length gives an empty string.
        public string RemoveCharsFromStart(string input, int startIndex)
        {
            return input.Substring(startIndex);
        }

        // ASCIIEncoding yields one byte per character and replaces each character above 127 with
        // '?', so "café" becomes the bytes of "caf?".
        public byte[] GetBytesFromString(string str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        // UTF8Encoding.GetBytes writes no byte order mark. Characters outside ASCII take two to
        // four bytes; for example, "é" becomes two bytes.
        public byte[] GetUTF8BytesFromString(string str)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(str);
        }

        // UnicodeEncoding with the default constructor is little-endian UTF-16, two bytes per
        // char, so "A" gives 0x41, 0x00. It round-trips with GetStringFromUnicodeBytes.
        public byte[] GetUnicodeBytesFromString(string str)
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetBytes(str);
        }
        // Encoding.GetEncoding looks up the name and throws ArgumentException for a name it does
        // not know. The named wrappers below pass fixed encoding names.
        public byte[] GetBytesFromStringWithEncoding(string SourceString, string EncodingName)
        {
            Encoding encoding = Encoding.GetEncoding(EncodingName);
            return encoding.GetBytes(SourceString);
        }
        public byte[] GetBytesFromWindows1255String(string SourceString)
        {
            return GetBytesFromStringWithEncoding(SourceString, "Windows-1255");
        }
        public byte[] GetBytesFromISO8559String(string SourceString)
        {
            return GetBytesFromStringWithEncoding(SourceString, "iso-8859-1");
        }
        // ASCII decoding turns each byte above 127 into '?', so this round-trips only text that
        // was pure ASCII.
        public string GetStringFromBytes(byte[] bytes)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetString(bytes, 0, bytes.Length);
        }
        // The default UTF8Encoding does not throw on invalid input: invalid byte sequences decode
        // to the replacement character U+FFFD.
        public string GetStringFromUTF8Bytes(byte[] bytes)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(bytes, 0, bytes.Length);
        }
        // The default UTF32Encoding is little-endian, with four bytes per code point.
        public string GetStringFromUTF32Bytes(byte[] bytes)
        {
            UTF32Encoding encoding = new UTF32Encoding();
            return encoding.GetString(bytes, 0, bytes.Length);
        }
        // Uses the same name lookup as the byte-producing variant and decodes the whole array.
        public string GetStringFromBytesWithEncoding(byte[] Bytes, string EncodingName)
        {
            Encoding encoding = Encoding.GetEncoding(EncodingName);
            return encoding.GetString(Bytes);
        }

        public string GetStringFromWindows1255Bytes(byte[] bytes)
        {
            return GetStringFromBytesWithEncoding(bytes, "Windows-1255");
        }
        public string GetStringFromISO8559Bytes(byte[] bytes)
        {
            return GetStringFromBytesWithEncoding(bytes, "iso-8859-1");
        }
        // Encoding.Unicode is the same little-endian UTF-16 used by GetUnicodeBytesFromString, so
        // the two round-trip.
        public string GetStringFromUnicodeBytes(byte[] bytes)
        {
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }

        public string HtmlToAscii(string html)
        {
            return TorveNor.StringUtils.HtmlToAscii(html);
        }

        public string HtmlToAsciiWithOptions(string html, bool bracketURLNames, bool isMultiLine, bool convertHtmlTags)
        {
            return TorveNor.StringUtils.HtmlToAscii(html, bracketURLNames, isMultiLine, convertHtmlTags, false);
        }

        public bool IsHTMLEmpty(string html)
        {
            return TorveNor.StringUtils.IsHTMLEmpty(html);
        }

        // Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
        // counts as 2. input must not be null.
        public int GetStringLength(string input)
        {
            return input.Length;
        }

        // The bytes are decoded as ASCII text and reshaped line by line. RTF control words are not
        // interpreted and pass into the result as written.
        [ExcludeMethodAsDefault]
        public string RtfToHTML(byte[] rtf)
        {
            string test = rtf.ToString();
            string rtfText;

            ASCIIEncoding asciiE = new ASCIIEncoding();
            rtfText = asciiE.GetString(rtf, 0, rtf.Length);
            StringBuilder builder = new StringBuilder(rtfText);
            // Each space becomes a space followed by &nbsp;, so runs of spaces keep their width in
            // HTML.
            builder.Replace(" ", " &nbsp;");

            StringReader reader = new StringReader(builder.ToString());
            StringWriter writer = new StringWriter();

            // ReadLine accepts \r, \n and \r\n alike, so each line ends with <br> whatever its
            // original break, and the last line gets one too.
            while (reader.Peek() > -1)
            {
                String line = reader.ReadLine();
                writer.Write(line + "<br>");
            }

            string newText = writer.GetStringBuilder().ToString();

            return newText;
        }

        [ExcludeMethodOnAutoRegister]
        public string StripCharacters(string input, char[] charsToStrip)
        {
            return StripCharactersCaseSensitive(input, charsToStrip, false);
        }

        // Replaces every non-overlapping, ordinally matched occurrence of textToReplace. A null
        // newTextToInsert removes the occurrences.
        [AutoRegisterMethod("Replace Text in String")]
        public string StripCharsFromString(string input, string textToReplace, string newTextToInsert)
        {
            return input.Replace(textToReplace, newTextToInsert);
        }

        // The three flags apply in order: Environment.NewLine first, then lone "\r", then lone
        // "\n". With only stripSlashR set, "a\r\nb" becomes "a\nb". Setting both single-character
        // flags removes every kind of line break.
        [AutoRegisterMethod("Strip Special Characters (New Line)")]
        public string StripNewLineCharactersFromString(string input, bool stripNewLine, bool stripSlashR, bool stripSlashN)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            string textToBeProcessed = input;
            if (stripNewLine)
            {
                textToBeProcessed = textToBeProcessed.Replace(System.Environment.NewLine, string.Empty);
            }
            if (stripSlashR)
            {
                textToBeProcessed = textToBeProcessed.Replace("\r", string.Empty);
            }
            if (stripSlashN)
            {
                textToBeProcessed = textToBeProcessed.Replace("\n", string.Empty);
            }
            return textToBeProcessed;
        }
        // Surrogate halves are above 127, so characters outside the Basic Multilingual Plane
        // vanish entirely, and "naïve" becomes "nave". A null input raises ArgumentNullException.
        [AutoRegisterMethod("Strip Non Ascii Characters from String")]
        public static string StripNonAsciiCharsFromString(string inputString)
        {
            if (inputString == null) throw new ArgumentNullException("inputString");

            // create a stringbuilder with a predefined length to improve performance
            StringBuilder sb = new StringBuilder(inputString.Length);

            for (int i = 0; i < inputString.Length; ++i)
            {
                // check if character code is less than 128 (0-127 are the ASCII characters)
                if (inputString[i] < 128)
                    sb.Append(inputString[i]);
            }

            return sb.ToString();
        }

        // Counts non-overlapping occurrences, because the search resumes after each whole match:
        // "aaaa" with "aa" gives 2, not 3. An empty search text gives 0, and the flag selects
        // ordinal matching with or without case.
        [AutoRegisterMethod("Count Instances of String in String")]
        public int CountCharInstanceInString(string input, string stringToFind, bool caseInsensitive)
        {
            StringComparison comparison = (caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);

            // Without this guard, IndexOf with an empty string would keep matching at the same
            // index, because i would never advance and the loop would not end.
            if (stringToFind != null && stringToFind.Length == 0)
                return 0;

            int count = 0;
            int i = 0;
            while ((i = input.IndexOf(stringToFind, i, comparison)) != -1)
            {
                i += stringToFind.Length;
                count++;
            }
            return count;
        }

        // Keeps the input up to and including the nth occurrence of stringToFind, then optionally
        // drops that trailing occurrence. Example: "a/b/c/d" with "/" and 2 gives "a/b/", or "a/b"
        // with alsoRemoveLastFindElement. With fewer than n occurrences the whole input comes
        // back, and the trim then applies only if the input happens to end with the search text.
        [AutoRegisterMethod("Remove String After Nth Instance of String")]
        public string RemoveStringAfterNthInstance(string input, string stringToFind, int nthInstance, bool caseInsensitive, bool alsoRemoveLastFindElement)
        {
            string stringToReturn = SubstringStringByStringNTimes(input, stringToFind, nthInstance, caseInsensitive, false);
            if (alsoRemoveLastFindElement)
            {
                if (stringToReturn.EndsWith(stringToFind, (caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)))
                {
                    stringToReturn = stringToReturn.Substring(0, stringToReturn.Length - stringToFind.Length);
                }
            }
            return stringToReturn;
        }

        // Returns the text after the nth occurrence, so "a/b/c/d" with "/" and 2 gives "c/d".
        [ExcludeMethodOnAutoRegister]
        public string SubstringFromNth(string input, string stringToFind, int nthInstance, bool caseInsensitive)
        {
            return SubstringStringByStringNTimes(input, stringToFind, nthInstance, caseInsensitive, true);
        }

        // Walks from one occurrence to the next, leaving i just past the nth match, then cuts
        // there. With takeTheEndOfTheStrings it returns what follows; otherwise it returns what
        // precedes, the match included. Trace for "a/b/c/d", "/", 2: the first match at 1 sets i
        // to 2, and the second at 3 sets i to 4. The end is then "c/d" and the start "a/b/". A
        // null or empty input is returned as is.
        private static string SubstringStringByStringNTimes(string input, string stringToFind, int nthInstance, bool caseInsensitive, bool takeTheEndOfTheStrings)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            int count = 0;
            string stringToReturn = input;
            int i = 0;
            // An nthInstance of 0 skips the loop with i at 0, giving the whole input as the end or
            // an empty start. A negative nthInstance never equals count, so the loop runs until
            // IndexOf fails and the input is returned unchanged.
            while (count != nthInstance)
            {
                i = stringToReturn.IndexOf(stringToFind, i, (caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
                if (i == -1)
                {
                    break;
                }
                i += stringToFind.Length;
                count++;
            }
            // Running out of matches before n leaves i at -1, and the input is returned whole
            // rather than partly cut.
            if (i == -1)
            {
                return stringToReturn;
            }
            else if (takeTheEndOfTheStrings)
            {
                return stringToReturn.Substring(i);
            }
            else
            {
                return stringToReturn.Substring(0, i);
            }
        }

        // Takes the text after the nth occurrence and, unless alsoRemoveFirstFindElement is set,
        // puts stringToFind back in front. "a/b/c/d" with "/" and 2 gives "/c/d", or "c/d" with
        // the flag set. When the cut changes nothing, for example with too few occurrences, the
        // input is returned without a prefix.
        [AutoRegisterMethod("Remove String Up To Nth Instance of String")]
        public string RemoveStringUpToNthInstance(string input, string stringToFind, int nthInstance, bool caseInsensitive, bool alsoRemoveFirstFindElement)
        {
            string stringToReturn = SubstringStringByStringNTimes(input, stringToFind, nthInstance, caseInsensitive, true);

            if (stringToReturn != null &&  !stringToReturn.Equals(input))
            {
                if (alsoRemoveFirstFindElement == false)
                {
                    if (input.IndexOf(stringToFind) != -1)
                    {
                        // The prefix is the search text as given, not the matched text, which can
                        // differ in case when caseInsensitive is set.
                        stringToReturn = string.Format("{0}{1}", stringToFind, stringToReturn);
                    }
                }
            }
            return stringToReturn;
        }

        [ExcludeMethodOnAutoRegister]
        public string SubstringUpToNth(string input, string stringToFind, int nthInstance, bool caseInsensitive)
        {
            return SubstringStringByStringNTimes(input, stringToFind, nthInstance, caseInsensitive, false);
        }

        // Removes every occurrence of each listed character. With caseInsensitive, the upper-case
        // forms under the current culture are added to the set, so {'a'} strips both 'a' and 'A',
        // while {'A'} adds nothing new and leaves 'a' in place. input must not be null.
        [AutoRegisterMethod("Strip Characters")]
        public string StripCharactersCaseSensitive(string input, char[] charsToStrip, bool caseInsensitive)
        {
            string toStrip = new string(charsToStrip);
            if (caseInsensitive)
                toStrip = toStrip + toStrip.ToUpper();

            foreach (char c in toStrip)
            {
                input = input.Replace(new string(c, 1), string.Empty);
            }

            return input;
        }

        // Trim removes leading and trailing white space of any kind, tabs and line breaks
        // included, but nothing inside the text.
        [AutoRegisterMethod("Trim String")]
        public string TrimString(string input)
        {
            return input.Trim();
        }

        // position is one-based, so "A1" at position 2 checks '1' and gives true. Positions below
        // 1 or past the end give false instead of throwing. Char.IsNumber also accepts other
        // numeric characters such as '²' and '½', not only 0 to 9.
        [AutoRegisterMethod("Character Is Numeric")]
        [AutoRegisterMethodAsRuleStep("Character Is Numeric", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool IsCharacterNumeric([PropertyClassification("String to Check", 0)] string characters, [PropertyClassification("Position", 1)] int position)
        {
            int actualPosition = position - 1;
            if (characters.Length > actualPosition && actualPosition >= 0)
            {
                return Char.IsNumber(characters, actualPosition);
            }
            return false;
        }

        // Positions outside the text are skipped. The answer is true only when at least one
        // position falls inside the text and every character at an in-range position is numeric.
        // Example: "AB12" with {3, 4, 9} ignores 9 and gives true, while {9} alone or an empty
        // array gives false.
        [AutoRegisterMethod("Characters Are Numeric")]
        [AutoRegisterMethodAsRuleStep("Characters Are Numeric", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool AreCharactersNumeric([PropertyClassification("String to Check", 0)] string characters, int[] positions)
        {
            bool foundAll = true;
            bool foundAtLeastOne = false;
            foreach (int position in positions)
            {
                int actualPosition = position - 1;
                if (characters.Length > actualPosition && actualPosition >= 0)
                {
                    foundAtLeastOne = true;
                    if (!Char.IsNumber(characters, actualPosition))
                        foundAll = false;
                }
            }
            if (!foundAtLeastOne)
                return false;
            else
                return foundAll;
        }

        // Uses the same one-based position rule as the numeric check. Char.IsLetter accepts
        // letters of any script, such as 'é', but not digits or '_'.
        [AutoRegisterMethod("Character Is Letter")]
        [AutoRegisterMethodAsRuleStep("Character Is Letter", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool IsCharacterLetter([PropertyClassification("String to Check", 0)] string characters, int position)
        {
            int actualPosition = position - 1;
            if (characters.Length > actualPosition && actualPosition >= 0)
            {
                return Char.IsLetter(characters, actualPosition);
            }
            return false;
        }

        // Uses the same in-range counting as the numeric version: out-of-range positions are
        // ignored, and if none is in range the result is false.
        [AutoRegisterMethod("Characters Are Letters")]
        [AutoRegisterMethodAsRuleStep("Characters Are Letters", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool AreCharactersLetters([PropertyClassification("String to Check", 0)] string characters, int[] positions)
        {
            bool foundAll = true;
            bool foundAtLeastOne = false;
            foreach (int position in positions)
            {
                int actualPosition = position - 1;
                if (characters.Length > actualPosition && actualPosition >= 0)
                {
                    foundAtLeastOne = true;
                    if (!Char.IsLetter(characters, actualPosition))
                        foundAll = false;
                }
            }
            if (!foundAtLeastOne)
                return false;
            else
                return foundAll;
        }

        // Char.IsSymbol covers math, currency, modifier and other symbols, so '+' and '$' pass,
        // while punctuation such as '-', '!' or '.' does not.
        [AutoRegisterMethod("Character Is Symbol")]
        [AutoRegisterMethodAsRuleStep("Character Is Symbol", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool IsCharacterSymbol([PropertyClassification("String to Check", 0)] string characters, [PropertyClassification("Position", 1)] int position)
        {
            int actualPosition = position - 1;
            if (characters.Length > actualPosition && actualPosition >= 0)
            {
                return Char.IsSymbol(characters, actualPosition);
            }
            return false;
        }

        // Positions follow the same in-range rules as the other multi-position checks.
        [AutoRegisterMethod("Characters Are Symbol")]
        [AutoRegisterMethodAsRuleStep("Characters Are Symbol", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool AreCharactersSymbol([PropertyClassification("String to Check", 0)] string characters, int[] positions)
        {
            bool foundAll = true;
            bool foundAtLeastOne = false;
            foreach (int position in positions)
            {
                int actualPosition = position - 1;
                if (characters.Length > actualPosition && actualPosition >= 0)
                {
                    foundAtLeastOne = true;
                    if (!Char.IsSymbol(characters, actualPosition))
                        foundAll = false;
                }
            }
            if (!foundAtLeastOne)
                return false;
            else
                return foundAll;
        }

        [ExcludeMethodOnAutoRegister]
        public bool IsCharacterEqual(string characters, int position, string character)
        {
            return IsCharacterEqualCaseSensitive(characters, position, character, false);
        }


        // character must hold exactly one char. If it does not, or characters is null, or position
        // is out of range, the result is false. With caseInsensitive, both sides are upper-cased
        // under the current culture before the char at the one-based position is compared, so
        // "abc", 2, "B" gives true.
        [AutoRegisterMethod("Is Character Equal")]
        [AutoRegisterMethodAsRuleStep("Is Character Equal", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool IsCharacterEqualCaseSensitive([PropertyClassification("String to Check", 0)] string characters, int position, string character, bool caseInsensitive)
        {
            int actualPosition = position - 1;
            if (characters != null && characters.Length > actualPosition && actualPosition >= 0 && character.ToCharArray().Length == 1)
            {
                if (caseInsensitive)
                {
                    characters = characters.ToUpper();
                    character = character.ToUpper();
                }
                if (characters.ToCharArray()[actualPosition] == character.ToCharArray()[0])
                    return true;
            }
            return false;
        }

        [ExcludeMethodOnAutoRegister]
        public bool TextEqualsAtPosition(string characters, int position, string textToFind)
        {
            return TextEqualsAtPositionCaseSensitive(characters, position, textToFind, false);
        }

        // Checks whether textToFind begins at the one-based position, so "ABC123", 4, "12" gives
        // true. position must lie between 1 and the length plus 1, or Substring throws
        // ArgumentOutOfRangeException. At the length plus 1 the remainder is empty, and only an
        // empty textToFind matches.
        [AutoRegisterMethod("Text Equals at Position")]
        [AutoRegisterMethodAsRuleStep("Text Equals at Position", new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
        [AutoRegisterMethodForMatrixRule]
        public bool TextEqualsAtPositionCaseSensitive([PropertyClassification("String to Check", 0)] string characters, int position, string textToFind, bool caseInsensitive)
        {
            int actualPosition = position - 1;
            string subStr = characters.Substring(actualPosition);
            StringComparison comparisonType;
            if (caseInsensitive)
                comparisonType = StringComparison.OrdinalIgnoreCase;
            else
                comparisonType = StringComparison.Ordinal;

            if (subStr != null && subStr.StartsWith(textToFind, comparisonType))
            {
                return true;
            }
            return false;
        }
        // Guid.Parse accepts the usual layouts, with or without hyphens, braces or parentheses,
        // and throws FormatException for anything else.
        public Guid GetGuidFromString(string value)
        {
            return System.Guid.Parse(value);
        }

        // Builds a composite format with input as item 0, so formatString "N2" becomes "{0:N2}",
        // and 3.5 renders as "3.50" in cultures that use a dot. Formatting follows the current
        // culture.
        [AutoRegisterMethod("Format Text")]
        [ExcludeMethodAsDefault]
        public string FormatString(object input, string formatString)
        {
            return string.Format("{" + string.Format("0:{0}", formatString) + "}", input);
        }

        // Rebuilds the text with one chosen line ending. ReadLine splits on \r, \n or \r\n, and
        // the terminator is appended after every line, the last included, so "a\nb" with
        // CarrageReturnLineFeed gives "a\r\nb\r\n". Any other LineFeedType value joins the lines
        // with nothing between them.
        public string FixFileLineBreaks(string data, LineFeedType lineFeedType)
        {
            System.IO.TextReader tr = new StringReader(data);
            StringBuilder newFileData = new StringBuilder();

            string line = tr.ReadLine();
            while (line != null)
            {
                newFileData.Append(line);
                switch (lineFeedType)
                {
                    case LineFeedType.CarrageReturnLineFeed:
                        newFileData.Append("\r\n");
                        break;
                    case LineFeedType.LineFeed:
                        newFileData.Append("\n");
                        break;
                    case LineFeedType.CarriageReturn:
                        newFileData.Append("\r");
                        break;
                    default:
                        break;
                }
                
                line = tr.ReadLine();
            }
            return newFileData.ToString();
        }

        
        
        // Fills the current sublist and starts a new one each time it reaches size, so five items
        // with size 2 give [a,b], [c,d], [e]. A new sublist opens right after a full one, so four
        // items give [a,b], [c,d] and a trailing empty sublist, and an empty input gives one empty
        // sublist. With size 0 or less, the count never equals size after an add, so every item
        // lands in one sublist.
        public StringListResult[] BreakStringListIntoSubLists(string[] fullList, int size)
        {
            List<StringListResult> listToReturn = new List<StringListResult>();
            
            StringListResult current = new StringListResult();
            listToReturn.Add(current);
            
            foreach (string item in fullList)
            {
                current.list.Add(item);
                
                if ((current.list.Count) == size)
                {
                    current = new StringListResult();
                    listToReturn.Add(current);
                }
            }

            return listToReturn.ToArray();
        }
        
        // Distinct uses the default ordinal, case-sensitive equality, so "a" and "A" are both
        // kept.
        public string[] GetDistinctListOfStrings(string[] originalList)
        {
            return originalList.Distinct().ToArray();
        }

        // Orders the candidates by length from longest to shortest, since the key is the length
        // multiplied by -1, then returns the first one that matches. OrderBy is stable, so
        // candidates of equal length keep their input order. Example: "New York City" with {"New",
        // "New York"} returns "New York".
        public string GetLongestMatchingStringInString(string sourceText, string[] stringsToLookFor, bool caseInsensitive, bool sourceMustStartWith)
        {
            return GetFirstStringMatchFromListOfOptions(sourceText, stringsToLookFor.OrderBy(x => x.Length * -1).ToArray(), caseInsensitive, sourceMustStartWith);
        }

        // Returns the first candidate, in the given order, that occurs in sourceText, or at its
        // start when sourceMustStartWith is set, using ordinal comparison with or without case.
        // The candidate itself is returned, not the text as it appears in the source. Null means
        // no candidate matched.
        private static string GetFirstStringMatchFromListOfOptions(string sourceText, string[] stringsToLookForInOrder, bool caseInsensitive, bool sourceMustStartWith)
        {
            foreach (string item in stringsToLookForInOrder)
            {
                if (caseInsensitive == false)
                {
                    if (sourceMustStartWith)
                    {
                        if (sourceText.StartsWith(item, StringComparison.Ordinal))
                        {
                            return item;
                        }
                    }
                    else
                    {
                        if (sourceText.IndexOf(item, StringComparison.Ordinal) >= 0)
                        {
                            return item;
                        }
                    }
                }
                else
                {
                    if (sourceMustStartWith)
                    {
                        if (sourceText.StartsWith(item, StringComparison.OrdinalIgnoreCase))
                        {
                            return item;
                        }
                    }
                    else
                    {
                        if (sourceText.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        // Orders by ascending length, so the same example returns "New".
        public string GetShortestMatchingStringInString(string sourceText, string[] stringsToLookFor, bool caseInsensitive, bool sourceMustStartWith)
        {
            return GetFirstStringMatchFromListOfOptions(sourceText, stringsToLookFor.OrderBy(x => x.Length).ToArray(), caseInsensitive, sourceMustStartWith);
        }

        // Returns every candidate found anywhere in the source, in list order. A repeated
        // candidate appears repeatedly, and an empty candidate always matches.
        public string[] GetAllMatchingStringInString(string sourceText, string[] stringsToLookFor, bool caseInsensitive)
        {
            List<string> listToReturn = new List<string>();

            foreach (string item in stringsToLookFor)
            {
                if (caseInsensitive == false)
                {
                    if (sourceText.IndexOf(item, StringComparison.Ordinal) >= 0)
                    {
                        listToReturn.Add(item);
                    }
                }
                else
                {
                    if (sourceText.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        listToReturn.Add(item);
                    }
                }
            }

            return listToReturn.ToArray();
        }

        // Encodes the UTF-8 bytes of source, so "Hi" becomes "SGk=". With insertLineBreaks the
        // output is broken every 76 characters.
        public static string Base64Encode(string source, bool insertLineBreaks)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(source), insertLineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None);
        }

        // Reverses Base64Encode by reading the decoded bytes as UTF-8. Input that is not valid
        // Base64 raises FormatException.
        public static string Base64Decode(string source)
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(source));
        }
        
        // Encodes any byte array, not only images, and inserts no line breaks.
        [AutoRegisterMethod("Convert Bytes To Base 64 String")]
        public string ConvertImageBytesToBase64String(byte[] imageBytes)
        {
            return Convert.ToBase64String(imageBytes);
        }
        
        // FromBase64String ignores white space, so the line-broken output of Base64Encode can be
        // fed back in.
        public byte[] ConvertBase64StringToBytes(string base64String)
        {
            return Convert.FromBase64String(base64String);
        }
    }
}
