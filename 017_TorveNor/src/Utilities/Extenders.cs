using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities
{
    public static class Extenders
    {
        /// <summary>
        /// Allows the value to be composited to be turned into an other value depending on a specific test.
        /// </summary>
        /// <typeparam name="I">Value type</typeparam>
        /// <typeparam name="O">Returned value type</typeparam>
        /// <param name="value">Value being tested</param>
        /// <param name="trueValue">Value if the test succeeds</param>
        /// <param name="falseValue">Value if the test fails</param>
        /// <param name="test">Test</param>
        /// <returns>true value if test succeeds, false value if test does not succeed</returns>
        public static O IIF<I, O>(this I value, O trueValue, O falseValue, Func<I, bool> test)
        {
            // A null test counts as a failed test, so falseValue is returned instead of throwing.
            if (test != null && test(value))
            {
                return trueValue;
            }
            else
            {
                return falseValue;
            }
        }

        /// <summary>
        /// Assert that a bool is truethy with an exception thrown if it is falsey.
        /// </summary>
        /// <param name="value">Boolean value being asserted.</param>
        /// <param name="message">Message to be in the exception.</param>
        /// <param name="args">Optional arguments that will be passed to format the exception message with.</param>
        public static void Assert(this Boolean value, string message, params object[] args)
        {
            if (!value)
            {
                // String.Format runs only when args are given, so a message holding literal braces
                // is safe to pass with no args but will throw a FormatException if args are
                // supplied and the braces do not match them.
                throw new BusinessRuleException(args == null || args.Length == 0 ? message : string.Format(message, args));
            }
        }

        /// <summary>
        /// Assert that an argument is not null, throwing a <see cref="System.ArgumentNullException"/> if it is.
        /// </summary>
        /// <typeparam name="T">Type of argument being checked.</typeparam>
        /// <param name="value">Argument value.</param>
        /// <param name="argName">Name of argument being checked.</param>
        public static void AssertArgument<T>(this T value, string argName)
        {
            // Null and empty strings both count as missing, so a string argument of "" raises
            // ArgumentNullException rather than passing.
            if ((value is string && string.IsNullOrEmpty(value as string)) || value == null)
                throw new ArgumentNullException(argName);
        }

        /// <summary>
        /// Allows an action to take place on a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="thing">Thing to take action against.</param>
        /// <param name="action">Action to be taken.</param>
        /// <returns>Value that was passed in.</returns>
        public static T Also<T>(this T thing, Action<T> action)
        {
            if (action != null)
                action(thing);
            return thing;
        }

        /// <summary>
        /// Allows an action to take place on a value, and if the value is null, a new one will be created.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="thing">Value to take action against</param>
        /// <param name="action">Action to be taken</param>
        /// <returns>Value that was passed in, possibly a new value if the value is null.</returns>
        public static T AlsoOrCreate<T>(this T thing, Action<T> action) where T : class, new()
        {
            // new T() is wrapped in a lambda, so a fresh instance is built only when thing is
            // null.
            return AlsoOrCreate(thing, action, () => new T());
        }

        /// <summary>
        /// Allows an action to take place on a value, and if the value is null, a new one will be created.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="thing">Value to take action against</param>
        /// <param name="action">Action to be taken</param>
        /// <param name="create">Create method to create a new value if the passed in value is null.</param>
        /// <returns>Value that was passed in, possibly a new value if the value is null.</returns>
        public static T AlsoOrCreate<T>(this T thing, Action<T> action, Func<T> create) where T : class
        {
            // The create delegate is only called when thing is null; an existing instance is
            // always kept and passed to the action.
            T t = thing ?? create();
            return t.Also(action);
        }

        /// <summary>
        /// Takes a value and allows for a different value to be returned instead by executing an
        /// action on the value.
        /// </summary>
        /// <typeparam name="T">Original value type.</typeparam>
        /// <typeparam name="R">Return value type.</typeparam>
        /// <param name="thing">Thing being changed.</param>
        /// <param name="changer">What will change the value.</param>
        /// <returns>A new object of the type R.</returns>
        public static R Let<T, R>(this T thing, Func<T, R> changer)
        {
            if (changer != null)
                return changer(thing);
            // With no changer the result is default(R), not the original value, because T and R
            // may differ.
            return default(R);
        }

        /// <summary>
        /// Iterates over an enumerable and returns the maximal item using the comparator.
        /// </summary>
        /// <typeparam name="T">Type of elements in the list to be compared.</typeparam>
        /// <param name="thing">Thing to search for a max element.</param>
        /// <param name="comparator">Actual comparator to use.  In form of (first, second) = &lt;0/=0 -> posX &lt; 1, &gt;0 -> posX &gt; 1</param>
        /// <returns>Item with the maximal value.</returns>
        public static T FindMax<T>(this IEnumerable<T> thing, Func<T, T, Int32> comparator)
        {
            // Starts from default(T), so for reference types null items are skipped and an empty
            // or all-null sequence returns null; for value types max is never null, so it instead
            // is seeded from the first item, so default(T) is returned only for an empty sequence.
            T max = default(T);
            bool hasMax = false;
            foreach (T item in thing)
            {
                // The comparator only ever receives non-null arguments here when T is a reference
                // type; ties keep the earlier item because only a strictly greater result replaces
                // max.
                if (!hasMax || max == null || (item != null && comparator(max, item) < 0))
                {
                    max = item;
                    hasMax = true;
                }
            }
            return max;
        }

        /// <summary>
        /// Iterates over an enumerable and returns the minimal item using the comparator.
        /// </summary>
        /// <typeparam name="T">Type of elements in the list to be compared.</typeparam>
        /// <param name="thing">Thing to search for the minimal element.</param>
        /// <param name="comparator">Actual comparator to use.  In form of (first, second) = &lt;0/=0 -> posX &lt; 1, &gt;0 -> posX &gt; 1</param>
        /// <returns>Item with the minimal value.</returns>
        public static T FindMin<T>(this IEnumerable<T> thing, Func<T, T, Int32> comparator)
        {
            T min = default(T);
            bool hasMin = false;
            foreach (T item in thing)
            {
                // Mirror of FindMax: an item replaces min only when strictly smaller, so the first
                // of equal minima wins.
                if (!hasMin || min == null || (item != null && comparator(min, item) > 0))
                {
                    min = item;
                    hasMin = true;
                }
            }
            return min;
        }

        /// <summary>
        /// Capitalize a string.
        /// </summary>
        /// <param name="thing">String to be capitalized</param>
        /// <returns>Capitalized string</returns>
        public static String Capitalize(this String thing)
        {
            return StringUtils.CapitalizeFirstLetter(thing ?? string.Empty); // empty string if null
        }

        /// <summary>
        /// Take an action if bool value is true.
        /// </summary>
        /// <param name="thing">Bool being checked.</param>
        /// <param name="action">Action to, potentially, take.</param>
        /// <returns>Original bool value.</returns>
        public static bool Then(this bool thing, Action action)
        {
            // The original flag is returned so Then and Else can be chained, e.g.
            // flag.Then(a).Else(b).
            if (thing && action != null)
            {
                action();
            }
            return thing;
        }
        
        /// <summary>
        /// Take an action if bool value is false.
        /// </summary>
        /// <param name="thing">Bool being checked.</param>
        /// <param name="action">Action to, potentially, take.</param>
        /// <returns>Original bool value.</returns>
        public static bool Else(this bool thing, Action action)
        {
            if (!thing && action != null)
            {
                action();
            }
            return thing;
        }

        public static T[] ArrayAppend<T>(this IEnumerable<T> list, params T[] items)
        {
            // A null list is treated as empty, so ArrayAppend never throws on the source and
            // always returns a new array.
            IEnumerable<T> nonNullList = list ?? new T[0];
            List<T> enumerated = new List<T>(nonNullList);

            // A null params array, passed explicitly, adds nothing; a single null item in the call
            // still adds one null element.
            if (items != null)
            {
                enumerated.AddRange(items);
            }

            return enumerated.ToArray();
        }

        public static T[] Add<T>(this T[] array, T item)
        {
            // Always builds a new array one longer; the input array is left untouched. A null
            // array throws from Concat.
            return array.Concat(new T[] { item }).ToArray();
        }

        public static T[] Remove<T>(this T[] array, T item)
        {
            // Only the first element equal to item is removed; later duplicates remain, and a
            // missing item returns an unchanged copy.
            return array.ToList()
                .Also(list => list.Remove(item))
                .ToArray();
        }
    

        /// <summary>
        /// The type itself, then its base types up to object, then the interfaces it implements:
        /// every type a value of this type can be taken for.
        /// </summary>
        public static IEnumerable<Type> DigChildren(Type type)
        {
            for (Type current = type; current != null; current = current.BaseType)
                yield return current;
            foreach (Type implemented in type.GetInterfaces())
                yield return implemented;
        }
    }
}
