/*
 * Gives Parse-backed records two read helpers for their property getters: one reads a stored array
 * and turns each element into a string, the other reads one typed field by key.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Parse;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class BaseParseObject: ParseObject
    {
        protected IEnumerable<string> GetStringList(string key)
        {
            IEnumerable<string> list = null;
            List<object> objectList = null;
            if (TryGetValue(key, out objectList))
            {
                // The projection is lazy, so ToString runs each time the result is enumerated. A
                // missing key gives an empty list rather than null.
                list = objectList.Select(o => o.ToString());
            }
            else
            {
                list = new List<string>();
            }
            return list;
        }

        protected T GetValue<T>(string key, T defaultValue = default(T))
        {
            T val = defaultValue;
            TryGetValue(key, out val);
            return val;
        }
    }
}
