// Stand-in for Rotorz.Extras.Collections: the ordered dictionary and its editor entry types.
using System;
using System.Collections.Generic;

namespace Rotorz.Extras.Collections
{
    public class OrderedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public abstract class EditableEntry<T>
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EditableEntryAttribute : Attribute
    {
        public EditableEntryAttribute(Type editableEntryType)
        {
        }
    }
}
