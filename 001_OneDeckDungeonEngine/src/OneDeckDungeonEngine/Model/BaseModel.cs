/*
 * Stores named values for each object in five typed lists (int, state, bool, string, die type), so
 * game models can carry ad-hoc flags and counters next to their definitions. Each Set method
 * updates the first entry whose key matches, or appends a new one, and each Get returns that
 * entry's value or null when nothing matches. After the object graph is rebuilt, deserialization
 * calls back into Deserialize, which gives subclasses one hook to restore fields marked
 * NonSerialized, usually by looking up their definition again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// base model that has properties for BipTests (e.g.)
	/// </summary>
	[System.Serializable]
	public abstract class BaseModel : IDeserializationCallback
	{
		/// <summary>
		/// There is a separate list per value type, so one key can hold an int and a bool at once
		/// without clashing; every lookup is a linear scan of one list.
		/// </summary>
		private List<ModelProperty> _propertiesInt;
		private List<ModelProperty> _propertiesStateType;
		private List<ModelProperty> _propertiesBool;
		private List<ModelProperty> _propertiesString;
		private List<ModelProperty> _propertiesDieType;

		public string Identifier { get; protected set; }

		public int Test
		{
			get { return _propertiesBool.Count (); }
		}

		/// <summary>
		/// Combines four of the lists with LINQ Union, which is lazy and drops entries that compare
		/// equal, so each enumeration reflects the lists as they are at that moment.
		/// </summary>
		public IEnumerable<ModelProperty> ModelProperties
		{
			get
			{
				return _propertiesInt.Union(_propertiesStateType).Union(_propertiesBool).Union(_propertiesString);
			}
		}

		/// <summary>
		/// All five lists must exist before any Set, Get or Clear call, because those methods query
		/// them without null checks.
		/// </summary>
		public BaseModel()
		{
			this._propertiesInt = new List<ModelProperty>();
			this._propertiesStateType = new List<ModelProperty>();
			this._propertiesBool = new List<ModelProperty>();
			this._propertiesString = new List<ModelProperty>();
			this._propertiesDieType = new List<ModelProperty>();
		}

		/// <summary>
		/// The serializer invokes this after deserializing, and it only forwards to the overridable
		/// Deserialize, so subclasses never implement the interface themselves.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender)
        {
            Deserialize();
        }

		/// <summary>
		/// Empty by default; subclasses override it to reload definitions that were not serialized.
		/// </summary>
		protected virtual void Deserialize()
        {

        }

		public void SetPropertyBool(string key, bool? value)
		{
			// Only entries with a non-null value are matched here, the same filter GetPropertyBool
			// uses.
			ModelProperty propertyBool = this._propertiesBool.Where(p => p.Key == key && p.BoolValue != null).FirstOrDefault();
			if (propertyBool != null)
			{
				propertyBool.BoolValue = value;
			}
			else
			{
				propertyBool = new ModelProperty(key, boolValue: value);
				this._propertiesBool.Add(propertyBool);
			}
		}

		public void SetPropertyInt(string key, int? value)
		{
			// Unlike the bool and state setters, this matches any entry with the key, including
			// one holding null, so each int key keeps a single entry.
			ModelProperty propertyInt = this._propertiesInt.Where(p => p.Key == key).FirstOrDefault();
			if (propertyInt != null)
			{
				propertyInt.IntValue = value;
			}
			else
			{
				this._propertiesInt.Add(new ModelProperty(key, intValue: value));
			}
		}

		public void SetPropertyDieType(string key, DieType? value)
		{
			ModelProperty propertyDieType = this._propertiesDieType.Where(p => p.Key == key).FirstOrDefault();
			if (propertyDieType != null)
			{
				propertyDieType.DieTypeValue = value;
			}
			else
			{
				this._propertiesDieType.Add(new ModelProperty(key, dieTypeValue: value));
			}
		}

		public void SetPropertyString(string key, string value)
		{
			ModelProperty propertyString = this._propertiesString.Where(p => p.Key == key).FirstOrDefault();
			if (propertyString != null)
			{
				propertyString.StringValue = value;
			}
			else
			{
				this._propertiesString.Add(new ModelProperty(key, stringValue: value));
			}
		}

		public void SetProperty(string key, StateType value)
		{
			// Takes a non-nullable StateType, so a state property cannot be set to null here;
			// ClearProperty removes it instead.
			ModelProperty propertyStateType = this._propertiesStateType.Where(p => p.Key == key && p.StateTypeValue != null).FirstOrDefault();
			if (propertyStateType != null)
			{
				propertyStateType.StateTypeValue = value;
			}
			else
			{
				propertyStateType = new ModelProperty(key, stateTypeValue: value);
				this._propertiesStateType.Add(propertyStateType);
			}
		}

		public int? GetPropertyInt(string key)
		{
			ModelProperty propertyInt = this._propertiesInt.Where(p => p.Key == key).FirstOrDefault();
			if (propertyInt != null)
			{
				return propertyInt.IntValue;
			}
			else
			{
				return null;
			}
		}

		public DieType? GetPropertyDieType(string key)
		{
			ModelProperty propertyDieType = this._propertiesDieType.Where(p => p.Key == key).FirstOrDefault();
			if (propertyDieType != null)
			{
				return propertyDieType.DieTypeValue;
			}
			else
			{
				return null;
			}
		}

		public string GetPropertyString(string key)
		{
			ModelProperty propertyString = this._propertiesString.Where(p => p.Key == key && p.StringValue != null).FirstOrDefault();
			if (propertyString != null)
			{
				return propertyString.StringValue;
			}
			else
			{
				return null;
			}
		}

		public bool? GetPropertyBool(string key)
		{
			ModelProperty propertyBool = this._propertiesBool.Where(p => p.Key == key && p.BoolValue != null).FirstOrDefault();
			if (propertyBool != null)
			{
				return propertyBool.BoolValue.Value; 
			}
			else
			{
				return null;
			}
		}

		public StateType? GetPropertyStateType(string key)
		{
			ModelProperty propertyStateType = this._propertiesStateType.Where(p => p.Key == key && p.StateTypeValue != null).FirstOrDefault();
			if (propertyStateType != null)
			{
				return propertyStateType.StateTypeValue.Value;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Removes at most one entry per list for the key; the int and state lists drop an entry
		/// only when its value is not null.
		/// </summary>
		public void ClearProperty(string key)
		{
			ModelProperty propertyInt = this._propertiesInt.Where(p => p.Key == key && p.IntValue != null).FirstOrDefault();
			if (propertyInt != null)
			{
				this._propertiesInt.Remove(propertyInt);
			}
			ModelProperty propertyStateType = this._propertiesStateType.Where(p => p.Key == key && p.StateTypeValue != null).FirstOrDefault();
			if (propertyStateType != null)
			{
				this._propertiesStateType.Remove(propertyStateType);
			}
			ModelProperty propertyBool = this._propertiesBool.Where(p => p.Key == key).FirstOrDefault();
			if (propertyBool != null)
			{
				this._propertiesBool.Remove(propertyBool);
			}
			ModelProperty propertyString = this._propertiesString.Where(p => p.Key == key).FirstOrDefault();
			if (propertyString != null)
			{
				this._propertiesString.Remove(propertyString);
			}
			ModelProperty propertyDieType = this._propertiesDieType.Where(p => p.Key == key).FirstOrDefault();
			if (propertyDieType != null)
			{
				this._propertiesDieType.Remove(propertyDieType);
			}
		}

		/// <summary>
		/// Adds one to an existing value, so 3 becomes 4; a missing key or a null value is left
		/// untouched and is not started at 1.
		/// </summary>
		public void IncrementProperty(string key)
		{
			int? newValue = this.GetPropertyInt (key);
			
			if (newValue != null) {
				SetPropertyInt (key, newValue + 1);
			}
		}
	}
}
