using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Random picks from a sequence, drawn with the caller's random number generator.
    /// </summary>
    public static class RandomExtensions
    {
        /// <summary>
        /// Up to count items of the sequence, each at most once, in a random order.
        /// </summary>
        public static IEnumerable<T> TakeRandom<T>(this IEnumerable<T> items, int count, Random random)
        {
            // Ordering by a random key per item shuffles the sequence. ToList draws all keys at
            // once, so enumerating the result again gives the same picks. A count above the length
            // returns every item. A count of zero or less returns none.
            return items.OrderBy(i => random.Next()).Take(count).ToList();
        }

        /// <summary>
        /// One item of the sequence at random, or the default when it is empty.
        /// </summary>
        public static T TakeRandomFirstOrDefault<T>(this IEnumerable<T> items, Random random)
        {
            // An empty sequence gives default(T).
            return items.TakeRandom(1, random).FirstOrDefault();
        }
    }
}
