// Plist value library: raw bytes (<data>).
using System;
using System.Linq;
using System.Text;
using GameItems;
using Serialization;

namespace PlistValues
{
	internal class DataValue : ValueFactory
	{
		private readonly byte[] bytes;

		public DataValue(byte[] bytes)
		{
			this.bytes = bytes ?? Array.Empty<byte>();
		}

		public byte[] GetBytes()
		{
			return bytes;
		}

		public override object Unwrap()
		{
			return bytes;
		}

		public override bool Equals(ValueFactory other)
		{
			DataValue data = other as DataValue;
			return data != null && data.bytes.SequenceEqual(bytes);
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			Indent(xml, level);
			xml.Append("<data>").Append(Convert.ToBase64String(bytes)).Append("</data>");
		}

		internal override void ToBinary(BinaryOutput output)
		{
			output.WriteIntHeader(0x4, bytes.Length);
			output.WriteBytes(bytes);
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
			Indent(ascii, level);
			ascii.Append('<').Append(Convert.ToHexString(bytes).ToLowerInvariant()).Append('>');
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
			ToASCII(ascii, level);
		}
	}
}
