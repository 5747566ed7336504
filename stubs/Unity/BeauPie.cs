// Stand-in for BeauPie.OrderedDictionary (imported by the front end, no member used).
using System.Collections.Generic;

namespace BeauPie.OrderedDictionary
{
    public class OrderedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
