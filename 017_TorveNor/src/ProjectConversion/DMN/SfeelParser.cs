/*
 * Turns the text of one S-FEEL input cell into a RuleInCell. The RuleInCell carries a verb, a
 * value, a value list or range bounds, and a negation flag. ParseExpression trims the text and
 * tries structured parsing, and when that gives null, the whole text becomes the verb. Structured
 * parsing strips a not(...) wrapper and splits on commas outside quotes. It then accepts either
 * exactly one comparison or range, or one or more literals. Each value passes through
 * ConvertValueFromDmn, which unwraps date-time literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using StandardSteps = TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.ProjectConversion.DMN
{
    public class SfeelParser
    {
        protected static Log Logger = new Log(typeof(SfeelParser));
        /// <summary>
        /// An optional minus, digits, then optionally one dot or comma and more digits: "-3.5" and
        /// "12." match, ".5" does not.
        /// </summary>
        private const string doubleRegularExpression = @"^\-?\d+[\.,]?\d*$";
        /// <summary>
        /// Matches date and time("yyyy-MM-ddTHH:mm:ss"), allowing a single optional space before
        /// the opening parenthesis and inside both parentheses; \x22 is a double quote.
        /// </summary>
        private const string dateTimeRegularExpression = @"^date and time ?\( ?\x22\d\d\d\d-\d\d-\d\dT\d\d:\d\d:\d\d\x22 ?\)$";

        public static RuleInCell ParseExpression(string expr, string inputTypeName)
        {
            // Null, empty or whitespace-only input throws here instead of falling back to a raw
            // verb.
            if (string.IsNullOrWhiteSpace(expr))
            {
                throw new DmnParserException("Missing expression");
            }
            
            Logger.Info($"Parsing input expression {expr}...");
            expr = expr.Trim();
            // A null result means the text was not recognised, so the trimmed text itself becomes
            // the verb with no value: "foo(x)" gives Verb "foo(x)".
            var result = TryToParseExpression(expr, inputTypeName);
            if (result == null)
            {
                result = CreateRuleInCell(inputTypeName, expr);
            }
            Logger.Info("Parsed input expression: " + expr);
            return result!;
        }

        private static RuleInCell? TryToParseExpression(string expr, string inputTypeName)
        {
            bool isNegated = false;
            // "not(>5)" becomes ">5" with isNegated set, and every RuleInCell built from this text
            // carries that flag.
            if (expr.StartsWith("not(") && expr.EndsWith(")"))
            {
                expr = expr.Substring(4, expr.Length - 5);
                isNegated = true;
            }
            
            var expressionParts =
                Regex.Split(expr, ",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            RuleInCell? result = null;
            List<string> values = new List<string>();
            foreach (var p in expressionParts)
            {
                var part = p.Trim();
                // A condition must be the only part, so any part after it makes the whole text
                // unrecognised.
                if (result != null)
                {
                    return null;
                }
                
                // Each part is tried first as a comparison or range, then as a literal; a part
                // that is neither aborts the parse.
                result = TryToParseExpressionAsCondition(part, inputTypeName, isNegated);
                if (result == null)
                {
                    var parsedLiteral = TryToParseExpressionAsLiteral(part, inputTypeName);
                    if (parsedLiteral != null)
                    {
                        values.Add(parsedLiteral);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // Rejects a condition that follows literals, such as "1, >2", which the check inside
            // the loop does not see.
            if (values.Count > 0 && result != null)
            {
                return null;
            }
            if (values.Count == 1)
            {
                // A single literal becomes an "is" test: "red" in quotes gives Verb "is" and Value
                // red.
                result = CreateRuleInCell(inputTypeName, "is", values[0], null, null, isNegated);
            }
            else if (values.Count > 1)
            {
                //logical "in" is to have at least two items
                if (inputTypeName == typeof(string).FullName)
                {
                    // Two or more literals, such as "a","b", give In List with ListValue [a, b].
                    result = CreateRuleInCell(inputTypeName, "In List", null, values.ToArray(), null, isNegated);
                }
                else
                {
                    // in list now only works for string type
                    // other types fallback to user input
                    return null;
                }
            }

            Logger.Info("Parsed input expression: " + expr);
            return result!;
        }

        private static RuleInCell? TryToParseExpressionAsCondition(string part, string inputTypeName, bool isNegated)
        {
            // "<=" is tested before "<" (and ">=" before ">"), so "<=10" gives Less Than or Equal
            // to with Value "10", not Less Than with "=10".
            if (part.StartsWith("<="))
            {
                return CreateRuleInCell(inputTypeName, "Less Than or Equal to", part.Substring(2), null, null,  isNegated);
            }
            if (part.StartsWith("<"))
            {
                return CreateRuleInCell(inputTypeName, "Less Than", part.Substring(1), null, null, isNegated);
            }
            if (part.StartsWith(">="))
            {
                return CreateRuleInCell(inputTypeName, "Greater Than or Equal to", part.Substring(2), null, null, isNegated);
            }
            if (part.StartsWith(">"))
            {
                return CreateRuleInCell(inputTypeName, "Greater Than", part.Substring(1), null, null, isNegated);
            }
            // Range notation opens with [, ] or ( and closes with ], [ or ). Text that opens with
            // one of these but does not close with one falls through to null and is then tried as
            // a literal.
            if (part.StartsWith("[") || part.StartsWith("]") || part.StartsWith("("))
            {
                if (part.EndsWith("]") || part.EndsWith("[") || part.EndsWith(")"))
                {
                    // "[1..10)" loses its first and last characters and splits into "1" and "10";
                    // the bounds are not trimmed.
                    var boundaries = part.Substring(1, part.Length - 2).Split(new []{".."}, StringSplitOptions.None);
                    if (boundaries.Length == 2)
                    {
                        var includeBoundary = StandardSteps.BoundaryIncluding.None;
                        // Only an opening [ and a closing ] count as inclusive: "[1..10)" is Low,
                        // "(1..10]" is High and "]1..10[" is None.
                        if (part.StartsWith("[") && part.EndsWith("]")) includeBoundary = StandardSteps.BoundaryIncluding.Both;
                        else if (part.StartsWith("[")) includeBoundary = StandardSteps.BoundaryIncluding.Low;
                        else if (part.EndsWith("]")) includeBoundary = StandardSteps.BoundaryIncluding.High;
                        
                        // The bounds are passed high first: "[1..10]" gives "10", "1", "Both".
                        return CreateRuleInCell(inputTypeName, "Between", null, null, new []{ boundaries[1], boundaries[0], includeBoundary.ToString()}, isNegated);
                    }

                    // Any other bound count, such as "[5]" or "[1..2..3]", throws out of
                    // ParseExpression instead of falling back.
                    throw new DmnParserException("Wrong S-FEEL range " + part);
                }
            }

            return null;
        }

        private static string? TryToParseExpressionAsLiteral(string part, string inputTypeName)
        {
            var doubleRegEx = new Regex(doubleRegularExpression);
            var dateTimeRegex = new Regex(dateTimeRegularExpression);
            // Quoted text goes to StringUtils.TrimOne with the quote character; unquoted text must
            // be numeric or a date-time literal, or the result is null.
            if (part.StartsWith("\"") && part.EndsWith("\""))
            {
                return StringUtils.TrimOne(part, '"');
            }

            if (doubleRegEx.IsMatch(part))
            {
                return part;
            }

            if (dateTimeRegex.IsMatch(part))
            {
                return ConvertValueFromDmn(part);
            }

            return null;
        }

        private static string? ConvertValueFromDmn(string? value)
        {
            // Null or empty values pass through unchanged, so CreateRuleInCell can convert an
            // absent value without a check.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var dateTimeRegex = new Regex(dateTimeRegularExpression);
            if (dateTimeRegex.IsMatch(value.Trim()))
            {
                int start = value.IndexOf('"');   
                int end   = value.LastIndexOf('"');
                // Keeps what lies between the first and the last double quote. An unwrapped value
                // no longer matches the pattern, so converting it twice leaves it unchanged.
                return value.Substring(start+1, end-start-1);
            }
            
            return value;
        }
        
        private static string ConvertVerbFromDmn(string verb, string inputTypeName)
        {
            // Only Between on a DateTime input is renamed, to "is between"; every other verb is
            // returned as given.
            if (string.Equals(verb, "Between", StringComparison.OrdinalIgnoreCase) &&
                inputTypeName == typeof(DateTime).FullName)
            {
                return "is between";
            }
            
            return verb;
        }

        private static RuleInCell CreateRuleInCell(string inputTypeName, string verb, string? value = null, string[]? listValue = null, string[]? multipleValues = null, bool isNegative = false)
        {
            var result = new RuleInCell();
            result.Verb = ConvertVerbFromDmn(verb, inputTypeName);
            result.Value = ConvertValueFromDmn(value);
            if (listValue != null)
            {
                result.ListValue = listValue
                    .Select(it => ConvertValueFromDmn(it))
                    .ToArray()!;
            }
            if (multipleValues != null)
            {
                result.MultipleValues = multipleValues
                    .Select(it => ConvertValueFromDmn(it))
                    .ToArray()!;
                // suppose it does not have "value1,value2", currently only parse "Between" condition with dates
                if (verb == "Between" && inputTypeName == typeof(DateTime).FullName)
                {
                    // For a DateTime Between, the inclusion name is dropped and the bounds are put
                    // back low first: "10", "1", "Both" becomes "1", "10". The test uses the raw
                    // verb, not the renamed one.
                    if(multipleValues.Length > 2)
                        result.MultipleValues = result.MultipleValues.SkipLast(multipleValues.Length - 2)
                            .ToArray();
                    result.MultipleValues = result.MultipleValues.Reverse().ToArray();
                }
            }
            result.IsNegative = isNegative;

            return result;
        }
    }
}
