// Plist value library: a dictionary (<dict>) with string keys. A missing key reads as Bread.
using System;
using System.Collections.Generic;
using System.Text;
using Collections2;
using Fetchers;
using GameItems;
using Items;
using Serialization;

namespace Dictionaries
{
	internal class PropertyBag : ValueFactory
	{
		private readonly Dictionary<string, ValueFactory> entries;

		public PropertyBag()
		{
			entries = new Dictionary<string, ValueFactory>();
		}

		public PropertyBag(int capacity)
		{
			entries = new Dictionary<string, ValueFactory>(capacity);
		}

		// Setting null (or Bread, which compares equal to it) removes the key.
		public ValueFactory this[string key]
		{
			get
			{
				return GetValue(key);
			}
			set
			{
				if (value == null)
				{
					Remove(key);
				}
				else
				{
					entries[key] = value;
				}
			}
		}

		public ValueFactory GetValue(string key)
		{
			ValueFactory value;
			if (key != null && entries.TryGetValue(key, out value))
			{
				return value;
			}
			return Bread.Instance;
		}

		public ValueFactory ObjectForKey(string key)
		{
			return GetValue(key);
		}

		public ValueFactory ValueForKey(string key)
		{
			return GetValue(key);
		}

		public ValueFactory ValueFor(string key)
		{
			return GetValue(key);
		}

		public ValueFactory Get(string key)
		{
			return GetValue(key);
		}

		// The objects under a key as a list: the list itself, a list of the one object, or an empty list.
		public ObjectList GetAll(string key)
		{
			ValueFactory value = GetValue(key);
			return value as ObjectList ?? value.Copy();
		}

		public ObjectList GetObjectsOn(string key)
		{
			return GetAll(key);
		}

		public ObjectList ObjectsForKey(string key)
		{
			return GetAll(key);
		}

		public void SetBool(string key, bool value)
		{
			this[key] = FromBool(value);
		}

		public void SetString(string key, string value)
		{
			this[key] = value == null ? null : FromString(value);
		}

		public void SetValue(string key, double value)
		{
			this[key] = FromDouble(value);
		}

		public bool ContainsKey(string key)
		{
			return key != null && entries.ContainsKey(key);
		}

		public void Remove(string key)
		{
			if (key != null)
			{
				entries.Remove(key);
			}
		}

		public void Clear()
		{
			entries.Clear();
		}

		public override int Count
		{
			get { return entries.Count; }
		}

		public ICollection<string> Keys
		{
			get { return entries.Keys; }
		}

		// A new dictionary holding the same values.
		public new PropertyBag Copy()
		{
			PropertyBag copy = new PropertyBag(entries.Count);
			foreach (KeyValuePair<string, ValueFactory> entry in entries)
			{
				copy.entries[entry.Key] = entry.Value;
			}
			return copy;
		}

		public override ValueFactory DeepCopy()
		{
			PropertyBag copy = new PropertyBag(entries.Count);
			foreach (KeyValuePair<string, ValueFactory> entry in entries)
			{
				copy.entries[entry.Key] = entry.Value.DeepCopy();
			}
			return copy;
		}

		public PropertyBag MutableDeepCopy()
		{
			return (PropertyBag)DeepCopy();
		}

		// The dictionary as a text plist (XML, which keeps numbers, booleans, dates and data typed), read back
		// by Serializer.Deserialize. Not the GNUstep text form: the plist-cil reader takes time that grows
		// with the square of a string's or a data's length there, and a drawing's pixels would take hours.
		public string DbgDump()
		{
			return Serialization.Serializer.WriteXml(this);
		}

		public string Serialize()
		{
			return DbgDump();
		}

		public override bool Equals(ValueFactory other)
		{
			PropertyBag bag = other as PropertyBag;
			if (bag == null || bag.entries.Count != entries.Count)
			{
				return false;
			}
			foreach (KeyValuePair<string, ValueFactory> entry in entries)
			{
				ValueFactory value;
				if (!bag.entries.TryGetValue(entry.Key, out value) || !entry.Value.Equals(value))
				{
					return false;
				}
			}
			return true;
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			Indent(xml, level);
			xml.Append("<dict>").Append(NEWLINE);
			foreach (KeyValuePair<string, ValueFactory> entry in entries)
			{
				int entryStart = xml.Length;
				Indent(xml, level + 1);
				xml.Append("<key>");
				FetcherObject.AppendXmlText(xml, entry.Key);
				xml.Append("</key>").Append(NEWLINE);
				int valueStart = xml.Length;
				entry.Value.ToXml(xml, level + 1);
				if (xml.Length == valueStart)
				{
					// no plist form (Bread, a game object): the key is left out
					xml.Length = entryStart;
					continue;
				}
				xml.Append(NEWLINE);
			}
			Indent(xml, level);
			xml.Append("</dict>");
		}

		internal override void AssignIDs(BinaryOutput output)
		{
			if (!output.AssignID(this))
			{
				return;
			}
			AssignEntryIDs(output);
		}

		// The keys and values, without the dictionary itself (PointObject writes itself as one).
		internal void AssignEntryIDs(BinaryOutput output)
		{
			foreach (KeyValuePair<string, ValueFactory> entry in entries)
			{
				output.AssignID(entry.Key);
				entry.Value.AssignIDs(output);
			}
		}

		internal override void ToBinary(BinaryOutput output)
		{
			output.WriteIntHeader(0xD, entries.Count);
			foreach (string key in entries.Keys)
			{
				output.WriteID(output.GetID(key));
			}
			foreach (ValueFactory value in entries.Values)
			{
				output.WriteID(output.GetID(value));
			}
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
			ToText(ascii, level, (value, text, indent) => value.ToASCII(text, indent));
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
			ToText(ascii, level, (value, text, indent) => value.ToASCIIGnuStep(text, indent));
		}

		private void ToText(StringBuilder ascii, int level, Action<ValueFactory, StringBuilder, int> write)
		{
			Indent(ascii, level);
			ascii.Append('{').Append(NEWLINE);
			foreach (KeyValuePair<string, ValueFactory> entry in entries)
			{
				string text = Render(entry.Value, level + 1, write).TrimStart('\t');
				if (text.Length == 0)
				{
					// no plist form (Bread, a game object): the key is left out
					continue;
				}
				Indent(ascii, level + 1);
				FetcherObject.AppendQuoted(ascii, entry.Key);
				ascii.Append(" = ").Append(text).Append(';').Append(NEWLINE);
			}
			Indent(ascii, level);
			ascii.Append('}');
		}
	}
}
