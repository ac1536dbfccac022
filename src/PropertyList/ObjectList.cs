// Plist value library: an array (<array>).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameItems;
using Items;
using Serialization;

namespace Collections2
{
	internal class ObjectList : ValueFactory, IEnumerable<ValueFactory>
	{
		private readonly List<ValueFactory> items;

		public ObjectList()
		{
			items = new List<ValueFactory>();
		}

		public ObjectList(int capacity)
		{
			items = new List<ValueFactory>(capacity);
		}

		public ObjectList(IEnumerable<ValueFactory> objects)
		{
			items = new List<ValueFactory>();
			foreach (ValueFactory item in objects)
			{
				Add(item);
			}
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override ValueFactory this[int index]
		{
			get { return items[index]; }
			set { items[index] = value ?? Bread.Instance; }
		}

		public override IEnumerator<ValueFactory> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator<ValueFactory> IEnumerable<ValueFactory>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(ValueFactory item)
		{
			items.Add(item ?? Bread.Instance);
		}

		public void Insert(int index, ValueFactory item)
		{
			items.Insert(index, item ?? Bread.Instance);
		}

		// Removes the first element equal to item (game objects compare by identity).
		public void Remove(ValueFactory item)
		{
			int index = IndexOf(item);
			if (index >= 0)
			{
				items.RemoveAt(index);
			}
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public void Clear()
		{
			items.Clear();
		}

		public bool Contains(ValueFactory item)
		{
			return IndexOf(item) >= 0;
		}

		private int IndexOf(ValueFactory item)
		{
			if (item == null)
			{
				return -1;
			}
			return items.FindIndex(element => element.Equals(item));
		}

		public ValueFactory LastObject()
		{
			return items.Count > 0 ? items[items.Count - 1] : null;
		}

		// A snapshot of the elements, safe to walk while the list changes.
		public ValueFactory[] Items()
		{
			return items.ToArray();
		}

		public ValueFactory[] GetItems() => Items();

		// The uuid of a new object goes third, after its temporary id and its start values
		// (ResourceCache.BuildDiffPayload writes it, RestoreHouseFromDiff reads element 2).
		public void SetUuid(string uuid)
		{
			if (uuid == null)
			{
				if (items.Count > 2)
				{
					items.RemoveAt(2);
				}
				return;
			}
			if (items.Count > 2)
			{
				items[2] = FromString(uuid);
			}
			else
			{
				items.Add(FromString(uuid));
			}
		}

		public override ObjectList Copy()
		{
			return new ObjectList(items);
		}

		public override ValueFactory DeepCopy()
		{
			return new ObjectList(items.Select(item => item.DeepCopy()));
		}

		public override bool Equals(ValueFactory other)
		{
			ObjectList list = other as ObjectList;
			if (list == null || list.items.Count != items.Count)
			{
				return false;
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (!items[i].Equals(list.items[i]))
				{
					return false;
				}
			}
			return true;
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			Indent(xml, level);
			if (items.Count == 0)
			{
				xml.Append("<array/>");
				return;
			}
			xml.Append("<array>").Append(NEWLINE);
			foreach (ValueFactory item in items)
			{
				int start = xml.Length;
				item.ToXml(xml, level + 1);
				if (xml.Length == start)
				{
					// a value with no plist form keeps its place as an empty string
					Indent(xml, level + 1);
					xml.Append("<string></string>");
				}
				xml.Append(NEWLINE);
			}
			Indent(xml, level);
			xml.Append("</array>");
		}

		internal override void AssignIDs(BinaryOutput output)
		{
			if (!output.AssignID(this))
			{
				return;
			}
			foreach (ValueFactory item in items)
			{
				item.AssignIDs(output);
			}
		}

		internal override void ToBinary(BinaryOutput output)
		{
			output.WriteIntHeader(0xA, items.Count);
			foreach (ValueFactory item in items)
			{
				output.WriteID(output.GetID(item));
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
			ascii.Append('(');
			if (items.Count == 0)
			{
				ascii.Append(')');
				return;
			}
			ascii.Append(NEWLINE);
			for (int i = 0; i < items.Count; i++)
			{
				string text = Render(items[i], level + 1, write);
				if (text.Length == 0)
				{
					Indent(ascii, level + 1);
					ascii.Append("\"\"");
				}
				else
				{
					ascii.Append(text);
				}
				if (i < items.Count - 1)
				{
					ascii.Append(',');
				}
				ascii.Append(NEWLINE);
			}
			Indent(ascii, level);
			ascii.Append(')');
		}
	}
}
