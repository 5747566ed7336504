/*
 * Asset mapping string keys to colors in insertion order. The sealed subclasses close the generic
 * dictionary types so Unity can serialize them and the editor attribute can refer to them.
 */
using System.Collections.Generic;
using UnityEngine;
using Rotorz.Extras.Collections;

namespace Handelabra.OneDeckDungeon.View
{
    [CreateAssetMenu]
    public class ColorLibrary : ScriptableObject
    {
        public OrderedDictionary_string_Color colors;
    }

    public sealed class EditableOrderedDictionary_string_Color : EditableEntry<OrderedDictionary_string_Color> { }

    [System.Serializable]
    [EditableEntry(typeof(EditableOrderedDictionary_string_Color))]
    public sealed class OrderedDictionary_string_Color : Rotorz.Extras.Collections.OrderedDictionary<string, Color> { }
}
