/*
 * Extension helpers shared by the engine and front end, covering sequences, nullable values,
 * integers and strings. The sequence helpers build comma-separated or bracketed text, search and
 * compare collections, and shuffle a list in place with a supplied Random. The nullable helpers
 * fix the answer for a missing value (false, or true for IsNullOr) and otherwise defer to a
 * predicate or comparison. The integer helpers run a loop, test parity, parse, clamp an adjustment
 * and pick a singular or plural word. All methods are static and keep no state of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra
{
    public static class Extensions
    {
        #region Enumerables

        /// <summary>
        /// A lazy iterator: the one-element sequence is produced only when enumerated, and a null
        /// item yields a sequence holding null.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        public static string ToCommaList<T>(this IEnumerable<T> items, Func<T, string> toString)
        {
            // Passes the defaults explicitly (with "and", no empty text) so the selector lands in
            // the last parameter.
            return items.ToCommaList(true, false, null, toString);
        }

        /// <summary>
        /// "a, b and c" (or "a, b or c"); the empty text stands for an empty list.
        /// </summary>
        public static string ToCommaList<T>(this IEnumerable<T> items, bool includeAnd = true, bool useOr = false, string emptyText = null, Func<T, string> toString = null)
        {
            // Items become strings first: the selector if given, otherwise "null" or ToString().
            // So an empty sequence is recognized only after projection.
            List<string> strings = items.Select(i => toString != null ? toString(i) : (i == null ? "null" : i.ToString())).ToList();
            if (strings.Count == 0)
                return emptyText ?? "";
            // With includeAnd false every item is comma-joined, so "a, b, c". A single item is
            // returned on its own.
            if (strings.Count == 1 || !includeAnd)
                return string.Join(", ", strings);
            // All but the last are comma-joined, then the conjunction and the last are added. For
            // a, b, c this gives "a, b and c". For a, b it gives "a and b", with no comma.
            return string.Join(", ", strings.Take(strings.Count - 1)) + (useOr ? " or " : " and ") + strings.Last();
        }

        public static string ToRecursiveString<T>(this IEnumerable<T> items, string separator = ", ")
        {
            // Nested enumerables are bracketed recursively, and strings are excluded because they
            // are themselves character sequences. For example, 1 followed by a list of 2 and 3
            // prints as "1, [2, 3]".
            return string.Join(separator, items.Select(i => i is System.Collections.IEnumerable && !(i is string) ? "[" + ((System.Collections.IEnumerable)i).Cast<object>().ToRecursiveString(separator) + "]" : (i == null ? "null" : i.ToString())));
        }

        public static string ToOutputString(this IEnumerable<DieCombo> dieCombos)
        {
            return dieCombos.Select(dc => dc.ToOutputString()).ToCommaList();
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            // Iterates over a snapshot, so the action may add to or remove from the source without
            // breaking the loop.
            foreach (T item in items.ToList())
                action(item);
        }

        /// <summary>
        /// Returns the zero-based position of the first equal element in enumeration order, or null
        /// when absent, using the type's default equality.
        /// </summary>
        public static int? IndexOf<T>(this IEnumerable<T> items, T item)
        {
            int index = 0;
            foreach (T each in items)
            {
                if (EqualityComparer<T>.Default.Equals(each, item))
                    return index;
                index++;
            }
            return null;
        }

        public static bool ContainsAll<T>(this IEnumerable<T> items, IEnumerable<T> others)
        {
            // True when every element of others occurs in items, so an empty others gives true.
            // Duplicates are not counted.
            return others.All(o => items.Contains(o));
        }

        public static bool ContainsOnly<T>(this IEnumerable<T> items, IEnumerable<T> others)
        {
            // The reverse check: every element of items must occur in others, so an empty items
            // gives true.
            return items.All(i => others.Contains(i));
        }

        public static void Shuffle<T>(this IList<T> list, Random randomizer)
        {
            // Fisher–Yates: each position from the end swaps with a random index from 0 to i
            // inclusive. Lists of zero or one element are left untouched.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = randomizer.Next(i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        #endregion

        #region Nullables and references

        public static bool HasValueWhere<T>(this T? value, Func<T, bool> predicate) where T : struct
        {
            return value.HasValue && predicate(value.Value);
        }

        public static bool HasValueEqualTo(this int? value, int other)
        {
            return value.HasValue && value.Value == other;
        }

        public static bool HasValueGreaterThan(this int? value, int other)
        {
            return value.HasValue && value.Value > other;
        }

        public static bool HasValueLessThan(this int? value, int other)
        {
            return value.HasValue && value.Value < other;
        }

        public static bool IsNullOr<T>(this T? value, Func<T, bool> predicate) where T : struct
        {
            // A missing value counts as a match here, whereas the IsNotNullAnd overloads treat
            // null as a failure.
            return !value.HasValue || predicate(value.Value);
        }

        public static bool IsNotNullAnd<T>(this T? value, Func<T, bool> predicate) where T : struct
        {
            return value.HasValue && predicate(value.Value);
        }

        public static bool IsNotNullAnd<T>(this T item, Func<T, bool> predicate) where T : class
        {
            return item != null && predicate(item);
        }

        #endregion

        #region Numbers and strings

        public static void For(this int count, Action<int> action)
        {
            // A zero or negative count runs the action no times. The action receives indices 0 to
            // count−1.
            for (int i = 0; i < count; i++)
                action(i);
        }

        public static bool IsOdd(this int value)
        {
            // Compares with "not zero" rather than "equals 1", because a negative odd number
            // leaves a remainder of −1.
            return value % 2 != 0;
        }

        public static bool IsEven(this int value)
        {
            return value % 2 == 0;
        }

        public static int ToInt(this string str)
        {
            // int.Parse throws on null, empty or non-numeric text.
            return int.Parse(str);
        }

        /// <summary>
        /// Shrinks an adjustment so that the value it is added to stays within min and max.
        /// </summary>
        public static int KeepWithinAdjustmentRange(this int adjustment, int value, int min, int max)
        {
            // Clamps value+adjustment, then subtracts value back. With value 8, min 0 and max 10,
            // an adjustment of +5 becomes 2 and an adjustment of −12 becomes −8.
            return Math.Max(min, Math.Min(max, value + adjustment)) - value;
        }

        public static string ToString_SingularOrPlural(this int count, string singular, string plural)
        {
            // Only exactly 1 is singular, so 0 and negative counts take the plural.
            return count == 1 ? singular : plural;
        }

        #endregion
    }
}
