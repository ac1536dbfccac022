// Plist value library: the binary plist writer ("bplist00") handed to ValueFactory.ToBinary.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GameItems;

namespace Serialization
{
	internal sealed class BinaryOutput
	{
		private readonly Stream output;
		private long written;

		// Objects in the order of their object numbers: ValueFactory values and dictionary keys (strings).
		private readonly List<object> objects = new List<object>();
		private readonly Dictionary<ValueFactory, int> valueIds = new Dictionary<ValueFactory, int>(ReferenceEqualityComparer.Instance);
		private readonly Dictionary<string, int> keyIds = new Dictionary<string, int>();
		private int idSize;

		internal BinaryOutput(Stream output)
		{
			this.output = output;
		}

		// Writes a whole binary plist with root at the top.
		internal void Write(ValueFactory root)
		{
			root.AssignIDs(this);
			idSize = BytesFor(objects.Count);
			WriteBytes(Encoding.ASCII.GetBytes("bplist00"));
			long[] offsets = new long[objects.Count];
			for (int i = 0; i < objects.Count; i++)
			{
				offsets[i] = written;
				if (objects[i] is string key)
				{
					WriteString(key);
					continue;
				}
				((ValueFactory)objects[i]).ToBinary(this);
				if (written == offsets[i])
				{
					// a value with no plist form (Bread, a game object) becomes the null object
					WriteByte(0x00);
				}
			}
			long offsetTable = written;
			int offsetSize = BytesFor(offsetTable);
			foreach (long offset in offsets)
			{
				WriteSized(offset, offsetSize);
			}
			WriteBytes(new byte[6]);
			WriteByte(offsetSize);
			WriteByte(idSize);
			WriteSized(objects.Count, 8);
			WriteSized(GetID(root), 8);
			WriteSized(offsetTable, 8);
		}

		// Gives value an object number; false if it already had one.
		internal bool AssignID(ValueFactory value)
		{
			if (valueIds.ContainsKey(value))
			{
				return false;
			}
			valueIds[value] = objects.Count;
			objects.Add(value);
			return true;
		}

		// Equal dictionary keys share one string object.
		internal void AssignID(string key)
		{
			if (!keyIds.ContainsKey(key))
			{
				keyIds[key] = objects.Count;
				objects.Add(key);
			}
		}

		internal int GetID(ValueFactory value)
		{
			return valueIds[value];
		}

		internal int GetID(string key)
		{
			return keyIds[key];
		}

		internal void WriteID(int id)
		{
			WriteSized(id, idSize);
		}

		// The marker byte of an object kind with its count (a length of 15 or more follows as an integer).
		internal void WriteIntHeader(int kind, int count)
		{
			if (count < 15)
			{
				WriteByte((kind << 4) | count);
			}
			else
			{
				WriteByte((kind << 4) | 0xF);
				WriteInteger(count);
			}
		}

		internal void WriteInteger(long value)
		{
			if (value < 0 || value > uint.MaxValue)
			{
				WriteByte(0x13);
				WriteSized(value, 8);
			}
			else if (value > ushort.MaxValue)
			{
				WriteByte(0x12);
				WriteSized(value, 4);
			}
			else if (value > byte.MaxValue)
			{
				WriteByte(0x11);
				WriteSized(value, 2);
			}
			else
			{
				WriteByte(0x10);
				WriteSized(value, 1);
			}
		}

		internal void WriteDouble(double value)
		{
			WriteSized(BitConverter.DoubleToInt64Bits(value), 8);
		}

		// ASCII text as 8-bit characters, anything else as UTF-16 big-endian.
		internal void WriteString(string text)
		{
			bool ascii = true;
			foreach (char c in text)
			{
				if (c > 0x7F)
				{
					ascii = false;
					break;
				}
			}
			if (ascii)
			{
				WriteIntHeader(0x5, text.Length);
				WriteBytes(Encoding.ASCII.GetBytes(text));
			}
			else
			{
				WriteIntHeader(0x6, text.Length);
				WriteBytes(Encoding.BigEndianUnicode.GetBytes(text));
			}
		}

		internal void WriteByte(int value)
		{
			output.WriteByte((byte)value);
			written++;
		}

		internal void WriteBytes(byte[] bytes)
		{
			output.Write(bytes, 0, bytes.Length);
			written += bytes.Length;
		}

		// value as a big-endian number of size bytes
		private void WriteSized(long value, int size)
		{
			for (int shift = (size - 1) * 8; shift >= 0; shift -= 8)
			{
				WriteByte((int)(value >> shift) & 0xFF);
			}
		}

		private static int BytesFor(long count)
		{
			if (count < 1L << 8)
			{
				return 1;
			}
			if (count < 1L << 16)
			{
				return 2;
			}
			return count < 1L << 32 ? 4 : 8;
		}
	}
}
