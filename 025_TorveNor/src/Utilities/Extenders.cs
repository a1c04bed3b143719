using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities {
    public static class Extenders {

        /// <summary>
        /// Inline if
        /// </summary>
        public static O IIF<I, O>(this I value, O trueValue, O falseValue, Func<I, bool> test) {
            // A null test always picks the false value.
            return test == null || !test(value) ? falseValue : trueValue;
        }

        /// <summary>
        /// Throws a <see cref="BusinessRuleException"/> if the value is false
        /// </summary>
        /// <param name="args">These are the argument that could be replaced in a formatted string message (see <see cref="String.Format(String, Object[])"/>); If none are provided the message is used as is</param>
        /// <param name="message">If the value is false this exception will be thrown with this message (optionally formatted with the provided args)</param>
        /// <exception cref="BusinessRuleException">Thrown if the value is false</exception>
        public static void Assert(this Boolean value, String message, params Object[] args) {
            if (!value) {
                // Format is used only when arguments are given, so a message with braces and no
                // arguments is passed as is.
                throw new BusinessRuleException(args == null || args.Length == 0 ? message : String.Format(message, args));
            }
        }

        /// <summary>
        /// Runs the action on the value and returns the value
        /// </summary>
        public static T Also<T>(this T thing, Action<T> action) {
            if(action == null) { } else action(thing);
            return thing;
        }

        /// <summary>
        /// Applies the changer function to the value and returns the result
        /// </summary>
        public static R Let<T,R>(this T thing, Func<T,R> changer) {
            // A null changer returns default for R instead of throwing.
            return changer != null ? changer(thing) : default;
        }

        /// <summary>
        /// Walks the list and returns the max
        /// </summary>
        public static T FindMax<T>(this IEnumerable<T> thing, Func<T, T, int> comparator) {
            T result = default;
            bool hasResult = false;
            foreach(T t in thing) {
                // Null items are skipped unless the result is still null; a sequence with no
                // non-null item returns default.
                if(!hasResult || result == null || (t != null && comparator(result, t) < 0)) {
                    result = t;
                    hasResult = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the list and returns the min
        /// </summary>
        public static T FindMin<T>(this IEnumerable<T> thing, Func<T, T, int> comparator) {
            T result = default;
            bool hasResult = false;
            foreach (T t in thing) {
                if (!hasResult || result == null || (t != null && comparator(result, t) > 0)) {
                    result = t;
                    hasResult = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Capitalizes the first letter
        /// </summary>
        public static string Capitalize(this string thing) {
            return StringUtils.CapitalizeFirstLetter(thing ?? string.Empty);
        }

        /// <summary>
        /// If this (true) execute the action and return this
        /// </summary>
        public static bool Then(this bool thing, Action action) {
            if (thing) {
                if (action == null) { } else action();
            }
            return thing;
        }

        /// <summary>
        /// If this (false) execute the action and return this
        /// </summary>
        public static bool Else(this bool thing, Action action) {
            if (!thing) {
                if (action == null) { } else action();
            }
            return thing;
        }

        /// <summary>
        /// Adds the item at the end of the array
        /// </summary>
        public static T[] Add<T>(this T[] array, T item) {
            return array.Concat(new T[] { item }).ToArray();
        }

        /// <summary>
        /// Removes the item from the array
        /// </summary>
        public static T[] Remove<T>(this T[] array, T item) {
            // Only the first occurrence of item is removed; the source array is left unchanged.
            return array.ToList().Also(list => list.Remove(item)).ToArray();
        }
    }
}
